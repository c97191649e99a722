/* Stand-in for SQL Server (sqlservr): a small TDS 7.4 server for the System.Data.SqlClient calls of
 * VirtualMachineService.cs (VM.WebService). Build: gcc -O2 -Wall -o sqlservr sqlservr.c  (the file must be named
 * sqlservr: TestMsSQL looks for a process of that name). Runs in the foreground until killed.
 * Listens on 127.0.0.1:$SQLSERVR_PORT (default 1433); prelogin answers encryption NOT_SUP, so no TLS.
 * Logins are SQL logins (name + password); $SQLSERVR_SA_PASSWORD, if set, becomes sa's password at start.
 * It knows: the system procedures sp_addlogin, sp_adduser, sp_attach_db (the files must exist; '\' is
 * read as '/', names match in any case), sp_droplogin, sp_dropuser, sp_detach_db, sp_password; the user
 * procedure p_killspid (after "create proc p_killspid" it closes the other sessions in @dbname);
 * "select count(*) from [master..]sysdatabases|sysusers where name=@name" (through sp_executesql); the
 * batches "create proc NAME ..." and "[if exists (...)] drop procedure NAME". Anything else is refused.
 * A procedure that changes a catalog row reports one row affected. Only sa may run the system procedures
 * (a login may change its own password). Errors carry SQL Server's numbers and texts.
 * State: $SQLSERVR_DATA/sqlservr.dat (else ./sqlservr.dat), rewritten after each change, one record a
 * line, fields split by tabs ('\' escapes tab, newline and '\'):
 *   L <login> <password>   D <database>   U <database> <user> <login>   P <database> <procedure> */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dirent.h>
#include <netinet/in.h>
#include <poll.h>
#include <signal.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>

typedef unsigned char u8;
enum { MAXR = 8192, MAXC = 128, MAXP = 32 };

/* ---- state ---- */
static struct rec { char t, *a, *b, *c; } R[MAXR];
static int nr;
static char statefile[4096];

static int eq(const char *x, const char *y) { return x && y && !strcasecmp(x, y); }

static struct rec *find(char t, const char *a, const char *b, const char *c)
{
	for (int i = 0; i < nr; i++)
		if (R[i].t == t && (!a || eq(R[i].a, a)) && (!b || eq(R[i].b, b)) && (!c || eq(R[i].c, c)))
			return &R[i];
	return NULL;
}

static void add(char t, const char *a, const char *b, const char *c)
{
	if (nr < MAXR)
		R[nr++] = (struct rec){ t, strdup(a ? a : ""), strdup(b ? b : ""), strdup(c ? c : "") };
}

static void del(struct rec *r)
{
	free(r->a); free(r->b); free(r->c);
	*r = R[--nr];
}

static void putf(FILE *f, const char *s)
{
	fputc('\t', f);
	for (; *s; s++)
		if (*s == '\t' || *s == '\n' || *s == '\\')
			fprintf(f, "\\%c", *s == '\t' ? 't' : *s == '\n' ? 'n' : '\\');
		else
			fputc(*s, f);
}

static void save(void)
{
	char tmp[4200];
	snprintf(tmp, sizeof tmp, "%s.tmp", statefile);
	FILE *f = fopen(tmp, "w");
	if (!f) { perror(tmp); return; }
	for (int i = 0; i < nr; i++) {
		fputc(R[i].t, f);
		putf(f, R[i].a); putf(f, R[i].b); putf(f, R[i].c);
		fputc('\n', f);
	}
	if (fclose(f) || rename(tmp, statefile))
		perror(statefile);
}

static void load(void)
{
	FILE *f = fopen(statefile, "r");
	char *line = NULL, *p, *o;
	size_t cap = 0;
	if (!f)
		return;
	while (getline(&line, &cap, f) > 1) {
		char *fld[3] = { "", "", "" };
		int k = -1;
		for (p = o = line + 1; *p && *p != '\n'; p++)
			if (*p == '\t') { *o++ = 0; if (k < 2) fld[++k] = o; }
			else if (*p == '\\' && p[1]) { p++; *o++ = *p == 't' ? '\t' : *p == 'n' ? '\n' : *p; }
			else *o++ = *p;
		*o = 0;
		add(line[0], fld[0], fld[1], fld[2]);
	}
	free(line);
	fclose(f);
}

