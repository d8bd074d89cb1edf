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

-- ---------------------------------------------------------------------------------------------
-- Workflow definitions of the in-house engine (written by Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService)

CREATE TABLE Wf_ProcessPackages (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  Description VARCHAR(1000)
);
INSERT INTO Wf_ProcessPackages (Id, Name, Description)
  VALUES ('4b1d6a5e-2c3f-4e8a-9d57-0c6f1e2a3b40', 'Global', 'Global package');

CREATE TABLE Wf_Processes (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  PackageId CHAR(36),
  FormId CHAR(36),
  AuthorId CHAR(36),
  Name VARCHAR(50),
  StartActivityId CHAR(36),
  ResponsibleId CHAR(36),
  PublicationStatus INT NOT NULL DEFAULT 0,
  IsCrossCompany TINYINT(1) NOT NULL DEFAULT 0,
  Version INT NOT NULL DEFAULT 1,
  DataSchema LONGTEXT,
  Layout LONGTEXT,
  Description VARCHAR(1000),
  CreationTime DATETIME(3),
  KEY IX_Wf_Processes_Package (PackageId, Name, Version)
);

CREATE TABLE Wf_Activities (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ProcessId CHAR(36),
  FormId CHAR(36),
  Name VARCHAR(50),
  Description VARCHAR(1000),
  Duration INT NOT NULL DEFAULT 0,
  DurationUnit INT NOT NULL DEFAULT 0,
  InstanceMode INT NOT NULL DEFAULT 0,
  StartMode INT NOT NULL DEFAULT 0,
  FinishMode INT NOT NULL DEFAULT 0,
  ActivityType INT NOT NULL DEFAULT 0,
  Layout LONGTEXT,
  Priority INT NOT NULL DEFAULT 0,
  KEY IX_Wf_Activities_Process (ProcessId)
);

CREATE TABLE Wf_Transitions (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ProcessId CHAR(36),
  Name VARCHAR(50),
  Description VARCHAR(1000),
  FromActivityId CHAR(36),
  ToActivityId CHAR(36),
  Layout LONGTEXT,
  IsBackTransition TINYINT(1) NOT NULL DEFAULT 0,
  KEY IX_Wf_Transitions_Process (ProcessId),
  KEY IX_Wf_Transitions_From (FromActivityId),
  KEY IX_Wf_Transitions_To (ToActivityId)
);

-- conditions of a transition (TransitionConditionFactory)
CREATE TABLE Wf_TransitionConditions (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  TransitionId CHAR(36),
  ValidateExpress LONGTEXT,
  KEY IX_Wf_TransitionConditions_Transition (TransitionId)
);

CREATE TABLE Wf_Participants (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ProcessId CHAR(36),
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  Description VARCHAR(1000),
  ParticipantId CHAR(36),
  ParticipantType INT NOT NULL DEFAULT 0,
  KEY IX_Wf_Participants_Process (ProcessId)
);

CREATE TABLE Wf_ActivityParticipants (
  ActivityId CHAR(36) NOT NULL,
  ParticipantId CHAR(36) NOT NULL,
  Description VARCHAR(1000),
  PRIMARY KEY (ActivityId, ParticipantId)
);

CREATE TABLE Wf_ProcessAttributes (
  ProcessId CHAR(36) NOT NULL,
  AttributeKey VARCHAR(50) NOT NULL,
  AttributeValue LONGTEXT,
  DataType INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProcessId, AttributeKey)
);

CREATE TABLE Wf_ActivityAttributes (
  ActivityId CHAR(36) NOT NULL,
  AttributeKey VARCHAR(50) NOT NULL,
  AttributeValue VARCHAR(300),
  DataType INT NOT NULL DEFAULT 0,
  ProcessID CHAR(36),
  PRIMARY KEY (ActivityId, AttributeKey)
);

CREATE TABLE Wf_ProcesseVariants (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ProcessId CHAR(36),
  DataType INT NOT NULL DEFAULT 0,
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  DefaultValue LONGTEXT,
  KEY IX_Wf_ProcesseVariants_Process (ProcessId)
);

CREATE TABLE Wf_ActivityVaraints (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ActivityId CHAR(36),
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  DataType INT NOT NULL DEFAULT 0,
  DefaultValue LONGTEXT,
  KEY IX_Wf_ActivityVaraints_Activity (ActivityId)
);

-- variables of a service; IsAllowChange 0 = built in
CREATE TABLE Wf_serviceVariants (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ServiceID CHAR(36),
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  DataType INT NOT NULL DEFAULT 0,
  DefaultValue LONGTEXT,
  IsAllowChange TINYINT(1) NOT NULL DEFAULT 1,
  KEY IX_Wf_serviceVariants_Service (ServiceID)
);

CREATE TABLE Wf_WorkItemTemplates (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ActivityId CHAR(36),
  Subject VARCHAR(255),
  Content LONGTEXT,
  KEY IX_Wf_WorkItemTemplates_Activity (ActivityId)
);

CREATE TABLE Wf_ProcessCategories (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  Description VARCHAR(1000)
);
-- the categories ProcessCategoryFactory looks up by name; built-in one-step processes join 5aecb506-...
INSERT INTO Wf_ProcessCategories (Id, Name, Name_CHT, Name_EN, Description) VALUES
  ('5aecb506-68a9-4d32-b9ed-6e3710c35cbb', '审批', '審批', 'Approval', NULL),
  ('8f0c2d1e-4b6a-4c3e-9a7d-2e5b1c0f6a11', '绩效评估', '績效評估', 'Appraisal', NULL),
  ('3d9e7b52-1a4c-4f0e-8b6d-7c2a9e1f5b22', '面试', '面試', 'Interview', NULL);

CREATE TABLE Wf_ProcessGagoryMembers (
  CategoryId CHAR(36) NOT NULL,
  ProcessId CHAR(36) NOT NULL,
  PRIMARY KEY (CategoryId, ProcessId)
);

-- process owners: which employee (13), position (14), unit (15) or job (16) uses which process for a service
CREATE TABLE HRMS_ServiceProcesses (
  ServiceID CHAR(36),
  ProcessID CHAR(36),
  OwnerID CHAR(36),
  OwnerType INT,
  KEY IX_HRMS_ServiceProcesses_Process (ProcessID),
  KEY IX_HRMS_ServiceProcesses_Owner (ServiceID, OwnerID)
);

-- receivers of the end-of-process message; ReceiverType 0 node, 1 position, 2 employee; Condition holds the Conditions member name
CREATE TABLE Wf_ProcessOverReceivers (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ProcessID CHAR(36),
  ReceiverID CHAR(36),
  ReceiverType INT NOT NULL DEFAULT 0,
  `Condition` VARCHAR(50),
  FIsCanViewBill INT NOT NULL DEFAULT 0,
  KEY IX_Wf_ProcessOverReceivers_Process (ProcessID)
);

-- units (FRange = ORG_Unit.ID) a process owner may act on (WorkflowRightRangeDB)
CREATE TABLE HR_WF_ProcessRange (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FProcessID CHAR(36),
  FOwnerID CHAR(36),
  FOwnerType INT,
  FRange CHAR(36),
  KEY IX_HR_WF_ProcessRange_Owner (FProcessID, FOwnerID)
);
