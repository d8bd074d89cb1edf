-- The database of the workflow module, for MariaDB 10.11 standing in for SQL Server (see README).
-- Each table has its plainest working form: the columns that the code's SQL and DataRow reads name.

DELIMITER //
CREATE FUNCTION GETDATE() RETURNS DATETIME(3) NOT DETERMINISTIC RETURN NOW(3) //
CREATE FUNCTION NEWID() RETURNS CHAR(36) NOT DETERMINISTIC RETURN UUID() //
DELIMITER ;

-- SQL Server's catalogue, as far as DictTable reads it
CREATE VIEW sysobjects AS
  SELECT CRC32(table_name) AS id, table_name AS name,
         CASE table_type WHEN 'VIEW' THEN 'V' ELSE 'U' END AS xtype
  FROM information_schema.tables WHERE table_schema = DATABASE();
CREATE VIEW syscolumns AS
  SELECT CRC32(table_name) AS id, column_name AS name, ordinal_position AS colid
  FROM information_schema.columns WHERE table_schema = DATABASE();

-- Scheduled jobs (SimpleSchedulerService): TaskName "Full.Type.Name,Assembly"; ConnectionString is the
-- row's state, 0 queued, 5 lost (the job threw)
CREATE TABLE HRMS_JobSchedulers (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  TaskName VARCHAR(255) NOT NULL,
  StartAtTime DATETIME(3) NOT NULL,
  Args LONGTEXT,
  ConnectionString INT NOT NULL DEFAULT 0,
  FCreateTime DATETIME(3),
  FPriority INT,
  KEY (StartAtTime)
);

-- Approval proxies (ProxyDB); FStatus 0 planning, 1 started, 2 stopped, 3 expired
CREATE TABLE HR_WF_Proxy (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FAgentID CHAR(36),
  FPrincipalID CHAR(36),
  FStartDate DATETIME(3),
  FEndDate DATETIME(3),
  FCreateDate DATETIME(3),
  FNote VARCHAR(500),
  FCreatorID CHAR(36),
  FStatus INT NOT NULL DEFAULT 0
);

-- The processes a proxy covers
CREATE TABLE HR_WF_ProxyProcess (
  FProxyID CHAR(36) NOT NULL,
  FProcessID CHAR(36) NOT NULL,
  PRIMARY KEY (FProxyID, FProcessID)
);

-- Alerts kept for their receivers (Message.InsertAlertMessage); users are HRMS_Users ids
CREATE TABLE HRMS_Messages (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  FReceiverID CHAR(36),
  FSenderID CHAR(36),
  FTitle VARCHAR(500),
  FContent LONGTEXT,
  FKind VARCHAR(20),
  FCreateTime DATETIME(3)
);

-- Process definitions of the XPDL engine, as far as the proxy mail reads them
CREATE TABLE t_wf_DefProcess (
  FProcessID CHAR(36) NOT NULL PRIMARY KEY,
  FName VARCHAR(255),
  FCreateDate DATETIME(3)
);