static int dbexists(const char *db)
{
	return eq(db, "master") || eq(db, "tempdb") || eq(db, "model") || eq(db, "msdb") || find('D', db, NULL, NULL);
}

/* a file named as Windows would: '\' as '/', each part in any letter case */
static int fexists(const char *path)
{
	char p[4096], q[8192] = "";
	struct stat st;
	snprintf(p, sizeof p, "%s", path);
	for (char *s = p; *s; s++)
		if (*s == '\\') *s = '/';
	if (!stat(p, &st))
		return S_ISREG(st.st_mode);
	if (*p != '/')
		strcpy(q, ".");
	for (char *t = strtok(p, "/"), *found; t; t = strtok(NULL, "/")) {
		DIR *d = opendir(*q ? q : "/");
		struct dirent *e;
		if (!d)
			return 0;
		for (found = NULL; !found && (e = readdir(d)); )
			if (!strcasecmp(e->d_name, t))
				found = e->d_name;
		if (found)
			snprintf(q + strlen(q), sizeof q - strlen(q), "/%s", found);
		closedir(d);
		if (!found)
			return 0;
	}
	return !stat(q, &st) && S_ISREG(st.st_mode);
}

/* ---- UTF-16LE <-> UTF-8 ---- */
static char *u16to8(const u8 *p, int n)
{
	char *s = malloc(3 * n + 1), *o = s;
	for (int i = 0; i < n; i++) {
		unsigned u = p[2 * i] | p[2 * i + 1] << 8, l;
		if (u >= 0xD800 && u < 0xDC00 && i + 1 < n && (l = p[2 * i + 2] | p[2 * i + 3] << 8) >= 0xDC00 && l < 0xE000)
			u = 0x10000 + ((u - 0xD800) << 10) + (l - 0xDC00), i++;
		if (u < 0x80)
			*o++ = u;
		else if (u < 0x800)
			*o++ = 0xC0 | u >> 6, *o++ = 0x80 | (u & 63);
		else if (u < 0x10000)
			*o++ = 0xE0 | u >> 12, *o++ = 0x80 | (u >> 6 & 63), *o++ = 0x80 | (u & 63);
		else
			*o++ = 0xF0 | u >> 18, *o++ = 0x80 | (u >> 12 & 63), *o++ = 0x80 | (u >> 6 & 63), *o++ = 0x80 | (u & 63);
	}
	*o = 0;
	return s;
}

static int u8to16(const char *s, u8 *o)
{
	const u8 *p = (const u8 *)s;
	int n = 0;
	while (*p) {
		unsigned u = *p++;
		int k = u >= 0xF0 ? 3 : u >= 0xE0 ? 2 : u >= 0xC0 ? 1 : 0;
		if (k)
			u &= 0x3F >> k;
		while (k-- && (*p & 0xC0) == 0x80)
			u = u << 6 | (*p++ & 63);
		if (u >= 0x10000) {
			u -= 0x10000;
			if (o) o[2 * n] = (0xD800 | u >> 10) & 255, o[2 * n + 1] = (0xD800 | u >> 10) >> 8;
			n++;
			u = 0xDC00 | (u & 0x3FF);
		}
		if (o) o[2 * n] = u & 255, o[2 * n + 1] = u >> 8;
		n++;
	}
	return n;
}

/* ---- sessions and the reply being built ---- */
static struct conn { int fd, spid, psize, in, cap; u8 *buf; char *login, *db; } C[MAXC];
static u8 ob[1 << 16];
static int on;
static const char *curproc = "";

static void p1(int v) { if (on < (int)sizeof ob) ob[on++] = v; }
static void p2(int v) { p1(v & 255); p1(v >> 8 & 255); }
static void p4(unsigned v) { p2(v & 0xFFFF); p2(v >> 16); }

static void pstr(const char *s, int wide)	/* B_VARCHAR, or US_VARCHAR if wide */
{
	int n = u8to16(s, NULL);
	if (!wide && n > 255)
		n = 0, s = "";
	if (wide) p2(n); else p1(n);
	if (on + 2 * n <= (int)sizeof ob)
		u8to16(s, ob + on), on += 2 * n;
}

static void patchlen(int at) { ob[at + 1] = (on - at - 3) & 255; ob[at + 2] = (on - at - 3) >> 8; }

