#!/bin/sh
# Builds libkernel32.so (the stand-in for kernel32's two ini-file calls) into
# the directory given as $1 (default: the current directory).
set -e
out="${1:-.}"
mkdir -p "$out"
exec gcc -shared -fPIC -O2 -o "$out/libkernel32.so" "$(dirname "$0")/kernel32.c"
