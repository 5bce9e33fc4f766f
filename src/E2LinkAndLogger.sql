-- Tables of E2LinkAndLogger.mdb, created when the file does not exist yet.
CREATE TABLE Noders (
    username TEXT PRIMARY KEY,
    e2password TEXT,
    rememberPassword TEXT DEFAULT '0',
    cookie TEXT,
    e2server TEXT,
    dateLogged DATETIME
);

CREATE TABLE MyPreferences (
    username TEXT,
    name TEXT,
    textValue TEXT,
    numberValue TEXT,
    dateValue TEXT
);

CREATE TABLE MySession (
    username TEXT,
    dateLogged DATETIME
);

CREATE TABLE MyNode (
    username TEXT,
    dateLogged DATETIME,
    nodeID TEXT,
    title TEXT,
    writeupType TEXT,
    createTime TEXT,
    reputation INTEGER,
    upvotes INTEGER,
    downvotes INTEGER,
    cools INTEGER
);

CREATE TABLE MyScratchPad (
    username TEXT,
    nodeTitle TEXT,
    writeupType TEXT,
    writeupText TEXT
);