static void done(int tok, int status, int cmd, unsigned count)
{
	p1(tok); p2(status); p2(cmd); p4(count); p4(0);
}

static int err(int num, int cls, const char *fmt, ...)	/* ERROR token; returns 1 */
{
	char text[2048];
	va_list ap;
	va_start(ap, fmt);
	vsnprintf(text, sizeof text, fmt, ap);
	va_end(ap);
	int at = on;
	p1(0xAA); p2(0); p4(num); p1(1); p1(cls);
	pstr(text, 1); pstr("", 0); pstr(curproc, 0); p4(1);
	patchlen(at);
	return 1;
}

static void envchange(int type, const char *nv, const char *old)
{
	int at = on;
	p1(0xE3); p2(0); p1(type); pstr(nv, 0); pstr(old, 0);
	patchlen(at);
}

static void drop(struct conn *c)
{
	close(c->fd);
	free(c->buf); free(c->login); free(c->db);
	*c = (struct conn){ .fd = -1 };
}

static void flush(struct conn *c)
{
	u8 pk[32768];
	for (int at = 0, n, id = 1; ; at += n, id++) {
		n = on - at < c->psize - 8 ? on - at : c->psize - 8;
		u8 h[8] = { 4, at + n >= on, (n + 8) >> 8, (n + 8) & 255, c->spid >> 8, c->spid & 255, id & 255, 0 };
		memcpy(pk, h, 8);
		memcpy(pk + 8, ob + at, n);
		if (send(c->fd, pk, n + 8, MSG_NOSIGNAL) != n + 8) { drop(c); break; }
		if (at + n >= on) break;
	}
	on = 0;
}

/* ---- the request being read ---- */
static u8 *M;
static int N, A, bad;
static struct par { char *name, *val; } P[MAXP];
static int np;

static const u8 *take(int k)
{
	if (k < 0 || A + k > N) { bad = 1; A = N; return NULL; }
	A += k;
	return M + A - k;
}
static int rd1(void) { const u8 *p = take(1); return p ? p[0] : 0; }
static int rd2(void) { const u8 *p = take(2); return p ? p[0] | p[1] << 8 : 0; }
static unsigned rd4(void) { const u8 *p = take(4); return p ? p[0] | p[1] << 8 | p[2] << 16 | (unsigned)p[3] << 24 : 0; }

static char *rdtext(int bytes, int wide)
{
	const u8 *p = take(bytes);
	if (!p) return NULL;
	if (wide) return u16to8(p, bytes / 2);
	char *s = malloc(bytes + 1);
	memcpy(s, p, bytes);
	s[bytes] = 0;
	return s;
}

static void skipheaders(void)
{
	unsigned len = rd4();
	if (len >= 4 && len <= (unsigned)N) A = len;
}

/* ---- login ---- */
static void prelogin(struct conn *c)
{
	static const u8 r[] = { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0x08, 0x34, 0, 0, 2 };
	memcpy(ob, r, sizeof r);
	on = sizeof r;
	flush(c);
}

static char *loginfield(int at, int pw)
{
	int off = M[at] | M[at + 1] << 8, len = M[at + 2] | M[at + 3] << 8;
	if (off + 2 * len > N) return strdup("");
	if (pw)
		for (int i = 0; i < 2 * len; i++)
			M[off + i] ^= 0xA5, M[off + i] = (M[off + i] << 4 | M[off + i] >> 4) & 255;
	return u16to8(M + off, len);
}

static void login(struct conn *c)
{
	if (N < 94) { drop(c); return; }
	char *user = loginfield(40, 0), *pw = loginfield(44, 1), *db = loginfield(68, 0);
	struct rec *l = find('L', user, NULL, NULL);
	int size = M[8] | M[9] << 8 | M[10] << 16;
	char num[16];
	if (!*db) { free(db); db = strdup("master"); }
	curproc = "";
	if (!l || strcmp(l->b, pw)) {
		err(18456, 14, "Login failed for user '%s'.", user);
	} else if (!dbexists(db) || !(eq(user, "sa") || eq(db, "master") || find('U', db, NULL, user))) {
		err(4060, 11, "Cannot open database \"%s\" requested by the login. The login failed.", db);
		err(18456, 14, "Login failed for user '%s'.", user);
	} else {
		c->login = user, c->db = db, user = db = NULL;
		c->psize = size < 512 ? 512 : size > 32767 ? 32767 : size;
		envchange(1, c->db, "master");
		static const u8 coll[] = { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 };	/* SQL_Latin1_General_CP1_CI_AS */
		memcpy(ob + on, coll, sizeof coll);
		on += sizeof coll;
		int at = on;
		p1(0xAD); p2(0); p1(1); p1(0x74); p1(0); p1(0); p1(4);
		pstr("sqlservr stand-in", 0); p1(11); p1(0); p1(0x08); p1(0x34);
		patchlen(at);
		snprintf(num, sizeof num, "%d", c->psize);
		envchange(4, num, "4096");
	}
	done(0xFD, c->login ? 0 : 2, 0, 0);
	free(user); free(pw); free(db);
	int ok = c->login != NULL;
	flush(c);
	if (!ok && c->fd >= 0) drop(c);
}

