/* Stand-in for kernel32's INI functions (GetPrivateProfileString, WritePrivateProfileString),
 * loaded by Mono as libkernel32.so for [DllImport("kernel32")] in ServUManager.IniFile.
 * Strings arrive as UTF-8 (no CharSet = Ansi = UTF-8 on Mono/Linux); '\' in the path is read as '/'.
 * Sections "[name]", lines "key=value"; names match case-insensitively (ASCII), first match wins;
 * keys and values are trimmed, a value in matching quotes loses them. Other lines stay as they are;
 * new lines use CRLF if the file already has any. Counts are in bytes. */
#define _GNU_SOURCE
#include <ctype.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>

struct pos { long sec, body, end, ks, ke; const char *vb, *ve; };

static int openini(const char *path, int flags)
{
	char *p = strdup(path), *c;
	int fd;
	for (c = p; *c; c++)
		if (*c == '\\')
			*c = '/';
	fd = open(p, flags, 0644);
	free(p);
	return fd;
}

static char *readall(int fd, size_t *n)
{
	struct stat st;
	char *b;
	ssize_t r;
	fstat(fd, &st);
	b = malloc(st.st_size + 1);
	r = pread(fd, b, st.st_size, 0);
	*n = r > 0 ? r : 0;
	b[*n] = 0;
	return b;
}

static void trim(const char **b, const char **e)
{
	while (*b < *e && isspace((unsigned char)**b))
		(*b)++;
	while (*e > *b && isspace((unsigned char)(*e)[-1]))
		(*e)--;
}

static int eq(const char *b, const char *e, const char *s)
{
	return (size_t)(e - b) == strlen(s) && !strncasecmp(b, s, e - b);
}

/* Finds section sec (header line at p->sec, end of its last non-blank line at p->body, next header
 * or EOF at p->end) and in it key (line [p->ks, p->ke), value [p->vb, p->ve)); -1 when missing. */
static void scan(const char *buf, size_t n, const char *sec, const char *key, struct pos *p)
{
	const char *l = buf, *end = buf + n;
	int in = 0;
	p->sec = p->ks = -1;
	while (l < end) {
		const char *nl = memchr(l, '\n', end - l), *next = nl ? nl + 1 : end;
		const char *b = l, *e = nl ? nl : end, *q;
		trim(&b, &e);
		if (b < e && *b == '[') {
			if (in)
				break;
			q = memchr(b, ']', e - b);
			b++;
			e = q ? q : e;
			trim(&b, &e);
			if (eq(b, e, sec)) {
				in = 1;
				p->sec = l - buf;
				p->body = next - buf;
			}
		} else if (in && b < e) {
			p->body = next - buf;
			if (key && p->ks < 0 && (q = memchr(b, '=', e - b))) {
				const char *kb = b, *ke = q;
				trim(&kb, &ke);
				if (eq(kb, ke, key)) {
					p->ks = l - buf;
					p->ke = next - buf;
					p->vb = q + 1;
					p->ve = e;
					trim(&p->vb, &p->ve);
				}
			}
		}
		l = next;
	}
	p->end = l - buf;
}

int GetPrivateProfileString(const char *sec, const char *key, const char *def, char *ret, int size, const char *path)
{
	const char *v = def ? def : "", *ve = v + strlen(v);
	char *buf = NULL;
	size_t n;
	struct pos p;
	int fd;
	if (size <= 0)
		return 0;
	fd = openini(path, O_RDONLY);
	if (fd >= 0 && sec && key) {
		buf = readall(fd, &n);
		scan(buf, n, sec, key, &p);
		if (p.ks >= 0) {
			v = p.vb;
			ve = p.ve;
			if (ve - v >= 2 && (*v == '"' || *v == '\'') && ve[-1] == *v)
				v++, ve--;
		}
	}
	if (fd >= 0)
		close(fd);
	n = ve - v;
	if (n > (size_t)size - 1)
		for (n = size - 1; n > 0 && (v[n] & 0xC0) == 0x80; n--)
			;
	memcpy(ret, v, n);
	ret[n] = 0;
	free(buf);
	return n;
}

/* A NULL key deletes the section, a NULL value deletes the key; the file is created if missing. */
long WritePrivateProfileString(const char *sec, const char *key, const char *val, const char *path)
{
	char *buf, *add = NULL;
	const char *nl, *pre;
	size_t n, from, to;
	struct pos p;
	int fd = sec ? openini(path, O_RDWR | O_CREAT) : -1, ok = 1;
	if (fd < 0 || flock(fd, LOCK_EX))
		return 0;
	buf = readall(fd, &n);
	nl = memchr(buf, '\r', n) ? "\r\n" : "\n";
	scan(buf, n, sec, key, &p);
	from = to = n;
	if (!key) {
		if (p.sec >= 0)
			from = p.sec, to = p.end, add = strdup("");
	} else if (p.ks >= 0) {
		from = p.ks, to = p.ke;
		if (!val)
			add = strdup("");
	} else if (p.sec >= 0)
		from = to = p.body;
	pre = from > 0 && buf[from - 1] != '\n' ? nl : "";
	if (key && val && p.sec >= 0)
		ok = asprintf(&add, "%s%s=%s%s", pre, key, val, nl) >= 0;
	else if (key && val)
		ok = asprintf(&add, "%s[%s]%s%s=%s%s", pre, sec, nl, key, val, nl) >= 0;
	if (ok && add) {
		size_t m = strlen(add);
		ok = pwrite(fd, add, m, from) == (ssize_t)m && pwrite(fd, buf + to, n - to, from + m) == (ssize_t)(n - to)
			&& !ftruncate(fd, from + m + n - to);
	}
	free(add);
	free(buf);
	close(fd);
	return ok;
}
