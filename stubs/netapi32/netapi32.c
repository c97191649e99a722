/* Stand-in for netapi32's local user and group functions, loaded by Mono as libnetapi32.so
 * ("netapi32.dll") and libNetapi32.so ("Netapi32.dll") for UserClass and UserGroupClass.
 * Only NetUserAdd (level 1), NetUserEnum (0), NetUserDel, NetUserChangePassword,
 * NetLocalGroupAdd (0, 1), NetLocalGroupEnum (0, 1), NetLocalGroupDel, NetLocalGroupAddMembers (3),
 * NetLocalGroupSetInfo (0: rename) and NetApiBufferFree. Strings are UTF-16 (LPWStr), structs as
 * on Windows x64.
 * Store: $VM_ACCOUNTS_DIR/accounts.txt (else ./accounts/accounts.txt), UTF-8, one account a line,
 * fields split by tabs:
 *   U <name> <password> <flags> <comment>
 *   G <name> <comment> [<member>...]
 * Users and groups share one name space; names match case-insensitively (ASCII). Each call locks
 * the file (flock), reads it, and writes it back if it changed anything. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>

typedef unsigned short wc;
typedef struct { wc *name, *password; int password_age, priv; wc *home_dir, *comment; unsigned flags; wc *script_path; } USER_INFO_1;
typedef struct { wc *name, *comment; } LOCALGROUP_INFO_1;

enum {
	OK = 0, ERROR_ACCESS_DENIED = 5, ERROR_INVALID_PASSWORD = 86, ERROR_INVALID_PARAMETER = 87,
	ERROR_INVALID_LEVEL = 124,
	ERROR_MEMBER_IN_ALIAS = 1378, ERROR_ALIAS_EXISTS = 1379, ERROR_NO_SUCH_MEMBER = 1387,
	NERR_GroupNotFound = 2220, NERR_UserNotFound = 2221, NERR_GroupExists = 2223, NERR_UserExists = 2224
};

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int fd = -1, NL, NT;
static char **L, **T; /* lines of the store; strings to free when the call ends */

static char *keep(char *s)
{
	T = realloc(T, (NT + 1) * sizeof *T);
	return T[NT++] = s;
}

static void add(char *line)
{
	L = realloc(L, (NL + 1) * sizeof *L);
	L[NL++] = line;
}

static void del(int i)
{
	free(L[i]);
	memmove(L + i, L + i + 1, (--NL - i) * sizeof *L);
}

static char *fmt(const char *f, ...)
{
	char *s = NULL;
	va_list a;
	va_start(a, f);
	if (vasprintf(&s, f, a) < 0)
		s = strdup("");
	va_end(a);
	return s;
}

/* UTF-16 -> UTF-8; NULL gives "". Freed when the call ends. */
static char *u8(const wc *s)
{
	size_t n = 0, i;
	char *r, *o;
	while (s && s[n])
		n++;
	r = o = keep(malloc(n * 3 + 1));
	for (i = 0; i < n; i++) {
		unsigned c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			*o++ = c;
		else if (c < 0x800)
			*o++ = 0xC0 | c >> 6, *o++ = 0x80 | (c & 63);
		else if (c < 0x10000)
			*o++ = 0xE0 | c >> 12, *o++ = 0x80 | (c >> 6 & 63), *o++ = 0x80 | (c & 63);
		else
			*o++ = 0xF0 | c >> 18, *o++ = 0x80 | (c >> 12 & 63), *o++ = 0x80 | (c >> 6 & 63), *o++ = 0x80 | (c & 63);
	}
	*o = 0;
	return r;
}

/* Writes UTF-8 s as UTF-16 at o; returns the place after its NUL. */
static wc *w16(wc *o, const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	while (*p) {
		unsigned c = *p++, k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= k ? 0x3F >> k : 0x7F;
		while (k-- && (*p & 0xC0) == 0x80)
			c = c << 6 | (*p++ & 63);
		if (c >= 0x10000)
			c -= 0x10000, *o++ = 0xD800 | c >> 10, c = 0xDC00 | (c & 0x3FF);
		*o++ = c;
	}
	*o++ = 0;
	return o;
}

/* Start of tab-separated field i of s, or NULL. */
static char *fld(char *s, int i)
{
	while (s && i--)
		if ((s = strchr(s, '\t')))
			s++;
	return s;
}

static char *field(char *s, int i)
{
	s = fld(s, i);
	return keep(strndup(s, strcspn(s, "\t")));
}

static int same(const char *f, const char *name)
{
	size_t n = strlen(name);
	return f && !strncasecmp(f, name, n) && (f[n] == '\t' || !f[n]);
}