/* ---- statements ---- */
static struct par *param(const char *name)	/* by name, any case, trailing blanks ignored */
{
	for (int i = 0; i < np; i++) {
		size_t n = strlen(P[i].name);
		while (n && P[i].name[n - 1] == ' ') n--;
		if (n && n == strlen(name) && !strncasecmp(P[i].name, name, n))
			return &P[i];
	}
	return NULL;
}

static char *lower(const char *s, int keepspace)	/* ASCII lower case; blanks dropped or folded to one */
{
	char *o = malloc(strlen(s) + 1), *q = o;
	for (; *s; s++)
		if (!strchr(" \t\r\n", *s)) *q++ = *s >= 'A' && *s <= 'Z' ? *s + 32 : *s;
		else if (keepspace && q > o && q[-1] != ' ') *q++ = ' ';
	*q = 0;
	return o;
}

static char *procname(char *s)	/* "[dbo].[p_x] ..." -> "p_x" */
{
	char *o = s, *q = s;
	for (; *s && !strchr(" (;", *s); s++)
		if (*s != '[' && *s != ']') *q++ = *s;
	*q = 0;
	return strncmp(o, "dbo.", 4) ? o : o + 4;
}

static int issa(struct conn *c) { return eq(c->login, "sa"); }

/* runs one statement; its tokens end with DONE (batch) or DONEINPROC (inside sp_executesql) */
static int statement(struct conn *c, const char *sql, int tok)
{
	char *z = lower(sql, 0), *y = lower(sql, 1), *w, *s;
	int r = 0;
	if (!strncmp(z, "selectcount(*)from", 18) && (w = strstr(z, "wherename=@"))) {
		struct par *p = param(w + 10);
		const char *tab = (*w = 0, z + 18);
		int n = 0;
		if (!p)
			r = err(137, 15, "Must declare the scalar variable \"%s\".", w + 10);
		else if (eq(tab, "sysdatabases") || eq(tab, "master..sysdatabases") || eq(tab, "master.dbo.sysdatabases"))
			n = p->val && dbexists(p->val);
		else if (eq(tab, "sysusers") || eq(tab, "dbo.sysusers"))
			for (int i = 0; i < nr; i++)
				n += R[i].t == 'U' && eq(R[i].a, c->db) && eq(R[i].b, p->val);
		else
			r = err(208, 16, "Invalid object name '%s'.", tab);
		if (!r) {
			p1(0x81); p2(1); p4(0); p2(0); p1(0x38); p1(0);	/* one unnamed INT column */
			p1(0xD1); p4(n);
			done(tok, 0x10 | (tok == 0xFF), 0xC1, 1);
			goto out;
		}
	} else if (!strncmp(y, "create proc ", 12) || !strncmp(y, "create procedure ", 17)) {
		s = procname(y + (y[11] == ' ' ? 12 : 17));
		if (!issa(c))
			r = err(262, 14, "CREATE PROCEDURE permission denied in database '%s'.", c->db);
		else if (find('P', c->db, s, NULL))
			r = err(2714, 16, "There is already an object named '%s' in the database.", s);
		else
			add('P', c->db, s, NULL), save();
	} else if ((s = strstr(y, "drop procedure ")) || (s = strstr(y, "drop proc "))) {
		struct rec *p = find('P', c->db, s = procname(s + (s[9] == ' ' ? 10 : 15)), NULL);
		if (!issa(c))
			r = err(3701, 14, "Cannot drop the procedure '%s', because it does not exist or you do not have permission.", s);
		else if (p)
			del(p), save();
		else if (strncmp(y, "if exists", 9))
			r = err(3701, 11, "Cannot drop the procedure '%s', because it does not exist or you do not have permission.", s);
	} else {
		r = err(50000, 16, "sqlservr stand-in does not run this statement: %.200s", y);
	}
	done(tok, (r ? 2 : 0) | (tok == 0xFF), 0, 0);
out:
	free(z); free(y);
	return r;
}

