/*
 * Stand-in for the two kernel32 ini-file calls that src/Tools/ini.cs makes,
 * GetPrivateProfileString and WritePrivateProfileString, built into
 * libkernel32.so. Mono resolves [DllImport("kernel32")] to a libkernel32.so
 * placed beside the assembly. Build: stubs/kernel32/build.sh <outdir>
 *
 * Marshalling matched: ini.cs gives no CharSet, so it is CharSet.Ansi. Mono
 * on Linux passes Ansi strings as NUL-terminated UTF-8 char* (a null string
 * as NULL). The StringBuilder is passed as a UTF-8 char* buffer of at least
 * capacity+1 bytes; on return Mono reads it up to the NUL and converts it
 * from UTF-8, so the result has to stay valid UTF-8. The sizes given (255)
 * are counted here in bytes, and a cut never splits a UTF-8 character.
 * GetPrivateProfileString is declared as returning int (32 bits).
 * WritePrivateProfileString is declared in ini.cs as returning a C# long
 * (64 bits), so it returns int64_t here, which keeps the whole register the
 * caller reads well defined.
 *
 * What this handles: [section] and key=value lines; section and key names
 * compared case-insensitively (ASCII) with the whitespace around them
 * trimmed, values trimmed too; LF or CRLF line ends; '\' in the path read as
 * '/'; a value in quotes is read without them. It does not handle what ini.cs
 * never asks for: a NULL section or key (listing sections or keys), a NULL value
 * (deleting a key), comments, or drive letters in the path.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { const char *b, *e; } span;   /* [b, e) */

static int is_blank(char c)
{
    return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\v' || c == '\f';
}

static span trim(span s)
{
    while (s.b < s.e && is_blank(*s.b)) s.b++;
    while (s.e > s.b && is_blank(s.e[-1])) s.e--;
    return s;
}

static char lower(char c) { return (c >= 'A' && c <= 'Z') ? (char)(c - 'A' + 'a') : c; }

static int same_name(span a, span b)
{
    if (a.e - a.b != b.e - b.b) return 0;
    for (; a.b < a.e; a.b++, b.b++)
        if (lower(*a.b) != lower(*b.b)) return 0;
    return 1;
}

static span cstr(const char *s) { span r = { s, s + strlen(s) }; return r; }

/* The path with every '\' turned into '/'; the caller frees it. */
static char *map_path(const char *path)
{
    char *p = strdup(path), *q;
    if (p)
        for (q = p; *q; q++)
            if (*q == '\\') *q = '/';
    return p;
}

/* Whole file in memory (NUL-terminated); NULL when it cannot be read. */
static char *read_file(const char *path, size_t *len)
{
    char *buf = NULL, *mapped = map_path(path);
    FILE *f = mapped ? fopen(mapped, "rb") : NULL;
    size_t cap = 0, n = 0, got;
    free(mapped);
    if (!f) return NULL;
    for (;;) {
        if (cap - n < 4096) {
            char *nb = realloc(buf, cap = cap * 2 + 4096 + 1);
            if (!nb) { free(buf); fclose(f); return NULL; }
            buf = nb;
        }
        got = fread(buf + n, 1, cap - n - 1, f);
        n += got;
        if (got == 0) break;
    }
    if (ferror(f)) { free(buf); fclose(f); return NULL; }
    fclose(f);
    buf[n] = 0;
    *len = n;
    return buf;
}

/*
 * One line of the file: text runs from b to e (without its '\n' and
 * without a '\r' before it); next is where the following line starts.
 * Returns 0 at the end of the buffer.
 */
typedef struct { const char *b, *e, *next; } line;

static int next_line(const char *pos, const char *end, line *l)
{
    const char *nl;
    if (pos >= end) return 0;
    nl = memchr(pos, '\n', (size_t)(end - pos));
    l->b = pos;
    l->next = nl ? nl + 1 : end;
    l->e = nl ? nl : end;
    if (l->e > l->b && l->e[-1] == '\r') l->e--;
    return 1;
}

/* A "[name]" line: sets *name and returns 1. */
static int section_header(const line *l, span *name)
{
    span t = { l->b, l->e };
    const char *close;
    t = trim(t);
    if (t.b == t.e || *t.b != '[') return 0;
    close = memchr(t.b + 1, ']', (size_t)(t.e - t.b - 1));
    name->b = t.b + 1;
    name->e = close ? close : t.e;
    *name = trim(*name);
    return 1;
}

