/* Stand-in for the Windows profile (INI file) API of kernel32 that IniFile calls, built as
   libkernel32.so for Mono: GetPrivateProfileString and WritePrivateProfileString. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define MAX_LINES 4096

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

/* Reads the file into lines; returns the count, 0 when the file is missing. */
static int read_lines(const char *path, char **lines)
{
    char buf[4096];
    int n = 0;
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (n < MAX_LINES && fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        lines[n++] = strdup(buf);
    }
    fclose(f);
    return n;
}

/* 1 when the line is the header of the section, 0 for another header, -1 when not a header. */
static int is_section(const char *line, const char *section)
{
    char copy[4096], *t;
    size_t len;
    strncpy(copy, line, sizeof copy - 1);
    copy[sizeof copy - 1] = 0;
    t = trim(copy);
    len = strlen(t);
    if (len < 2 || t[0] != '[' || t[len - 1] != ']') return -1;
    t[len - 1] = 0;
    return strcasecmp(trim(t + 1), section) == 0;
}

/* 1 when the line sets the key; *value then points into the line at its value. */
static int is_key(char *line, const char *key, char **value)
{
    char name[4096], *eq = strchr(line, '=');
    if (!eq || (size_t)(eq - line) >= sizeof name) return 0;
    memcpy(name, line, eq - line);
    name[eq - line] = 0;
    if (strcasecmp(trim(name), key) != 0) return 0;
    *value = trim(eq + 1);
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *lines[MAX_LINES], *value = NULL;
    const char *found = def ? def : "";
    int n = read_lines(path, lines), in = 0, i, len;
    for (i = 0; i < n && section && key; i++) {
        int s = is_section(lines[i], section);
        if (s >= 0) in = s;
        else if (in && is_key(lines[i], key, &value)) { found = value; break; }
    }
    len = (int)strlen(found);
    if (size <= 0) len = 0;
    else if (len > size - 1) len = size - 1;
    if (size > 0) { memcpy(ret, found, len); ret[len] = 0; }
    for (i = 0; i < n; i++) free(lines[i]);
    return len;
}

/* A null value deletes the key, a null key the whole section; the file is made when missing. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *lines[MAX_LINES], *old;
    int n = read_lines(path, lines), in = 0, done = 0, i;
    FILE *f;
    if (!section || !(f = fopen(path, "w"))) return 0;
    for (i = 0; i < n; i++) {
        int s = is_section(lines[i], section);
        if (s >= 0) {
            if (in && !done && key && value) { fprintf(f, "%s=%s\n", key, value); done = 1; }
            in = s;
            if (s && !key) continue;
        } else if (in && !key) {
            continue;
        } else if (in && is_key(lines[i], key, &old)) {
            if (value && !done) fprintf(f, "%s=%s\n", key, value);
            done = 1;
            continue;
        }
        fprintf(f, "%s\n", lines[i]);
    }
    if (key && value && !done) {
        if (!in) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, value);
    }
    fclose(f);
    for (i = 0; i < n; i++) free(lines[i]);
    return 1;
}