static int find(char type, const char *name)
{
	int i;
	for (i = 0; i < NL; i++)
		if (L[i][0] == type && same(fld(L[i], 1), name))
			return i;
	return -1;
}

/* Field number of name among the members of group line g, or 0. */
static int member(char *g, const char *name)
{
	int k;
	for (k = 3; fld(g, k); k++)
		if (same(fld(g, k), name))
			return k;
	return 0;
}

/* Names may not be empty nor hold control characters or "/\[]:;|=,+*?<>; other fields no control characters. */
static int bad(const char *s, int name)
{
	if (name && !*s)
		return 1;
	for (; *s; s++)
		if ((unsigned char)*s < 0x20 || (name && strchr("\"/\\[]:;|=,+*?<>", *s)))
			return 1;
	return 0;
}

static int load(void)
{
	const char *d = getenv("VM_ACCOUNTS_DIR");
	char *path, *b, *s, *e;
	struct stat st;
	ssize_t n;
	pthread_mutex_lock(&mu);
	if (!d || !*d)
		d = "accounts";
	mkdir(d, 0755);
	path = fmt("%s/accounts.txt", d);
	fd = open(path, O_RDWR | O_CREAT, 0644);
	free(path);
	if (fd < 0 || flock(fd, LOCK_EX) || fstat(fd, &st)) {
		if (fd >= 0)
			close(fd);
		pthread_mutex_unlock(&mu);
		return ERROR_ACCESS_DENIED;
	}
	b = malloc(st.st_size + 1);
	n = pread(fd, b, st.st_size, 0);
	b[n > 0 ? n : 0] = 0;
	for (s = strtok_r(b, "\n", &e); s; s = strtok_r(NULL, "\n", &e))
		add(strdup(s));
	free(b);
	return OK;
}

/* Ends a call begun by load(): saves the store if asked and rc is OK, frees, unlocks. */
static int done(int save, int rc)
{
	int i;
	if (save && rc == OK) {
		lseek(fd, 0, SEEK_SET);
		for (i = 0; i < NL; i++)
			dprintf(fd, "%s\n", L[i]);
		if (ftruncate(fd, lseek(fd, 0, SEEK_CUR)))
			rc = ERROR_ACCESS_DENIED;
	}
	for (i = 0; i < NL; i++)
		free(L[i]);
	for (i = 0; i < NT; i++)
		free(T[i]);
	NL = NT = 0;
	close(fd);
	pthread_mutex_unlock(&mu);
	return rc;
}

/* Entries of k string pointers (fields 1..k of each line of the type), then the UTF-16 strings. */
static int list(char type, int k, void **buf, int *read, int *total, int *resume)
{
	int rc = load(), i, j, n = 0;
	size_t size = 0;
	char **s;
	wc **p, *o;
	*buf = NULL;
	*read = *total = 0;
	if (resume)
		*resume = 0;
	if (rc)
		return rc;
	s = (char **)keep(malloc(NL * k * sizeof *s + 1));
	for (i = 0; i < NL; i++)
		if (L[i][0] == type && fld(L[i], k))
			for (j = 1; j <= k; j++) {
				s[n] = field(L[i], j);
				size += sizeof *p + (strlen(s[n++]) + 1) * sizeof *o;
			}
	if (n) {
		*buf = p = malloc(size);
		for (o = (wc *)(p + n), i = 0; i < n; i++)
			p[i] = o, o = w16(o, s[i]);
		*read = *total = n / k;
	}
	return done(0, OK);
}

int NetUserAdd(const wc *server, int level, USER_INFO_1 *u, int parm_err)
{
	int rc = level != 1 ? ERROR_INVALID_LEVEL : u->priv != 1 ? ERROR_INVALID_PARAMETER : load();
	char *name, *pw, *cm;
	if (rc)
		return rc;
	name = u8(u->name), pw = u8(u->password), cm = u8(u->comment);
	if (bad(name, 1) || bad(pw, 0) || bad(cm, 0))
		rc = ERROR_INVALID_PARAMETER;
	else if (find('U', name) >= 0)
		rc = NERR_UserExists;
	else if (find('G', name) >= 0)
		rc = NERR_GroupExists;
	else
		add(fmt("U\t%s\t%s\t%u\t%s", name, pw, u->flags, cm));
	return done(1, rc);
}

int NetUserEnum(const wc *server, int level, int filter, void **buf, int prefmaxlen, int *read, int *total, int *resume)
{
	if (level != 0) {
		*buf = NULL;
		*read = *total = 0;
		return ERROR_INVALID_LEVEL;
	}
	return list('U', 1, buf, read, total, resume);
}