/* A "key=value" line: sets the trimmed *key and *value and returns 1. */
static int key_line(const line *l, span *key, span *value)
{
    const char *eq = memchr(l->b, '=', (size_t)(l->e - l->b));
    if (!eq) return 0;
    key->b = l->b; key->e = eq;
    value->b = eq + 1; value->e = l->e;
    *key = trim(*key);
    *value = trim(*value);
    if (value->e - value->b >= 2 && (*value->b == '"' || *value->b == '\'') && value->e[-1] == *value->b) {
        value->b++; value->e--;   /* a quoted value keeps its blanks */
    }
    return 1;
}

/* Copies at most size-1 bytes, not splitting a UTF-8 character; returns the count. */
static int copy_out(char *buf, int size, const char *src, size_t len)
{
    size_t n;
    if (!buf || size <= 0) return 0;
    n = len < (size_t)(size - 1) ? len : (size_t)(size - 1);
    while (n > 0 && n < len && ((unsigned char)src[n] & 0xC0) == 0x80) n--;
    memcpy(buf, src, n);
    buf[n] = 0;
    return (int)n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *file)
{
    const char *d = def ? def : "";
    size_t len;
    char *text;
    const char *pos, *end;
    span want_sec, want_key, name, k, v;
    line l;
    int in_section = 0, r;

    if (!section || !key || !file || !(text = read_file(file, &len)))
        return copy_out(buf, size, d, strlen(d));

    want_sec = trim(cstr(section));
    want_key = trim(cstr(key));
    for (pos = text, end = text + len; next_line(pos, end, &l); pos = l.next) {
        if (section_header(&l, &name))
            in_section = same_name(name, want_sec);
        else if (in_section && key_line(&l, &k, &v) && same_name(k, want_key)) {
            r = copy_out(buf, size, v.b, (size_t)(v.e - v.b));
            free(text);
            return r;
        }
    }
    free(text);
    return copy_out(buf, size, d, strlen(d));
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                  const char *file)
{
    size_t len = 0, klen, vlen, slen;
    char *text, *out, *o, *mapped;
    const char *pos, *end, *nl;
    const char *cut_b = NULL, *cut_e = NULL;   /* old text replaced by the insert */
    span want_sec, want_key, name, k, v;
    line l;
    int in_section = 0, found_section = 0, is_key = 0;
    FILE *f;
    int ok;

    if (!section || !key || !value || !file)
        return 0;
    text = read_file(file, &len);
    if (!text) { text = calloc(1, 1); len = 0; if (!text) return 0; }

    want_sec = trim(cstr(section));
    want_key = trim(cstr(key));
    nl = strstr(text, "\r\n") ? "\r\n" : "\n";
    end = text + len;

    for (pos = text; next_line(pos, end, &l); pos = l.next) {
        if (section_header(&l, &name)) {
            if (found_section) break;          /* left the section: key not in it */
            in_section = same_name(name, want_sec);
            if (in_section) { found_section = 1; cut_b = cut_e = l.next; }
        } else if (in_section) {
            if (key_line(&l, &k, &v) && same_name(k, want_key)) {
                is_key = 1;                    /* replace this line's text */
                cut_b = l.b; cut_e = l.e;
                break;
            }
            if (trim((span){ l.b, l.e }).b != l.e)
                cut_b = cut_e = l.next;        /* insert after the last non-blank line */
        }
    }

    klen = strlen(key); vlen = strlen(value); slen = strlen(section);
    out = malloc(len + slen + klen + vlen + 16);
    if (!out) { free(text); return 0; }
    o = out;
    if (is_key) {
        memcpy(o, text, (size_t)(cut_b - text)); o += cut_b - text;
        memcpy(o, k.b, (size_t)(k.e - k.b)); o += k.e - k.b;          /* keep the file's spelling */
        *o++ = '=';
        memcpy(o, value, vlen); o += vlen;
        memcpy(o, cut_e, (size_t)(end - cut_e)); o += end - cut_e;
    } else {
        if (!found_section) cut_b = cut_e = end;
        memcpy(o, text, (size_t)(cut_b - text)); o += cut_b - text;
        if (o > out && o[-1] != '\n') { strcpy(o, nl); o += strlen(nl); }
        if (!found_section) {
            *o++ = '[';
            memcpy(o, section, slen); o += slen;
            *o++ = ']';
            strcpy(o, nl); o += strlen(nl);
        }
        memcpy(o, key, klen); o += klen;
        *o++ = '=';
        memcpy(o, value, vlen); o += vlen;
        strcpy(o, nl); o += strlen(nl);
        memcpy(o, cut_e, (size_t)(end - cut_e)); o += end - cut_e;
    }
    free(text);

    mapped = map_path(file);
    f = mapped ? fopen(mapped, "wb") : NULL;
    free(mapped);
    ok = f && fwrite(out, 1, (size_t)(o - out), f) == (size_t)(o - out);
    if (f && fclose(f) != 0) ok = 0;
    free(out);
    return ok ? 1 : 0;
}
