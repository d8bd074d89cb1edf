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

-- Services and their data tables (src/Human, the dictionary)
CREATE TABLE HRMS_Services (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  Description VARCHAR(500),
  HandlerID INT,
  IsBuildIn TINYINT(1) NOT NULL DEFAULT 0,
  IsUseWorkflow INT,
  Sequence INT,
  TableID CHAR(36),
  FTopClassID INT,
  FType INT
);
-- the built-in services whose handler, one-step process and data table the code fixes
INSERT INTO HRMS_Services (Id, Name, Description, HandlerID, IsBuildIn, IsUseWorkflow, Sequence, TableID, FTopClassID) VALUES
  ('0FD0D226-6C6C-47DF-83E0-CC138203C18B', '转正', NULL, 2, 1, 1, 1, 'F05AEF23-7ECC-4BA6-BB6C-B16C8B6842D0', 40),
  ('B313C077-9F2E-4229-A385-88F26E8A8383', '异动', NULL, 4, 1, 1, 2, '34150C0A-7F18-4B44-B889-3164BB7BE347', 40),
  ('F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假', NULL, 1, 1, 1, 3, '1A3B7D50-A026-4FFA-A3AB-1584B2BE5185', 40),
  ('E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '销假', NULL, 7, 1, 1, 4, 'D14935A1-CEED-424A-A195-829D9BD591CF', 40),
  ('859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '辞职', NULL, 3, 1, 1, 5, '6525F732-64BF-4466-A993-CD9CF462C89A', 40),
  ('E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退', NULL, 5, 1, 1, 6, '9EC564A9-7B6C-4E72-B009-45803D2CEEA1', 40),
  ('01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退休', NULL, 6, 1, 1, 7, 'AF00948B-C645-4C23-B162-2D3B8812F91B', 40);
CREATE TABLE HRMS_ServiceProcesses (
  ServiceId CHAR(36) NOT NULL,
  ProcessId CHAR(36) NOT NULL,
  OwnerId CHAR(36) NOT NULL,
  OwnerType INT NOT NULL
);
-- the variables of a service (the workflow definition's table; a custom service's data table has a column per variable)
CREATE TABLE Wf_serviceVariants (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ServiceID CHAR(36) NOT NULL,
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  DataType INT NOT NULL,
  DefaultValue LONGTEXT,
  IsAllowChange TINYINT(1) NOT NULL DEFAULT 1
);
CREATE TABLE HRMS_ServiceDatas_Main (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ProcInstId CHAR(36),
  ServiceId CHAR(36),
  ApplicantId CHAR(36),
  BeginTime DATETIME(3),
  Location VARCHAR(255),
  Status INT,
  DataId CHAR(36)
);
CREATE TABLE HRMS_ServiceDatas_Detail (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  MainDataId CHAR(36) NOT NULL,
  NodeId CHAR(36),
  ActorId CHAR(36),
  Sequence INT,
  Feedback LONGTEXT,
  NodeStatus INT,
  OperationTable VARCHAR(100),
  OperationRowId CHAR(36)
);
-- The data dictionary: tables and fields the program knows by name, and the tables it creates (HRMS_UserTable_n)
CREATE TABLE HRMS_Tables (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  Name_CHT VARCHAR(100),
  Name_EN VARCHAR(100),
  sys_table_name VARCHAR(50) NOT NULL,
  Description VARCHAR(500),
  Built_in TINYINT(1) NOT NULL DEFAULT 0,
  PrimaryKeyID CHAR(36),
  IsView TINYINT(1) NOT NULL DEFAULT 0,
  IsAllowAddNew TINYINT(1) NOT NULL DEFAULT 0,
  IsAllowEditField TINYINT(1) NOT NULL DEFAULT 0,
  IsEditOption TINYINT(1) NOT NULL DEFAULT 0,
  ViewStatus INT NOT NULL DEFAULT 0,
  IsLocked TINYINT(1) NOT NULL DEFAULT 0,
  TableType INT,
  Category VARCHAR(50)
);
CREATE TABLE HRMS_Fields (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  Name_CHT VARCHAR(100),
  Name_EN VARCHAR(100),
  sys_field_name_ VARCHAR(50) NOT NULL,
  DataType VARCHAR(50),
  DataLength INT,
  TableID CHAR(36) NOT NULL,
  RefFieldID CHAR(36),
  RefShowFieldID CHAR(36),
  AllowNull TINYINT(1) NOT NULL DEFAULT 1,
  InputType VARCHAR(50),
  Remark VARCHAR(500),
  Built_in TINYINT(1) NOT NULL DEFAULT 0,
  FWeiSu INT,
  IsLocked TINYINT(1) NOT NULL DEFAULT 0,
  ImpPaDisPlay TINYINT(1) NOT NULL DEFAULT 0,
  FIsWorkFlowLock TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE HRMS_TableCategoryMembers (
  TableID CHAR(36) NOT NULL,
  CategoryID CHAR(36) NOT NULL,
  PRIMARY KEY (TableID, CategoryID)
);
CREATE TABLE HRMS_TableCategories (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Class VARCHAR(100)
);
-- which report shows a field (1 salary file, 2 employee file, 4 employee post)
CREATE TABLE PUB_ReportFieldMembers (
  FieldID CHAR(36) NOT NULL,
  ReportName VARCHAR(100) NOT NULL,
  Status INT NOT NULL
);
-- the report system's data sources: one row per dictionary table and language (DictReport)
CREATE TABLE PUB_Report (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FLanguage VARCHAR(10) NOT NULL,
  FTableID CHAR(36) NOT NULL,
  FSourceID CHAR(36) NOT NULL,
  FName VARCHAR(100)
);
-- the attendance module's own table descriptions, which DictTable keeps its names clear of
CREATE TABLE t_tableDescription (
  FTableID INT NOT NULL PRIMARY KEY,
  FTableName VARCHAR(50) NOT NULL
);
CREATE TABLE t_fieldDescription (
  FTableID INT NOT NULL,
  FFieldName VARCHAR(50) NOT NULL
);
-- the employee table as the dictionary describes it (a custom service's applicant field refers to EM_ID/Name)
INSERT INTO HRMS_Tables (ID, Name, Name_CHT, Name_EN, sys_table_name, Description, Built_in, PrimaryKeyID, TableType, Category)
  VALUES ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', '员工基本信息', '員工基本信息', 'Employee', 'HM_Employees', '', 1,
          '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1002', 1, 'Human.Employee');
INSERT INTO HRMS_Fields (ID, Name, Name_CHT, Name_EN, sys_field_name_, DataType, DataLength, TableID, AllowNull, Built_in)
  VALUES ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1002', '员工内码', '員工內碼', 'Employee ID', 'EM_ID', 'uniqueidentifier', 16,
          '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', 0, 1),
         ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1003', '姓名', '姓名', 'Name', 'Name', 'nvarchar', 50,
          '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', 0, 1);
-- the workflow business objects (bill types) and their operations; a custom service's table is one
CREATE TABLE T_WF_BusinessObject (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FNumber VARCHAR(100),
  FName VARCHAR(100),
  FAlias VARCHAR(100),
  FRelativeTable VARCHAR(100),
  FFullClassName VARCHAR(255),
  FAssemblyName VARCHAR(255),
  FBusinessTypeID CHAR(36),
  FIsSysData INT NOT NULL DEFAULT 0
);
CREATE TABLE T_WF_Operate (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FName VARCHAR(100),
  FAlias VARCHAR(100),
  FDescription VARCHAR(255),
  FSequence INT,
  FOperateType INT,
  FUrl VARCHAR(255),
  FMethodID CHAR(36),
  FBizObjID CHAR(36)
);
-- payroll solutions and their periods (the salary upload services pick a solution)
CREATE TABLE AP_Solutions (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  name VARCHAR(100),
  status INT,
  valid_from DATETIME(3)
);
CREATE TABLE AP_Periods (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  solution_id CHAR(36) NOT NULL,
  status INT
);