/* Also takes the user out of every group. */
int NetUserDel(const wc *server, const wc *user)
{
	int rc = load(), i, k;
	char *name;
	if (rc)
		return rc;
	name = u8(user);
	if ((i = find('U', name)) < 0)
		return done(0, NERR_UserNotFound);
	del(i);
	for (i = 0; i < NL; i++)
		if (L[i][0] == 'G' && (k = member(L[i], name))) {
			char *f = fld(L[i], k);
			memmove(f - 1, f + strcspn(f, "\t"), strlen(f + strcspn(f, "\t")) + 1);
		}
	return done(1, OK);
}

/* The old password must match; flags, comment and group memberships stay. */
int NetUserChangePassword(const wc *domain, const wc *user, const wc *oldpassword, const wc *newpassword)
{
	int rc = load(), i;
	char *pw, *line;
	if (rc)
		return rc;
	pw = u8(newpassword);
	if ((i = find('U', u8(user))) < 0)
		return done(0, NERR_UserNotFound);
	if (strcmp(field(L[i], 2), u8(oldpassword)))
		return done(0, ERROR_INVALID_PASSWORD);
	if (bad(pw, 0))
		return done(0, ERROR_INVALID_PARAMETER);
	line = fmt("U\t%s\t%s\t%s", field(L[i], 1), pw, fld(L[i], 3));
	free(L[i]);
	L[i] = line;
	return done(1, OK);
}

int NetLocalGroupAdd(const wc *server, int level, LOCALGROUP_INFO_1 *g, int parm_err)
{
	int rc = level != 0 && level != 1 ? ERROR_INVALID_LEVEL : load();
	char *name, *cm;
	if (rc)
		return rc;
	name = u8(g->name), cm = u8(level == 1 ? g->comment : NULL);
	if (bad(name, 1) || bad(cm, 0))
		rc = ERROR_INVALID_PARAMETER;
	else if (find('G', name) >= 0)
		rc = ERROR_ALIAS_EXISTS;
	else if (find('U', name) >= 0)
		rc = NERR_UserExists;
	else
		add(fmt("G\t%s\t%s", name, cm));
	return done(1, rc);
}

int NetLocalGroupEnum(const wc *server, int level, void **buf, int prefmaxlen, int *read, int *total, int *resume)
{
	if (level != 0 && level != 1) {
		*buf = NULL;
		*read = *total = 0;
		return ERROR_INVALID_LEVEL;
	}
	return list('G', level + 1, buf, read, total, resume);
}

int NetLocalGroupDel(const wc *server, const wc *group)
{
	int rc = load(), i;
	if (rc)
		return rc;
	if ((i = find('G', u8(group))) < 0)
		return done(0, NERR_GroupNotFound);
	del(i);
	return done(1, OK);
}

/* Level 3: each entry is a pointer to "[DOMAIN\]name" of an existing user. All or nothing. */
int NetLocalGroupAddMembers(const wc *server, const wc *group, int level, wc **buf, int count)
{
	int rc = level != 3 ? ERROR_INVALID_LEVEL : load(), g, u, i;
	if (rc)
		return rc;
	if ((g = find('G', u8(group))) < 0)
		return done(0, NERR_GroupNotFound);
	for (i = 0; i < count && !rc; i++) {
		char *name = u8(buf[i]), *b = strrchr(name, '\\');
		if ((u = find('U', b ? b + 1 : name)) < 0)
			rc = ERROR_NO_SUCH_MEMBER;
		else if (member(L[g], b ? b + 1 : name))
			rc = ERROR_MEMBER_IN_ALIAS;
		else {
			char *line = fmt("%s\t%s", L[g], field(L[u], 1));
			free(L[g]);
			L[g] = line;
		}
	}
	return done(1, rc);
}

/* Level 0 renames the group; its comment and members stay. */
int NetLocalGroupSetInfo(const wc *server, const wc *group, int level, wc **buf, int parm_err)
{
	int rc = level != 0 ? ERROR_INVALID_LEVEL : load(), g, j;
	char *name, *line;
	if (rc)
		return rc;
	name = u8(buf[0]);
	if ((g = find('G', u8(group))) < 0)
		rc = NERR_GroupNotFound;
	else if (bad(name, 1))
		rc = ERROR_INVALID_PARAMETER;
	else if ((j = find('G', name)) >= 0 && j != g)
		rc = ERROR_ALIAS_EXISTS;
	else if (find('U', name) >= 0)
		rc = NERR_UserExists;
	else {
		line = fmt("G\t%s%s", name, L[g] + 2 + strcspn(L[g] + 2, "\t"));
		free(L[g]);
		L[g] = line;
	}
	return done(1, rc);
}

int NetApiBufferFree(void *buf)
{
	free(buf);
	return OK;
}