static void batch(struct conn *c)
{
	skipheaders();
	char *sql = rdtext(N - A, 1);
	curproc = "";
	statement(c, sql ? sql : "", 0xFD);
	free(sql);
	flush(c);
}

/* ---- procedures ---- */
static const struct sp { const char *name; unsigned req; const char *par[17]; } SP[] = {
	{ "sp_addlogin", 1, { "@loginame", "@passwd", "@defdb", "@deflanguage", "@sid", "@encryptopt" } },
	{ "sp_adduser", 1, { "@loginame", "@name_in_db", "@grpname" } },
	{ "sp_attach_db", 3, { "@dbname", "@filename1", "@filename2", "@filename3", "@filename4", "@filename5",
		"@filename6", "@filename7", "@filename8", "@filename9", "@filename10", "@filename11", "@filename12",
		"@filename13", "@filename14", "@filename15", "@filename16" } },
	{ "sp_droplogin", 1, { "@loginame" } },
	{ "sp_dropuser", 1, { "@name_in_db" } },
	{ "sp_detach_db", 1, { "@dbname", "@skipchecks", "@keepfulltextindexfile" } },
	{ "sp_password", 2, { "@old", "@new", "@loginame" } },
	{ "p_killspid", 1, { "@dbname" } },
	{ NULL }
};

static int changed(void)
{
	save();
	done(0xFF, 0x11, 0, 1);
	return 0;
}

/* returns -1 if the call was refused before running, else the procedure's return status */
static int procedure(struct conn *c, const char *name)
{
	const struct sp *sp = SP;
	const char *a[17] = { 0 };
	int given[17] = { 0 };
	struct rec *l, *u;
	while (sp->name && strcasecmp(sp->name, name)) sp++;
	if (!sp->name || (!strcmp(sp->name, "p_killspid") && !find('P', c->db, name, NULL)))
		return err(2812, 16, "Could not find stored procedure '%s'.", name), -1;
	curproc = sp->name;
	for (int i = 0, j; i < np; i++) {
		for (j = 0; j < 17 && sp->par[j] && !(*P[i].name ? param(sp->par[j]) == &P[i] : j == i); j++) ;
		if (j == 17 || !sp->par[j])
			return err(8145, 16, "%s is not a parameter for procedure %s.", P[i].name, sp->name), -1;
		a[j] = P[i].val, given[j] = 1;
	}
	for (int j = 0; j < 17; j++)
		if ((sp->req >> j & 1) && !given[j])
			return err(201, 16, "Procedure or function '%s' expects parameter '%s', which was not supplied.", sp->name, sp->par[j]), -1;
	if (!issa(c) && !(!strcmp(sp->name, "sp_password") && (!a[2] || eq(a[2], c->login))))
		return err(15247, 16, "User does not have permission to perform this action.");

	switch (sp - SP) {
	case 0: /* sp_addlogin */
		if (find('L', a[0], NULL, NULL))
			return err(15025, 16, "The server principal '%s' already exists.", a[0]);
		add('L', a[0], a[1], NULL);
		return changed();
	case 1: /* sp_adduser, in the session's database */
		if (!find('L', a[0], NULL, NULL))
			return err(15007, 16, "'%s' is not a valid login or you do not have permission.", a[0] ? a[0] : "");
		if (find('U', c->db, a[1] ? a[1] : a[0], NULL))
			return err(15023, 16, "User, group, or role '%s' already exists in the current database.", a[1] ? a[1] : a[0]);
		if (find('U', c->db, NULL, a[0]))
			return err(15063, 16, "The login already has an account under a different user name.");
		add('U', c->db, a[1] ? a[1] : a[0], a[0]);
		return changed();
	case 2: /* sp_attach_db */
		if (!a[0] || dbexists(a[0]))
			return err(1801, 16, "Database '%s' already exists. Choose a different database name.", a[0] ? a[0] : "");
		for (int j = 1; j < 17; j++)
			if (a[j] && !fexists(a[j]))
				return err(5120, 16, "Unable to open the physical file \"%s\". Operating system error 2: \"2(The system cannot find the file specified.)\".", a[j]);
		add('D', a[0], NULL, NULL);
		return changed();
	case 3: /* sp_droplogin; the login's users stay, orphaned */
		if (!(l = find('L', a[0], NULL, NULL)))
			return err(15007, 16, "'%s' is not a valid login or you do not have permission.", a[0] ? a[0] : "");
		if (eq(a[0], "sa"))
			return err(15405, 16, "Cannot use the special principal 'sa'.");
		del(l);
		return changed();
	case 4: /* sp_dropuser, in the session's database */
		if (!(u = find('U', c->db, a[0], NULL)))
			return err(15008, 16, "User '%s' does not exist in the current database.", a[0] ? a[0] : "");
		del(u);
		return changed();
	case 5: /* sp_detach_db: the database's users go with its files */
		if (!(l = find('D', a[0], NULL, NULL)))
			return err(15010, 16, "The database '%s' does not exist. Supply a valid database name.", a[0] ? a[0] : "");
		for (int i = 0; i < MAXC; i++)
			if (C[i].fd >= 0 && eq(C[i].db, a[0]))
				return err(3703, 16, "Cannot detach the database '%s' because it is currently in use.", a[0]);
		del(l);
		while ((u = find('U', a[0], NULL, NULL)))
			del(u);
		return changed();
	case 6: /* sp_password */
		if (!(l = find('L', a[2] ? a[2] : c->login, NULL, NULL)))
			return err(15007, 16, "'%s' is not a valid login or you do not have permission.", a[2] ? a[2] : "");
		if (a[0] && strcmp(a[0], l->b))
			return err(15151, 16, "Cannot alter the login '%s', because it does not exist or you do not have permission.", l->a);
		free(l->b);
		l->b = strdup(a[1] ? a[1] : "");
		return changed();
	default: /* p_killspid: kill the other sessions in @dbname */
		for (int i = 0; i < MAXC; i++)
			if (C[i].fd >= 0 && &C[i] != c && eq(C[i].db, a[0]))
				drop(&C[i]);
		return 0;
	}
}

