-- Database of the web service (dbfile\VirtualMeachine.mdb): a SQLite file made from this
-- schema, opened through the OleDb stand-in in stubs/OleDb. Make it with
--   sqlite3 VirtualMeachine.mdb < schema.sql
-- Jet types as SQLite sees them: AutoNumber = INTEGER PRIMARY KEY AUTOINCREMENT, Long = INT
-- (read as Int32), Text/Memo = TEXT, Date/Time = DATETIME (text "yyyy-MM-dd HH:mm:ss", read as
-- DateTime). Names compare without case, as in Jet. MID comes first: login reads reader[0].

CREATE TABLE ManagerTable (
	MID INTEGER PRIMARY KEY AUTOINCREMENT,
	RName TEXT,
	MName TEXT COLLATE NOCASE,
	MPassword TEXT,
	Phone TEXT,
	Email TEXT,
	Address TEXT,
	CreateDate DATETIME,
	LoginTimes INT DEFAULT 0,
	LastLoginDate DATETIME,
	LastLoginIP TEXT,
	Remark TEXT
);

CREATE TABLE IISSiteTable (
	SID INTEGER PRIMARY KEY AUTOINCREMENT,
	MID INT,
	SiteID INT,
	SName TEXT COLLATE NOCASE,
	SPassword TEXT,
	SSize INT,
	SConnects INT,
	SDomain TEXT,
	CreateDate DATETIME,
	StopDate DATETIME,
	Script TEXT,
	BAnonymous INT,
	SState INT,
	SFilePath TEXT,
	Remark TEXT,
	SIndex TEXT,
	AppPoolID INT
);

CREATE TABLE DataBaseTable (
	DBID INTEGER PRIMARY KEY AUTOINCREMENT,
	MID INT,
	DBName TEXT COLLATE NOCASE,
	DBPassword TEXT,
	DBType TEXT,
	DBSize INT,
	CreateDate DATETIME,
	StopDate DATETIME,
	DBState INT,
	DBFilePath TEXT,
	Remark TEXT
);

CREATE TABLE LogTabe (
	LID INTEGER PRIMARY KEY AUTOINCREMENT,
	LKind TEXT,
	MID INT,
	LTime DATETIME,
	LEvent TEXT
);

CREATE TABLE IISBackupTable (
	BID INTEGER PRIMARY KEY AUTOINCREMENT,
	MID INT,
	BName TEXT COLLATE NOCASE,
	FilePath TEXT,
	CreateDate DATETIME,
	Remark TEXT
);

CREATE TABLE AppPoolTable (
	AppPoolID INTEGER PRIMARY KEY AUTOINCREMENT,
	PName TEXT COLLATE NOCASE,
	PCount INT,
	Remark TEXT
);

-- First admin account: admin / admin. MPassword is SymmetricCryption.Encrypt("admin").
INSERT INTO ManagerTable (RName, MName, MPassword, Phone, Email, Address, CreateDate, LoginTimes, LastLoginDate, LastLoginIP, Remark)
	VALUES ('admin', 'admin', 'N7mbvGJLrVo=', '', '', '', '2024-01-01 00:00:00', 0, '2024-01-01 00:00:00', '127.0.0.1', '');
