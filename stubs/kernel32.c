/* Stand-in for the two Windows kernel32 profile calls that IniFile uses, for machines without Windows. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

struct line
{
    long end, kind, ns, ne;
};

/* The whole file, with two zero bytes after it; empty when it can't be read. */
static char *load(const char *file, long *len)
{
    FILE *f = fopen(file, "rb");
    char *d;
    *len = f && !fseek(f, 0, SEEK_END) ? ftell(f) : 0;
    d = calloc(*len + 2, 1);
    if (f)
    {
        rewind(f);
        *len = fread(d, 1, *len, f);
        fclose(f);
    }
    return d;
}

static void trim(const char *d, long *s, long *e)
{
    while (*s < *e && isspace((unsigned char)d[*s]))
        ++*s;
    while (*e > *s && isspace((unsigned char)d[*e - 1]))
        --*e;
}

static int same(const char *d, long s, long e, const char *name)
{
    long ns = 0, ne = strlen(name);
    trim(name, &ns, &ne);
    return e - s == ne - ns && !strncasecmp(d + s, name + ns, e - s);
}

/* Reads the line at pos and returns where the next starts. kind: 1 [section], 2 key=value, 0 other;
   [ns, ne) is the name; end is where the text ends, before \r\n. */
static long next(const char *d, long len, long pos, struct line *l)
{
    const char *nl = memchr(d + pos, '\n', len - pos), *c;
    l->ns = pos;
    l->end = l->ne = nl ? nl - d : len;
    if (l->end > pos && d[l->end - 1] == '\r')
        l->end--;
    trim(d, &l->ns, &l->ne);
    l->kind = 0;
    if (d[l->ns] == '[' && (c = memchr(d + l->ns, ']', l->ne - l->ns)))
    {
        l->kind = 1;
        l->ns++;
        l->ne = c - d;
    }
    else if ((c = memchr(d + l->ns, '=', l->ne - l->ns)))
    {
        l->kind = 2;
        l->ne = c - d;
    }
    trim(d, &l->ns, &l->ne);
    return nl ? nl - d + 1 : len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    long len, pos = 0, in = 0, head = 1, start, at, to = -1;
    char *d = load(file, &len);
    struct line l;
    FILE *f;
    at = len;
    while (pos < len && to < 0)
    {
        start = pos;
        pos = next(d, len, pos, &l);
        if (l.kind == 1)
            in = same(d, l.ns, l.ne, section);
        if (in && l.kind)
        {
            head = 0;
            at = pos;
            if (l.kind == 2 && same(d, l.ns, l.ne, key))
            {
                at = start;
                to = pos;
            }
        }
    }
    if (to < 0)
        to = at;
    if ((f = fopen(file, "wb")))
    {
        fwrite(d, 1, at, f);
        fprintf(f, "%s", at && d[at - 1] != '\n' ? "\n" : "");
        if (head)
            fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, value);
        fwrite(d + to, 1, len - to, f);
    }
    free(d);
    return f && !fclose(f);
}

unsigned GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, unsigned size, const char *file)
{
    long len, pos = 0, in = 0, n = 0;
    char *d = load(file, &len), *out = calloc(len + 2, 1);
    const char *found = NULL;
    struct line l;
    while (pos < len)
    {
        pos = next(d, len, pos, &l);
        if (l.kind == 1)
            in = section && same(d, l.ns, l.ne, section);
        if ((l.kind == 1 && !section) || (l.kind == 2 && in && !key))
        {
            memcpy(out + n, d + l.ns, l.ne - l.ns);
            n += l.ne - l.ns + 1;
        }
        else if (l.kind == 2 && in && !found && same(d, l.ns, l.ne, key))
        {
            d[l.end] = 0;
            found = strchr(d + l.ns, '=') + 1;
        }
    }
    if (section && key)
    {
        snprintf(buffer, size, "%s", found ? found : def ? def : "");
        n = strlen(buffer);
    }
    else
    {
        if (n >= size)
        {
            n = size - 2;
            out[n] = buffer[n + 1] = 0;
        }
        memcpy(buffer, out, n + 1);
    }
    free(d);
    free(out);
    return n;
}