static void rpc(struct conn *c)
{
	char *name = NULL;
	int rc;
	skipheaders();
	int len = rd2();
	if (len == 0xFFFF)
		name = strdup(rd2() == 10 ? "sp_executesql" : "?");
	else
		name = rdtext(2 * len, 1);
	rd2();
	for (np = 0; A < N && M[A] < 0x80 && np < MAXP && !bad; np++) {
		char *pn = rdtext(2 * rd1(), 1), *v = NULL;
		rd1();
		int ty = rd1();
		if (ty == 0xE7 || ty == 0xA7 || ty == 0xEF || ty == 0xAF) {
			int max = rd2(), wide = ty == 0xE7 || ty == 0xEF;
			take(5);
			if (max != 0xFFFF) {
				if ((len = rd2()) != 0xFFFF) v = rdtext(len, wide);
			} else if ((rd4() & rd4()) != 0xFFFFFFFF) {	/* PLP (all ones: NULL): chunks until a zero length */
				char *buf = NULL;
				size_t bl = 0;
				FILE *f = open_memstream(&buf, &bl);
				for (unsigned k; (k = rd4()) && !bad; ) {
					const u8 *p = take(k);
					if (p) fwrite(p, 1, k, f);
				}
				fclose(f);
				if (wide) { v = u16to8((u8 *)buf, bl / 2); free(buf); } else v = buf;
			}
		} else {
			bad = 1;
		}
		P[np] = (struct par){ pn ? pn : strdup(""), v };
	}
	curproc = name ? name : "";
	if (bad || !name) {
		err(8016, 16, "sqlservr stand-in: unsupported parameter type in the call of %s.", name ? name : "?");
		done(0xFE, 2, 0, 0);
	} else if (!strcasecmp(name, "sp_executesql") && np > 0 && P[0].val) {
		rc = statement(c, P[0].val, 0xFF);
		p1(0x79); p4(rc);
		done(0xFE, rc ? 2 : 0, 0, 0);
	} else {
		rc = procedure(c, name);
		if (rc >= 0) { p1(0x79); p4(rc); }
		done(0xFE, rc ? 2 : 0, 0, 0);
	}
	for (int i = 0; i < np; i++)
		free(P[i].name), free(P[i].val);
	np = 0;
	free(name);
	if (c->fd >= 0) flush(c);
}

