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

-- People and organisation (src/BusinessFacade/HumanSystem, UserSystem; WebUI.WebUtils)

-- Sign-in accounts; FEmpID is the employee behind the account.
CREATE TABLE HRMS_Users (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Account VARCHAR(50) NOT NULL,
  Name VARCHAR(100) NULL,
  FEmpID CHAR(36) NULL,
  deleted TINYINT(1) NOT NULL DEFAULT 0,
  isstop TINYINT(1) NOT NULL DEFAULT 0,
  KEY (Account), KEY (FEmpID)
);
CREATE TABLE HRMS_UserGroups (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);
CREATE TABLE HRMS_UserGroupMembers (
  GroupID CHAR(36) NOT NULL,
  UserID CHAR(36) NOT NULL,
  PRIMARY KEY (GroupID, UserID)
);
-- An employee's table-view permissions: each row grants PermissionID on the unit UnitID and the units below it.
CREATE TABLE HRMS_EmployeeRight_Table (
  EM_ID CHAR(36) NOT NULL,
  PermissionID CHAR(36) NOT NULL,
  UnitID CHAR(36) NOT NULL,
  KEY (EM_ID)
);
CREATE TABLE HRMS_EmployeeRight_Field (
  EM_ID CHAR(36) NOT NULL,
  PermissionID CHAR(36) NOT NULL,
  FieldID CHAR(36) NOT NULL,
  KEY (EM_ID)
);

CREATE TABLE HM_Employees (
  EM_ID CHAR(36) NOT NULL PRIMARY KEY,
  Code VARCHAR(50) NULL,
  Name VARCHAR(100) NULL,
  Sex INT NULL,
  Birthday DATETIME(3) NULL,
  IDCardID VARCHAR(50) NULL,
  Passport VARCHAR(50) NULL,
  Mobile VARCHAR(255) NULL,
  Status INT NULL,
  EngagerType INT NULL,
  ReInPosType INT NULL,
  ProcessStatus INT NULL,
  IsDataChange TINYINT(1) NULL,
  RetirementDate DATETIME(3) NULL,
  Pay DECIMAL(18,2) NULL
);
-- GradeID holds the employee's job level (Org_JobClass.ID).
CREATE TABLE HM_EM_WorkInfo (
  EM_ID CHAR(36) NOT NULL PRIMARY KEY,
  Type_ INT NULL,
  GradeID CHAR(36) NULL,
  FInJobLevelDate DATETIME(3) NULL,
  InPositionDate DATETIME(3) NULL,
  EnterDate DATETIME(3) NULL,
  EnterDeptDate DATETIME(3) NULL,
  EnterGroupDate DATETIME(3) NULL,
  InJobDate DATETIME(3) NULL,
  IndueDate DATETIME(3) NULL,
  ProbationTerm INT NULL,
  IsMothballManpower TINYINT(1) NOT NULL DEFAULT 0
);
-- Employee types (HM_EM_WorkInfo.Type_): whether the type counts against position and unit headcount.
CREATE TABLE HM_EM_WorkType (
  ID INT NOT NULL PRIMARY KEY,
  Name VARCHAR(50) NULL,
  InPositionNumber INT NOT NULL DEFAULT 0,
  FInPosition INT NOT NULL DEFAULT 0
);
CREATE TABLE HM_EM_Speciality_Category (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL
);
CREATE TABLE HM_EM_Speciality (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL,
  CategoryID CHAR(36) NULL,
  Index_ INT NULL
);
CREATE TABLE HM_EM_Speciality_Employee (
  EM_ID CHAR(36) NOT NULL,
  SpecialityID CHAR(36) NOT NULL,
  AwardDate DATETIME(3) NULL,
  KEY (EM_ID)
);

-- Units form a tree through ParentID; IsCompany marks the units that are companies.
CREATE TABLE ORG_Unit (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ParentID CHAR(36) NULL,
  Code VARCHAR(150) NULL,
  Name VARCHAR(150) NULL,
  FullName VARCHAR(800) NULL,
  StatusID INT NOT NULL DEFAULT 1,
  IsCompany TINYINT(1) NOT NULL DEFAULT 0
);
-- Positions form a reporting tree through ParentID; IsPrincipal marks the head position of its unit.
CREATE TABLE ORG_Position (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  UnitID CHAR(36) NULL,
  ParentID CHAR(36) NULL,
  JobID CHAR(36) NULL,
  PositionTypeID CHAR(36) NULL,
  Name VARCHAR(150) NULL,
  IsPrincipal TINYINT(1) NOT NULL DEFAULT 0,
  IsDelete TINYINT(1) NOT NULL DEFAULT 0,
  KEY (UnitID), KEY (ParentID)
);
CREATE TABLE ORG_PositionType (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL
);
-- Who holds which position: one primary position per employee, the others part-time.
CREATE TABLE ORG_Position_Employee (
  PositionID CHAR(36) NOT NULL,
  EmID CHAR(36) NOT NULL,
  IsPrimary TINYINT(1) NOT NULL DEFAULT 0,
  IsInludedInPositionSetting INT NULL,
  IsInludedInUnitCount INT NULL,
  tempTransfertype INT NULL,
  Index_ INT NULL,
  KEY (PositionID), KEY (EmID)
);
CREATE TABLE ORG_JobSystem (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL
);
CREATE TABLE ORG_JobCategory (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL,
  JobSystemID CHAR(36) NULL
);
CREATE TABLE ORG_Job (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL,
  CategoryID CHAR(36) NULL
);
-- Job levels; GradeID is the job grade the level belongs to.
CREATE TABLE Org_JobClass (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL,
  GradeID CHAR(36) NULL
);
CREATE TABLE ORG_JobGrade (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(100) NULL
);

-- Which employee (13), position (14), unit (15) or job (16) uses which process for a service (ProcessOwnerFactory).
-- The services branch defines the same table; IF NOT EXISTS lets whichever comes first stand.
CREATE TABLE IF NOT EXISTS HRMS_ServiceProcesses (
  ServiceId CHAR(36) NOT NULL,
  ProcessId CHAR(36) NOT NULL,
  OwnerId CHAR(36) NOT NULL,
  OwnerType INT NOT NULL
);

-- In-position records: one row per period an employee holds a position (IsCurStatus 1 while it lasts).
CREATE TABLE Wf_biz_InPositionInfo (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EM_ID CHAR(36) NOT NULL,
  EmployeeName VARCHAR(50) NULL,
  PositionID CHAR(36) NULL,
  PositionName VARCHAR(150) NULL,
  ParentPositionID CHAR(36) NULL,
  UnitID CHAR(36) NULL,
  UnitName VARCHAR(150) NULL,
  UnitCode VARCHAR(150) NULL,
  FUnitFullName VARCHAR(800) NULL,
  FTransferRoot CHAR(36) NULL,
  InPositionDate DATETIME(3) NULL,
  DimissionDate DATETIME(3) NULL,
  ApplicationDate DATETIME(3) NULL,
  ApproveDate DATETIME(3) NULL,
  EnterType CHAR(36) NULL,
  IsPrimary INT NULL,
  IsInludedInPositionSetting INT NULL,
  IsInludedInUnitCount INT NULL,
  tempTransferType INT NULL,
  IsCurStatus INT NULL,
  EnterGroupDate DATETIME(3) NULL,
  EnterCompanyDate DATETIME(3) NULL,
  EnterDeptDate DATETIME(3) NULL,
  RejoinGroupDate DATETIME(3) NULL,
  KEY (EM_ID)
);
