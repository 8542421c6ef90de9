CREATE TABLE AssistRun (
    GameAssistName TEXT NOT NULL,
    ID TEXT NOT NULL,
    Name TEXT,
    FunctionVer TEXT,
    Account TEXT,
    UrlName TEXT,
    Server TEXT,
    RoleName TEXT,
    State TEXT,
    ProcessID INTEGER,
    Runtime INTEGER,
    StartTime TEXT,
    UpdateTime TEXT,
    AssistInfo TEXT,
    IsMonitor INTEGER DEFAULT 0
);
