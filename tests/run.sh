#!/bin/bash
# Installs Mono, Xvfb and gcc when missing, builds everything and runs the tests under Mono.
set -e
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ] || ! command -v gcc >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libmono-system-windows-forms4.0-cil libmono-sqlite4.0-cil xvfb gcc >/dev/null
fi
export MONO_IOMAP=all windir='C:\Windows'
export MONO_REGISTRY_PATH="$(mktemp -d)"
xvfb-run -a dotnet test tests/SolnoMex.Tests.csproj "$@"
