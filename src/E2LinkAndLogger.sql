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
    dateLogged DATETIME
);

CREATE TABLE MyScratchPad (
    username TEXT,
    nodeTitle TEXT,
    writeupType TEXT,
    writeupText TEXT
);