/* ---- messages ---- */
static void message(struct conn *c, int type)
{
	A = bad = 0;
	if (type == 0x12)
		prelogin(c);
	else if (type == 0x10 && !c->login)
		login(c);
	else if (!c->login)
		drop(c);
	else if (type == 0x01)
		batch(c);
	else if (type == 0x03)
		rpc(c);
	else if (type == 0x06)
		done(0xFD, 0x20, 0, 0), flush(c);
	else
		curproc = "", err(50000, 16, "sqlservr stand-in: request type %d is not supported.", type), done(0xFD, 2, 0, 0), flush(c);
}

static void input(struct conn *c)
{
	while (c->fd >= 0) {
		int at = 0, end = -1, n = 0, len;
		while (end < 0 && at + 8 <= c->in) {
			len = c->buf[at + 2] << 8 | c->buf[at + 3];
			if (len < 8) { drop(c); return; }
			if (at + len > c->in) break;
			if (c->buf[at + 1] & 1) end = at + len;
			at += len;
		}
		if (end < 0) return;
		int type = c->buf[0];
		M = malloc(end);
		for (at = 0; at < end; at += len) {
			len = c->buf[at + 2] << 8 | c->buf[at + 3];
			memcpy(M + n, c->buf + at + 8, len - 8);
			n += len - 8;
		}
		N = n;
		memmove(c->buf, c->buf + end, c->in - end);
		c->in -= end;
		message(c, type);
		free(M);
	}
}

int main(void)
{
	const char *dir = getenv("SQLSERVR_DATA"), *pw = getenv("SQLSERVR_SA_PASSWORD"), *port = getenv("SQLSERVR_PORT");
	struct rec *sa;
	snprintf(statefile, sizeof statefile, "%s/sqlservr.dat", dir && *dir ? dir : ".");
	load();
	if (!(sa = find('L', "sa", NULL, NULL)))
		add('L', "sa", pw, NULL), save();
	else if (pw)
		free(sa->b), sa->b = strdup(pw), save();
	for (int i = 0; i < MAXC; i++)
		C[i].fd = -1;

	int ls = socket(AF_INET, SOCK_STREAM, 0), one = 1, spid = 51;
	struct sockaddr_in sin = { .sin_family = AF_INET, .sin_port = htons(port && *port ? atoi(port) : 1433) };
	sin.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
	setsockopt(ls, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
	if (bind(ls, (struct sockaddr *)&sin, sizeof sin) || listen(ls, 64)) {
		perror("sqlservr: 127.0.0.1");
		return 1;
	}
	fprintf(stderr, "sqlservr stand-in: 127.0.0.1:%d, state %s\n", ntohs(sin.sin_port), statefile);
	for (;;) {
		struct pollfd pf[MAXC + 1] = { { ls, POLLIN, 0 } };
		int idx[MAXC + 1], k = 1;
		for (int i = 0; i < MAXC; i++)
			if (C[i].fd >= 0)
				idx[k] = i, pf[k++] = (struct pollfd){ C[i].fd, POLLIN, 0 };
		if (poll(pf, k, -1) < 0)
			continue;
		if (pf[0].revents & POLLIN) {
			int fd = accept(ls, NULL, NULL), i = 0;
			while (i < MAXC && C[i].fd >= 0) i++;
			if (i < MAXC && fd >= 0)
				C[i] = (struct conn){ .fd = fd, .spid = spid++, .psize = 4096 };
			else if (fd >= 0)
				close(fd);
		}
		for (int j = 1; j < k; j++) {
			struct conn *c = &C[idx[j]];
			if (!pf[j].revents || c->fd != pf[j].fd)
				continue;
			if (c->cap - c->in < 65536)
				c->buf = realloc(c->buf, c->cap = 2 * c->cap + 65536);
			int r = read(c->fd, c->buf + c->in, c->cap - c->in);
			if (r <= 0 || (c->in += r) > (64 << 20))
				drop(c);
			else
				input(c);
		}
	}
}
