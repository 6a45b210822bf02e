-- Template\Tasks.mdb: the system database (AppRoot.DB and the helpers that open Template\Tasks.mdb).
-- Check tasks (CheckTaskDAL). F_ID comes from GetNextValidID.
CREATE TABLE TBCHECK_TASK (
  F_ID INTEGER PRIMARY KEY,
  F_NAME TEXT,
  F_SCHEMEID INTEGER,
  F_TASKSCORE TEXT,
  F_STATE INTEGER,
  F_TASKTYPE INTEGER,
  F_TASKPATH TEXT,
  F_DESCRIPTION TEXT,
  F_CREATOR TEXT,
  F_CREATETIME DATETIME,
  F_DATASOURCE TEXT,
  F_ISEXECUTED INTEGER,
  F_ALLOWEXECUTE INTEGER,
  F_TOPODATASETNAME TEXT,
  F_MARKED INTEGER,
  F_VERSION INTEGER,
  F_TOPODATASOURCE TEXT
);

-- Check schemes and other check objects as BinaryFormatter blobs (CheckSchemeDAL, CheckOMUtility).
CREATE TABLE TBCHECK_SCHEME (
  F_ID INTEGER PRIMARY KEY,
  F_NAME TEXT,
  F_TYPE TEXT,
  F_OBJECTTYPE TEXT,
  F_CREATOR TEXT,
  F_USERID INTEGER,
  F_CONTENT BLOB,
  F_CREATETIME DATETIME,
  F_ISDEFAULT INTEGER
);

-- Region project settings (ProjectConfigDAL); Insert does not write ID.
CREATE TABLE TBDM_XZQ_PROJECT (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  F_CODE TEXT,
  F_NAME TEXT,
  F_ZBLX TEXT,
  F_ZBX TEXT,
  F_BLC TEXT,
  F_FDLX TEXT,
  F_DH TEXT,
  F_TY TEXT
);

-- Field aliases (RuleBase, TopologyHelper, MainFormGenerator identify: Select * from DICLAYERFIELD).
CREATE TABLE DICLAYERFIELD (
  Field_name TEXT,
  Field_alias TEXT
);

-- Code lists read by the enumeration rules (F_COCE is the code column's name in the code).
CREATE TABLE DICDETAIL (
  F_ID INTEGER PRIMARY KEY,
  F_COCE TEXT,
  F_NAME TEXT,
  F_DICKEY TEXT
);

-- Users (UserManagerDAL): every value is written as text.
CREATE TABLE UserManager (
  ID TEXT,
  UserName TEXT,
  UserPassword TEXT,
  UserLevel TEXT
);
