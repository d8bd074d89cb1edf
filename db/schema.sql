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

-- ======================================================================================
-- Tables the code's SQL names (106), in groups. Ids are CHAR(36) (read back as Guid), except the
-- XPDL engine's string ids; bit flags TINYINT(1); flags the code reads as int (IsValidStatus, ...) INT.
-- =============================================================================================

-- engine definitions (in-house engine)
CREATE TABLE Wf_ProcessPackages (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(50),
  Description VARCHAR(255),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_Processes (
  Id CHAR(36) NOT NULL,
  FormId CHAR(36),
  Name VARCHAR(50),
  OwnerType INT,
  PackageId CHAR(36),
  PublicationStatus INT,
  Version INT,
  AuthorId CHAR(36),
  StartActivityId CHAR(36),
  ResponsibleId CHAR(36),
  IsCrossCompany TINYINT(1),
  DataSchema LONGTEXT,
  Layout LONGTEXT,
  Description VARCHAR(255),
  CreationTime DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_Activities (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(50),
  ProcessId CHAR(36) NOT NULL,
  FormId CHAR(36),
  Description VARCHAR(255),
  Duration INT,
  DurationUnit INT,
  InstanceMode INT,
  StartMode INT,
  FinishMode INT,
  ActivityType INT,
  Layout LONGTEXT,
  Priority INT,
  PRIMARY KEY (ProcessId, Id)
);
CREATE TABLE Wf_Transitions (
  Id CHAR(36) NOT NULL,
  FromActivityId CHAR(36),
  IsBackTransition TINYINT(1),
  ProcessId CHAR(36),
  ToActivityId CHAR(36),
  Name VARCHAR(255),
  Description VARCHAR(255),
  Layout LONGTEXT,
  PRIMARY KEY (Id)
);
-- conditions of a transition (TransitionConditionFactory)
CREATE TABLE Wf_TransitionConditions (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(50),
  TransitionId CHAR(36),
  ValidateExpress LONGTEXT,
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_Participants (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(255),
  ProcessId CHAR(36) NOT NULL,
  Name_CHT VARCHAR(255),
  Name_EN VARCHAR(255),
  Description VARCHAR(255),
  ParticipantId CHAR(36),
  ParticipantType INT,
  PRIMARY KEY (ProcessId, Id)
);
CREATE TABLE Wf_ActivityParticipants (
  ActivityId CHAR(36),
  Description VARCHAR(4000),
  ParticipantId CHAR(36),
  ProcessId CHAR(36) -- processes may share activity and participant ids
);
CREATE TABLE Wf_ProcessAttributes (
  AttributeKey VARCHAR(50),
  AttributeValue VARCHAR(300),
  DataType INT,
  ProcessId CHAR(36)
);
CREATE TABLE Wf_ActivityAttributes (
  ActivityId CHAR(36),
  AttributeKey VARCHAR(50),
  AttributeValue VARCHAR(300),
  DataType INT,
  ProcessId CHAR(36)
);
CREATE TABLE Wf_ProcesseVariants (
  Id CHAR(36) NOT NULL,
  DataType INT,
  DefaultValue LONGTEXT,
  Name VARCHAR(50),
  Name_CHT VARCHAR(50),
  Name_EN VARCHAR(50),
  ProcessId CHAR(36),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ActivityVaraints (
  Id CHAR(36) NOT NULL,
  ActivityId CHAR(36),
  Name VARCHAR(255),
  Name_CHT VARCHAR(255),
  Name_EN VARCHAR(255),
  DataType INT,
  DefaultValue LONGTEXT,
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_serviceVariants (
  Id CHAR(36) NOT NULL,
  DataType INT,
  IsAllowChange TINYINT(1),
  Name VARCHAR(50),
  ServiceID CHAR(36),
  Name_CHT VARCHAR(255),
  Name_EN VARCHAR(255),
  DefaultValue LONGTEXT,
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_WorkItemTemplates (
  Id CHAR(36) NOT NULL,
  ActivityId CHAR(36),
  Subject VARCHAR(255),
  Content LONGTEXT,
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ProcessCategories (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(50),
  Name_CHT VARCHAR(255),
  Name_EN VARCHAR(255),
  Description VARCHAR(255),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ProcessGagoryMembers (
  CategoryId CHAR(36),
  ProcessId CHAR(36)
);
CREATE TABLE Wf_ProcessOverReceivers (
  ID CHAR(36) NOT NULL,
  ProcessId CHAR(36),
  ReceiverID CHAR(36),
  ReceiverType INT,
  `Condition` VARCHAR(255),
  FIsCanViewBill INT,
  PRIMARY KEY (ID)
);
CREATE TABLE HRMS_ServiceProcesses (
  ownerId CHAR(36),
  OwnerType INT,
  ProcessId CHAR(36),
  ServiceID CHAR(36)
);
-- units (FRange = ORG_Unit.ID) a process owner may act on (WorkflowRightRangeDB)
CREATE TABLE HR_WF_ProcessRange (
  FID CHAR(36) NOT NULL,
  FProcessID CHAR(36),
  FOwnerID CHAR(36),
  FOwnerType INT,
  FRange CHAR(36),
  PRIMARY KEY (FID)
);

-- engine run time
CREATE TABLE Wf_ProcessInstances (
  Id CHAR(36) NOT NULL,
  CreationTime DATETIME(3),
  DefinitionId CHAR(36),
  FBizInfoID CHAR(36),
  FormData LONGTEXT,
  FProcessEmpID CHAR(36),
  InitiatorEmId CHAR(36),
  InstanceData LONGTEXT,
  State INT,
  AppResourceId CHAR(36),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ActivityInstances (
  Id CHAR(36) NOT NULL,
  CreationTime DATETIME(3),
  DefinitionId CHAR(36),
  ProcessInstId CHAR(36),
  State INT,
  InstanceData LONGTEXT,
  FormData LONGTEXT,
  OperationType INT,
  OperationTime DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_TransitionInstances (
  Id CHAR(36) NOT NULL,
  DefinitionId CHAR(36),
  FromActivityInstId CHAR(36),
  ProcessInstId CHAR(36),
  ToActivityInstId CHAR(36),
  CreationTime DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ActivityInstanceActors (
  ActivityInstId CHAR(36),
  ActorId CHAR(36)
);
CREATE TABLE Wf_WorkItems (
  Id CHAR(36) NOT NULL,
  ActivityInstId CHAR(36),
  Subject VARCHAR(255),
  Content LONGTEXT,
  Data LONGTEXT,
  Status INT,
  CreationTime DATETIME(3),
  ExpiringTime DATETIME(3),
  FinishedTime DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_WorkItemParticipants (
  ParticipantId CHAR(36),
  WorkItemId CHAR(36)
);
CREATE TABLE Wf_ProcesseVariantInstances (
  Id CHAR(36) NOT NULL,
  DefinitionId CHAR(36),
  ProcessInstId CHAR(36),
  InstanceValue LONGTEXT,
  CreationTime DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE Wf_ActivityVaraintInstances (
  Id CHAR(36) NOT NULL,
  ActivityInstId CHAR(36),
  DefinitionId CHAR(36),
  InstanceValue LONGTEXT,
  CreationTime DATETIME(3),
  PRIMARY KEY (Id)
);

-- XPDL engine t_wf_* (process ids kept as strings)
CREATE TABLE t_Wf_defProcess (
  FProcessID VARCHAR(255) NOT NULL,
  FormId CHAR(36),
  FServiceID CHAR(36),
  FCode VARCHAR(255),
  FName VARCHAR(255),
  FDescription VARCHAR(255),
  FProcessXml LONGTEXT,
  FCreateDate DATETIME(3),
  FAuthorID VARCHAR(255),
  FPublishStatus INT NOT NULL DEFAULT 0,  -- 1 published
  FVersion VARCHAR(50),
  FValidFrom DATETIME(3),
  FValidTo DATETIME(3),
  FSystemVersion VARCHAR(50),
  BuiltIn TINYINT(1),
  FClosed TINYINT(1) NOT NULL DEFAULT 0,  -- closed: nobody may start it
  PRIMARY KEY (FProcessID)
);
-- one row per running instance; FKey is the business object's id (= Wf_ProcessInstances.Id)
CREATE TABLE t_wf_runobject (
  FKey VARCHAR(255) NOT NULL,
  FState VARCHAR(100),
  FProcessID VARCHAR(255),
  FBizObjName VARCHAR(255),
  FTitle VARCHAR(255),
  FUrl VARCHAR(1000),
  FMessage VARCHAR(1000),
  FInitiatorID VARCHAR(36),
  FCreationDateTime DATETIME(3),
  PRIMARY KEY (FKey)
);
-- the work of one performer on one activity; FStatus 0 new (0, 1, 2 are open)
CREATE TABLE t_wf_runassignment (
  FID VARCHAR(36),
  FCreationDateTime DATETIME(3),
  FProcessInstID VARCHAR(255),
  FActivityID VARCHAR(255),
  FActivityName VARCHAR(255),
  FResourceID VARCHAR(255),
  FResourceName VARCHAR(255),
  FStatus INT,
  KEY (FProcessInstID)
);
CREATE TABLE T_WF_BusinessObject (
  FID CHAR(36) NOT NULL,
  FName VARCHAR(255),
  FRelativeTable VARCHAR(255),
  FNumber VARCHAR(255),
  FAlias VARCHAR(255),
  FAssemblyName VARCHAR(255),
  FFullClassName VARCHAR(255),
  FBusinessTypeID VARCHAR(255),
  FIsSysData INT,
  PRIMARY KEY (FID)
);
CREATE TABLE T_WF_Operate (
  FID CHAR(36) NOT NULL,
  FName VARCHAR(255),
  FAlias VARCHAR(255),
  FDescription VARCHAR(255),
  FSequence INT,
  FOperateType INT,
  FUrl VARCHAR(255),
  FMethodID CHAR(36),
  FBizObjID CHAR(36),
  PRIMARY KEY (FID)
);
CREATE TABLE T_WF_Method (
  FID CHAR(36) NOT NULL,
  FName VARCHAR(255),
  FAlias VARCHAR(255),
  FDescription VARCHAR(255),
  FSequence INT,
  FIsStatic INT,
  FReturnType INT,
  PRIMARY KEY (FID)
);
-- FParentID: the method
CREATE TABLE T_WF_Parameter (
  FID CHAR(36) NOT NULL,
  FName VARCHAR(255),
  FAlias VARCHAR(255),
  FDescription VARCHAR(255),
  FSequence INT,
  FDataType INT,
  FParentID CHAR(36),
  FInitValue VARCHAR(255),
  FMode INT,
  PRIMARY KEY (FID)
);
-- multi-level approval records (MultiApprove); FIsRejected 1 or 0
CREATE TABLE T_WF_MultiApprove (
  FID VARCHAR(36) NOT NULL,
  FName VARCHAR(255),
  FApprover VARCHAR(255),
  FApproverId VARCHAR(36),
  FBillId VARCHAR(36),
  FCause VARCHAR(2000),
  FApproveDate DATETIME(3),
  FApproveOpinion INT,
  FIsRejected INT,
  FUrl VARCHAR(1000),
  FActivityDefId VARCHAR(255),
  FAgentID CHAR(36),
  PRIMARY KEY (FID),
  KEY (FBillId)
);

-- people / organisation
CREATE TABLE HM_Employees (
  EM_ID CHAR(36) NOT NULL,
  Code VARCHAR(255),
  EngagerType INT,
  IsDataChange TINYINT(1),
  Mobile VARCHAR(255),
  Name VARCHAR(255),
  ProcessStatus INT,
  ReInPosType INT,
  Sex INT,
  Status INT,
  Email VARCHAR(100),
  IDCardID VARCHAR(50),
  Passport VARCHAR(50),
  Birthday DATETIME(3),
  RetirementDate DATETIME(3),
  Pay DECIMAL(18,2),
  PRIMARY KEY (EM_ID)
);
CREATE TABLE hm_em_workinfo (
  EM_ID CHAR(36) NOT NULL,
  EnterDate DATETIME(3),
  EnterDeptDate DATETIME(3),
  FInJobLevelDate DATETIME(3),
  GradeID CHAR(36),
  IndueDate DATETIME(3),
  InJobDate DATETIME(3),
  InPositionDate DATETIME(3),
  ProbationTerm INT,
  Type_ TINYINT UNSIGNED,
  EnterGroupDate DATETIME(3),
  IsMothballManpower TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (EM_ID)
);
-- InPositionNumber is a bit: InToUnHandler compares its text with "true".
CREATE TABLE hm_em_worktype (
  ID TINYINT UNSIGNED NOT NULL,
  FInPosition INT,
  InPositionNumber TINYINT(1),
  PRIMARY KEY (ID)
);
CREATE TABLE HM_EM_Contracts (
  BeginDate DATETIME(3),
  EM_ID CHAR(36),
  EndDate DATETIME(3),
  IsDefaultSingletonValue INT
);
CREATE TABLE HM_EM_Speciality (
  ID CHAR(36) NOT NULL,
  Index_ INT,
  Name VARCHAR(100),
  CategoryID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE HM_EM_Speciality_Category (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  PRIMARY KEY (ID)
);
CREATE TABLE HM_EM_Speciality_Employee (
  AwardDate DATETIME(3),
  EM_ID CHAR(36),
  SpecialityID CHAR(36)
);
CREATE TABLE HM_EmployeeSkillSet (
  EmID CHAR(36),
  IsInherits TINYINT(1),
  Level_ INT,
  Skillid CHAR(36)
);
-- The unit managing an employee after he left his post (OutOfPositionManageUnit): one current row
-- (IsCurStatus 1) per employee; OutOfPositionType as in OutOfPositionType, ProcessID the business record.
CREATE TABLE hm_em_outofpositionmanageunit (
  ID CHAR(36) NOT NULL,
  EM_ID CHAR(36),
  ManageUnitID CHAR(36),
  OutOfPositionType VARCHAR(10),
  ProcessID CHAR(36),
  IsCurStatus TINYINT(1),
  CreateTime DATETIME(3),
  PRIMARY KEY (ID),
  KEY (EM_ID)
);
CREATE TABLE HM_EM_Code_DimmissionReason (
  ID CHAR(36) NOT NULL,
  Code VARCHAR(255),
  Index_ INT,
  IsNeverUse TINYINT(1),
  Name VARCHAR(255),
  Description VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE HM_EM_Code_InUnActServReason (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE HRMS_Users (
  ID CHAR(36) NOT NULL,
  Account VARCHAR(50),
  deleted TINYINT(1),
  FEmpID CHAR(36),
  isstop TINYINT(1),
  Name VARCHAR(100),
  PRIMARY KEY (ID),
  KEY (Account), KEY (FEmpID)
);
CREATE TABLE HRMS_UserGroups (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  PRIMARY KEY (ID)
);
CREATE TABLE HRMS_UserGroupMembers (
  GroupID CHAR(36) NOT NULL,
  UserID CHAR(36) NOT NULL,
  PRIMARY KEY (GroupID, UserID)
);
CREATE TABLE ORG_Unit (
  ID CHAR(36) NOT NULL,
  Code VARCHAR(255),
  FullName VARCHAR(255),
  Name VARCHAR(255),
  StatusID INT,
  ParentID CHAR(36),
  IsCompany TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_Position (
  ID CHAR(36) NOT NULL,
  IsDelete TINYINT(1),
  IsPrincipal TINYINT(1),
  Name VARCHAR(255),
  UnitID CHAR(36),
  ParentID CHAR(36),
  JobID CHAR(36),
  PositionTypeID CHAR(36),
  PositionSetting INT,   -- the headcount (职位编制, Position.IsEnableToAddEmp); NULL: no limit
  PRIMARY KEY (ID),
  KEY (UnitID), KEY (ParentID)
);
-- next year's HR plan line of a position (Position.GetPositionPlanInfo, SetHrPlanCheckStatus)
CREATE TABLE ORG_PositionPlan (
  PositionID CHAR(36) NOT NULL,
  CheckStatus INT,
  PRIMARY KEY (PositionID)
);
CREATE TABLE ORG_PositionType (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  PRIMARY KEY (ID)
);
CREATE TABLE org_position_employee (
  EmID CHAR(36),
  Index_ INT,
  IsInludedInPositionSetting TINYINT(1),
  IsInludedInUnitCount TINYINT(1),
  IsPrimary TINYINT(1),
  PositionID CHAR(36),
  TempTransferType INT
);
CREATE TABLE ORG_Position_EmpCountChangeInfo (
  ID CHAR(36) NOT NULL,
  PositionID CHAR(36),
  reengageInNumberOwner INT DEFAULT 0,
  reengageOwner INT DEFAULT 0,
  tempTransBackInInNumberOwner INT DEFAULT 0,
  tempTransBackInOwner INT DEFAULT 0,
  tempTransBackOutInNumberOwner INT DEFAULT 0,
  tempTransBackOutOwner INT DEFAULT 0,
  tempTransInInNumberOwner INT DEFAULT 0,
  tempTransInOwner INT DEFAULT 0,
  tempTransOutInNumberOwner INT DEFAULT 0,
  tempTransOutOwner INT DEFAULT 0,
  unToInActInNumberOwner INT DEFAULT 0,
  unToInActOwner INT DEFAULT 0,
  dimissionInNumberOwner INT DEFAULT 0,
  dimissionOwner INT DEFAULT 0,
  fireInNumberOwner INT DEFAULT 0,
  fireOwner INT DEFAULT 0,
  retireInNumberOwner INT DEFAULT 0,
  retireOwner INT DEFAULT 0,
  redployOutInNumberOwner INT DEFAULT 0,
  redployOutOwner INT DEFAULT 0,
  redployInInNumberOwner INT DEFAULT 0,
  redployInOwner INT DEFAULT 0,
  inToUnActInNumberOwner INT DEFAULT 0,
  inToUnActOwner INT DEFAULT 0,
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_PositionDescription (
  ID CHAR(36) NOT NULL,
  PositionID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_PDescriptionSkillSet (
  PositionDescriptionID CHAR(36),
  SkillId CHAR(36)
);
CREATE TABLE Org_JobClass (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(255),
  GradeID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_JobGrade (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_Job (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  CategoryID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_JobCategory (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  JobSystemID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE ORG_JobSystem (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(100),
  PRIMARY KEY (ID)
);
-- An employee's table-view permissions: PermissionID granted on the unit UnitID and the units below it.
CREATE TABLE HRMS_EmployeeRight_Table (
  EM_ID CHAR(36),
  PermissionID CHAR(36),
  UnitID CHAR(36)
);
CREATE TABLE HRMS_EmployeeRight_Field (
  EM_ID CHAR(36)
);
CREATE TABLE HR_PA_ItemTempData (
  EM_ID CHAR(36),
  FAffairID CHAR(36),
  FBatchID CHAR(36)
);
CREATE TABLE HR_PA_ItemHistory (
  FBatchID CHAR(36)
);
-- The payroll's inbox of HR businesses that take effect on pay (SynchronizeSalaryAffair.Execute);
-- FOpType/FSyncType are the names of AffairOperationType/SalarySyncType members.
CREATE TABLE HR_PA_AffairSync (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  FAffairID CHAR(36),
  EM_ID CHAR(36),
  FLanguage VARCHAR(20),
  FOpType VARCHAR(50),
  FSyncType VARCHAR(50),
  FEffectiveDate DATETIME(3),
  FSyncTime DATETIME(3),
  KEY (FAffairID)
);

-- history (HistorySystem)
-- EmployeeRecorder: employees leaving, coming back, moving between positions; FChangeType is the
-- recorder method (OuterCompany, ReEnterCompany, ChangePosition, ChangeTransferPosition, ChangeEndTransferPosition).
CREATE TABLE HM_EM_ChangeRecord (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EM_ID CHAR(36) NOT NULL,
  FChangeType VARCHAR(30),
  FOldPositionID CHAR(36),
  FOldPositionName VARCHAR(150),
  FOldUnitID CHAR(36),
  FOldUnitName VARCHAR(150),
  FNewPositionID CHAR(36),
  FNewPositionName VARCHAR(150),
  FNewUnitID CHAR(36),
  FNewUnitName VARCHAR(150),
  FEffectDate DATETIME(3),
  FReason VARCHAR(500),
  FOperatorID CHAR(36),
  FLanguage VARCHAR(20),
  FCreateTime DATETIME(3),
  KEY (EM_ID)
);
-- JobLevelRecorder: one row per period an employee holds a job level, FEndDate NULL while it lasts.
CREATE TABLE HM_EM_JobLevelHistory (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EM_ID CHAR(36) NOT NULL,
  FJobName VARCHAR(100),
  FJobLevelName VARCHAR(100),
  FJobCategoryName VARCHAR(100),
  FJobSystem VARCHAR(100),
  FJobLevelRangeName VARCHAR(100),
  FStartDate DATETIME(3),
  FEndDate DATETIME(3),
  FEndRemark VARCHAR(500),
  FOperatorID CHAR(36),
  FEndOperatorID CHAR(36),
  FLanguage VARCHAR(20),
  FCreateTime DATETIME(3),
  KEY (EM_ID)
);
-- HistoryControl.Save: one row per business that took effect; FTypeID one of HistoryControl's type ids.
CREATE TABLE HRMS_BizHistory (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  FTypeID CHAR(36),
  FObjectID CHAR(36),
  EM_ID CHAR(36),
  FCreateTime DATETIME(3),
  KEY (EM_ID)
);
-- HistoryControl.RecordEmp: the entry/exit ledger, a snapshot of the employee row keyed by ID card number.
CREATE TABLE HM_EM_EmpHistory (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EM_ID CHAR(36),
  FIDNumber VARCHAR(50),
  FTypeID CHAR(36),
  FName VARCHAR(100),
  FCode VARCHAR(50),
  FStatus INT,
  FOperatorID CHAR(36),
  FCreateTime DATETIME(3),
  KEY (EM_ID)
);
-- HistoryControl.RecordWithdrawLog: withdrawn business records.
CREATE TABLE HRMS_WithdrawLog (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  FRecordID CHAR(36),
  FOperatorType CHAR(36),
  FReason VARCHAR(2000),
  FOperatorID CHAR(36),
  FCreateTime DATETIME(3),
  KEY (FRecordID)
);

-- HR business records wf_biz_* and their type lists
CREATE TABLE Wf_biz_DimissionInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  DepartmentID CHAR(36),
  DeptName VARCHAR(50),
  Description VARCHAR(2000),
  DimissionDate DATETIME(3),
  DimissionType VARCHAR(50),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  FPAEffectiveDate DATETIME(3),
  FSourceType INT,
  IsValidStatus INT,
  JobID CHAR(36),
  JobLevelID CHAR(36),
  JobLevelName VARCHAR(50),
  JobName VARCHAR(50),
  JobTitle VARCHAR(50),
  JobTitleClass VARCHAR(50),
  JobTitleClassID CHAR(36),
  JobTitleID CHAR(36),
  NoticeDate DATETIME(3),
  OutOfPositionManageUnitID CHAR(36),
  PositionID CHAR(36),
  PositionName VARCHAR(50),
  ProcessInsID CHAR(36),
  Reason CHAR(36),
  TypeID CHAR(36),
  FDisposeState INT,
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_FireInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  Description VARCHAR(2000),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  FireDate DATETIME(3),
  FireReason CHAR(36),
  FireType VARCHAR(50),
  FPAEffectiveDate DATETIME(3),
  FProcessInsID CHAR(36),
  FSourceType INT,
  IsValidStatus INT,
  JobID CHAR(36),
  JobLevelID CHAR(36),
  JobLevelName VARCHAR(50),
  JobName VARCHAR(50),
  JobTitle VARCHAR(50),
  JobTitleClass VARCHAR(50),
  JobTitleClassID CHAR(36),
  JobTitleID CHAR(36),
  NoticeDate DATETIME(3),
  OutOfPositionManageUnitID CHAR(36),
  Position VARCHAR(50),
  PositionID CHAR(36),
  TypeID CHAR(36),
  Unit VARCHAR(50),
  UnitID CHAR(36),
  FDisposeState INT,
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_RetireInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  Description VARCHAR(2000),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  FPAEffectiveDate DATETIME(3),
  FSourceType INT,
  IsValidStatus INT,
  JobID CHAR(36),
  JobLevelID CHAR(36),
  JobLevelName VARCHAR(50),
  JobName VARCHAR(50),
  JobTitle VARCHAR(50),
  JobTitleClass VARCHAR(50),
  JobTitleClassID CHAR(36),
  JobTitleID CHAR(36),
  OutOfPositionManageUnitID CHAR(36),
  Position VARCHAR(50),
  PositionID CHAR(36),
  RetireDate DATETIME(3),
  RetireReason CHAR(36),
  RetireType VARCHAR(50),
  TypeID CHAR(36),
  Unit VARCHAR(50),
  UnitID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_RedployInfo (
  ID CHAR(36) NOT NULL,
  A_EnterCompanyDate DATETIME(3),
  A_EnterDepartmentDate DATETIME(3),
  A_JobGradeID CHAR(36),
  A_JobGradeName VARCHAR(255),
  A_JobID CHAR(36),
  A_JobLevelID CHAR(36),
  A_JobLevelName VARCHAR(255),
  A_JobName VARCHAR(255),
  A_OrgUnitCode VARCHAR(200),
  A_OrgUnitID CHAR(36),
  A_OrgUnitName VARCHAR(255),
  A_PositionID CHAR(36),
  A_PositionName VARCHAR(255),
  A_Salary DECIMAL(18,4),
  A_TitleID VARCHAR(50),
  A_TitleName VARCHAR(255),
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  B_JobGradeID CHAR(36),
  B_JobGradeName VARCHAR(255),
  B_JobID CHAR(36),
  B_JobLevelID CHAR(36),
  B_JobLevelName VARCHAR(255),
  B_JobName VARCHAR(255),
  B_OrgUnitCode VARCHAR(200),
  B_OrgUnitID CHAR(36),
  B_OrgUnitName VARCHAR(255),
  B_PositionID CHAR(36),
  B_PositionName VARCHAR(255),
  B_Salary DECIMAL(18,4),
  B_TitleID VARCHAR(50),
  B_TitleName VARCHAR(255),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(255),
  FA_PositionPropertyID CHAR(36),
  FA_PositionPropertyName VARCHAR(255),
  FB_PositionPropertyID CHAR(36),
  FB_PositionPropertyName VARCHAR(255),
  FInJobLevelDate DATETIME(3),
  FPAEffectiveDate DATETIME(3),
  InJobDate DATETIME(3),
  IsValidStatus INT,
  ProcessInsID CHAR(36),
  Reason VARCHAR(2000),
  RedeployID CHAR(36),
  RedployDate DATETIME(3),
  RedployType VARCHAR(50),
  FDisposeState INT,
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_ReEngageInfo (
  ID CHAR(36) NOT NULL,
  EM_ID CHAR(36),
  EmployeeName VARCHAR(255),
  IsValidStatus INT,
  ReEngageDate DATETIME(3),
  ReEngageReason VARCHAR(2000),
  TransferOutType CHAR(36),
  ReEngageType CHAR(36),
  Sex INT,
  BirthDay VARCHAR(50),
  EmpType INT,
  IsContinueReEngage INT,
  RetireDate DATETIME(3),
  ReEngageBeginDate DATETIME(3),
  ReEngageEndDate DATETIME(3),
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  FPAEffectiveDate DATETIME(3),
  A_UnitID CHAR(36),
  A_UnitName VARCHAR(255),
  A_PositionID CHAR(36),
  A_PositionName VARCHAR(255),
  A_JobID CHAR(36),
  A_JobName VARCHAR(255),
  A_JobLevelID CHAR(36),
  A_JobLevelName VARCHAR(255),
  A_JobTitleID CHAR(36),
  A_JobTitleName VARCHAR(255),
  A_Salary DECIMAL(18,4),
  B_UnitID CHAR(36),
  B_UnitName VARCHAR(255),
  B_PositionID CHAR(36),
  B_PositionName VARCHAR(255),
  B_JobID CHAR(36),
  B_JobName VARCHAR(255),
  B_JobLevelID CHAR(36),
  B_JobLevelName VARCHAR(255),
  B_JobTitleID CHAR(36),
  B_JobTitleName VARCHAR(255),
  B_Salary DECIMAL(18,4),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_TransferOutInfo (
  ID CHAR(36) NOT NULL,
  A_JobID CHAR(36),
  A_JobLevelID CHAR(36),
  A_JobLevelName VARCHAR(255),
  A_JobName VARCHAR(255),
  A_JobTitleID CHAR(36),
  A_JobTitleName VARCHAR(255),
  A_PositionID CHAR(36),
  A_PositionName VARCHAR(255),
  A_Salary DECIMAL(18,4),
  A_UnitID CHAR(36),
  A_UnitName VARCHAR(255),
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  B_JobID CHAR(36),
  B_JobLevelID CHAR(36),
  B_JobLevelName VARCHAR(255),
  B_JobName VARCHAR(255),
  B_JobTitleID CHAR(36),
  B_JobTitleName VARCHAR(255),
  B_PositionID CHAR(36),
  B_PositionName VARCHAR(255),
  B_Salary DECIMAL(18,4),
  B_UnitID CHAR(36),
  B_UnitName VARCHAR(255),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(255),
  FPAEffectiveDate DATETIME(3),
  IsNoneUnitCount INT,
  IsNoneUnitPosSetting INT,
  IsTransferIn INT,
  IsValidStatus INT,
  LeaveDate DATETIME(3),
  ReckonDate DATETIME(3),
  TransferOutDate DATETIME(3),
  TransferOutIdea VARCHAR(2000),
  TransferOutReason VARCHAR(2000),
  TransferOutType CHAR(36),
  TransferOutUnit INT,
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_TransferInInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  C_JobID CHAR(36),
  C_JobLevelID CHAR(36),
  C_JobLevelName VARCHAR(255),
  C_JobName VARCHAR(255),
  C_JobTitleID CHAR(36),
  C_JobTitleName VARCHAR(255),
  C_PositionID CHAR(36),
  C_PositionName VARCHAR(255),
  C_Salary DECIMAL(18,4),
  C_UnitID CHAR(36),
  C_UnitName VARCHAR(255),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(255),
  FPAEffectiveDate DATETIME(3),
  IsValidStatus INT,
  ReckonDate DATETIME(3),
  Remark VARCHAR(2000),
  TransferInDate DATETIME(3),
  TransferInType CHAR(36),
  TransferInWorkResult VARCHAR(2000),
  TransferOutID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE wf_biz_inunactivatedserviceinfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  Description VARCHAR(2000),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  EmpType INT,
  FPAEffectiveDate DATETIME(3),
  InUnActivatedServiceDate DATETIME(3),
  InUnActivatedServiceReason CHAR(36),
  InUnActivatedServiceType INT,
  IsValidStatus INT,
  JobID CHAR(36),
  JobLevelID CHAR(36),
  JobLevelName VARCHAR(50),
  JobName VARCHAR(50),
  JobTitle VARCHAR(50),
  JobTitleClass VARCHAR(50),
  JobTitleClassID CHAR(36),
  JobTitleID CHAR(36),
  NoticeDate DATETIME(3),
  OutOfPositionManageUnitID CHAR(36),
  Position VARCHAR(50),
  PositionID CHAR(36),
  UnitID CHAR(36),
  UnitName VARCHAR(50),
  PRIMARY KEY (ID)
);
CREATE TABLE wf_biz_inActiveServiceInfo (
  ID CHAR(36) NOT NULL,
  A_JobID CHAR(36),
  A_JobLevelID CHAR(36),
  A_JobLevelName VARCHAR(255),
  A_JobName VARCHAR(255),
  A_JobTitleID CHAR(36),
  A_JobTitleName VARCHAR(255),
  A_PositionID CHAR(36),
  A_PositionName VARCHAR(255),
  A_Salary DECIMAL(18,4),
  A_UnitID CHAR(36),
  A_UnitName VARCHAR(255),
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  B_JobID CHAR(36),
  B_JobLevelID CHAR(36),
  B_JobLevelName VARCHAR(255),
  B_JobName VARCHAR(255),
  B_JobTitleID CHAR(36),
  B_JobTitleName VARCHAR(255),
  B_PositionID CHAR(36),
  B_PositionName VARCHAR(255),
  B_Salary DECIMAL(18,4),
  B_UnitID CHAR(36),
  B_UnitName VARCHAR(255),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(255),
  EmpType INT,
  FPAEffectiveDate DATETIME(3),
  InActiveServiceDate DATETIME(3),
  InActiveServiceReason VARCHAR(2000),
  InActiveServiceType CHAR(36),
  IsValidStatus INT,
  PRIMARY KEY (ID)
);
CREATE TABLE HR_Wf_biz_RankChangeInfo (
  ID CHAR(36) NOT NULL,
  EM_ID CHAR(36),
  FApplicationDate DATETIME(3),
  FDisposeState INT,
  FEmployeeName VARCHAR(50),
  FIsValidStatus INT,
  FJobID CHAR(36),
  FJobName VARCHAR(50),
  FNewJobLevelID CHAR(36),
  FNewJobLevelName VARCHAR(100),
  FOldJobLevelID CHAR(36),
  FOldJobLevelName VARCHAR(100),
  FOrgUnitFullName VARCHAR(800),
  FOrgUnitID CHAR(36),
  FOrgUnitName VARCHAR(50),
  FPAEffectiveDate DATETIME(3),
  FPositionID CHAR(36),
  FPositionName VARCHAR(50),
  FProcessInsID CHAR(36),
  FRankChangeType CHAR(36),
  FRankChangeTypeName VARCHAR(50),
  FReason VARCHAR(2000),
  FValidDate DATETIME(3),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_EmployeeIndueInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  DepartmentID CHAR(36),
  DeptName VARCHAR(50),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  EntryDate DATETIME(3),
  FJobLevelChangeCategoryID CHAR(36),
  FJobLevelChangeCategoryName VARCHAR(50),
  FJobLevelIDAfterIndue CHAR(36),
  FJobLevelNameAfterIndue VARCHAR(50),
  FPAEffectiveDate DATETIME(3),
  IndueDate DATETIME(3),
  IsValidStatus INT NOT NULL DEFAULT 0,
  JobID CHAR(36),
  JobLevelID CHAR(36),
  JobLevelName VARCHAR(50),
  JobName VARCHAR(50),
  PositionID CHAR(36),
  PositionName VARCHAR(50),
  ProcessInsID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE wf_biz_inpositioninfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  DimissionDate DATETIME(3),
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  EnterCompanyDate DATETIME(3),
  EnterDeptDate DATETIME(3),
  EnterGroupDate DATETIME(3),
  EnterType CHAR(36),
  FTransferRoot CHAR(36),
  FUnitFullName VARCHAR(800),
  InPositionDate DATETIME(3),
  IsCurStatus TINYINT(1),
  IsInludedInPositionSetting TINYINT(1),
  IsInludedInUnitCount TINYINT(1),
  IsPrimary TINYINT(1),
  ParentPositionID CHAR(36),
  PositionID CHAR(36),
  PositionName VARCHAR(150),
  RejoinGroupDate DATETIME(3),
  TempTransferType INT,
  UnitCode VARCHAR(150),
  UnitID CHAR(36),
  UnitName VARCHAR(150),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_InDutyInfo (
  ID CHAR(36) NOT NULL,
  EM_ID CHAR(36),
  EmployeeName VARCHAR(50),
  InPosDate DATETIME(3),
  PositionID CHAR(36),
  PositionName VARCHAR(50),
  UnitID CHAR(36),
  UnitName VARCHAR(50),
  PRIMARY KEY (ID)
);
CREATE TABLE HR_WF_Biz_RECEmploymentInfo (
  ID CHAR(36) NOT NULL,
  FBirthday DATETIME(3),
  FGraduateSchool VARCHAR(255),
  FInterviewID CHAR(36),
  FMainDiplomaID INT,
  FPositionID CHAR(36),
  FSex INT,
  FSpeciality VARCHAR(255),
  FToPositionDate DATETIME(3),
  FUnitID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_VacationInfo (
  ID CHAR(36) NOT NULL,
  AnnualVacationID CHAR(36),
  ApplicantID CHAR(36),
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  BeginTime DATETIME(3),
  ConfirmVacationID CHAR(36),
  EM_ID CHAR(36),
  EmplyeeName VARCHAR(50),
  EndTime DATETIME(3),
  OrgUnitID CHAR(36),
  OrgUnitName VARCHAR(50),
  PositionID CHAR(36),
  PositionName VARCHAR(50),
  ProcessInsID CHAR(36),
  VacationInterval DECIMAL(18,4),
  VacationType VARCHAR(50),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_ConfirmVacationInfo (
  ID CHAR(36) NOT NULL,
  ApplicationDate DATETIME(3),
  ApproveDate DATETIME(3),
  BeginTime DATETIME(3),
  EM_ID CHAR(36),
  EmplyeeName VARCHAR(50),
  EndTime DATETIME(3),
  OrgUnitID CHAR(36),
  OrgUnitName VARCHAR(50),
  PositionID CHAR(36),
  PositionName VARCHAR(50),
  ProcessInsID CHAR(36),
  VacationInterval DECIMAL(18,4),
  VacationType VARCHAR(50),
  VocationTypeID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_DemissionType (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_FireType (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_RetireType (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_RedeployType (
  ID CHAR(36) NOT NULL,
  Name VARCHAR(50),
  PRIMARY KEY (ID)
);
CREATE TABLE Wf_biz_InUnActivatedServiceType (
  ID INT NOT NULL,
  Name VARCHAR(255),
  PRIMARY KEY (ID)
);
-- recruitment (RCSystem.InterView, Applicant): an interview of an applicant for a position and its hiring
-- result; FStatus an ApplicantStatus (0 no result), FEmploymentWorkflowStatus an EmploymentWorkflowStatus
CREATE TABLE rec_interview (
  ID CHAR(36) NOT NULL,
  FApplicantID CHAR(36),
  FPositionID CHAR(36),
  FHireDate DATETIME(3),
  FStatus INT NOT NULL DEFAULT 0,
  FToPositionDate DATETIME(3),
  FEmploymentWorkflowStatus INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ID)
);
-- FSex coded as HM_Employees.Sex
CREATE TABLE rec_applicant (
  ID CHAR(36) NOT NULL,
  FName VARCHAR(100),
  FSex INT,
  FIDCard VARCHAR(50),
  FBirthday DATETIME(3),
  FGraduateSchool VARCHAR(255),
  FMainDiplomaID INT,                      -- rec_diploma.FID
  FSpeciality VARCHAR(255),
  PRIMARY KEY (ID)
);
-- an applicant's schooling and work history (Applicant.GetApplicantEduCourse, GetApplicantWorkCourse)
CREATE TABLE rec_applicant_edu (
  ID CHAR(36) NOT NULL,
  FApplicantID CHAR(36) NOT NULL,
  FBeginDate DATETIME(3),
  FEndDate DATETIME(3),                    -- NULL: up to now
  FGraduateSchool VARCHAR(255),
  FSpeciality VARCHAR(255),
  FDiploma VARCHAR(100),
  PRIMARY KEY (ID),
  KEY (FApplicantID)
);
CREATE TABLE rec_applicant_work (
  ID CHAR(36) NOT NULL,
  FApplicantID CHAR(36) NOT NULL,
  FBeginDate DATETIME(3),
  FEndDate DATETIME(3),                    -- NULL: up to now
  FCompanyName VARCHAR(255),
  FPosition VARCHAR(255),
  PRIMARY KEY (ID),
  KEY (FApplicantID)
);
-- diplomas (education levels) by name (Applicant.GetMainDiplomaId)
CREATE TABLE rec_diploma (
  FID INT NOT NULL,
  FName VARCHAR(100),
  PRIMARY KEY (FID)
);

-- services / dictionary
CREATE TABLE HRMS_Services (
  Id CHAR(36) NOT NULL,
  Description VARCHAR(255),
  FTopClassID INT,
  FType INT,
  HandlerID INT,
  IsBuildIn INT,
  IsUseWorkflow INT,
  Name VARCHAR(50),
  Sequence INT,
  TableID CHAR(36),
  PRIMARY KEY (Id)
);
CREATE TABLE HRMS_ServiceDatas_Main (
  Id CHAR(36) NOT NULL,
  ServiceID CHAR(36),
  ProcInstId CHAR(36),
  ApplicantId CHAR(36),
  BeginTime DATETIME(3),
  Location VARCHAR(255),
  Status INT,
  DataId CHAR(36),
  PRIMARY KEY (Id)
);
CREATE TABLE HRMS_ServiceDatas_Detail (
  Id CHAR(36) NOT NULL,
  ActorId CHAR(36),
  MainDataId CHAR(36),
  NodeId CHAR(36),
  Sequence INT,
  Feedback LONGTEXT,
  NodeStatus INT,
  OperationTable VARCHAR(255),
  OperationRowId CHAR(36),
  PRIMARY KEY (Id)
);
CREATE TABLE HRMS_Tables (
  ID CHAR(36) NOT NULL,
  Built_in TINYINT(1),
  Category VARCHAR(255),
  Description VARCHAR(500),
  IsAllowAddNew TINYINT(1),
  IsAllowEditField TINYINT(1),
  IsEditOption TINYINT(1),
  IsLocked TINYINT(1),
  IsView TINYINT(1),
  Name VARCHAR(100),
  Name_CHT VARCHAR(100),
  Name_EN VARCHAR(100),
  PrimaryKeyID CHAR(36),
  sys_table_name VARCHAR(255),
  TableType INT,
  ViewStatus INT,
  PRIMARY KEY (ID)
);
CREATE TABLE hrms_fields (
  ID CHAR(36) NOT NULL,
  AllowNull TINYINT(1),
  Built_in TINYINT(1),
  DataLength INT,
  DataType VARCHAR(50),
  FIsWorkFlowLock INT,
  FWeiSu INT,
  ImpPaDisPlay TINYINT(1),
  InputType VARCHAR(50),
  IsLocked TINYINT(1),
  Name VARCHAR(50),
  Name_CHT VARCHAR(100),
  Name_EN VARCHAR(100),
  RefFieldID CHAR(36),
  RefShowFieldID CHAR(36),
  Remark VARCHAR(500),
  sys_field_name_ VARCHAR(255),
  TableID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE HRMS_TableCategories (
  ID CHAR(36) NOT NULL,
  Class VARCHAR(255),
  PRIMARY KEY (ID)
);
CREATE TABLE HRMS_TableCategoryMembers (
  CategoryID CHAR(36),
  TableID CHAR(36)
);
CREATE TABLE t_tableDescription (
  FTableID INT,
  FTableName VARCHAR(255)
);
CREATE TABLE t_fieldDescription (
  FFieldName VARCHAR(255),
  FTableID INT
);
CREATE TABLE PUB_ReportFieldMembers (
  FieldID CHAR(36),
  ReportName VARCHAR(255),
  Status INT
);
-- the report system's data sources: a dictionary table once per language (DictReport)
CREATE TABLE PUB_Report (
  FID CHAR(36) NOT NULL,
  FLanguage VARCHAR(10),
  FTableID CHAR(36),
  FSourceID CHAR(36),
  FName VARCHAR(100),
  PRIMARY KEY (FID)
);
CREATE TABLE hr_base_publiccode (
  FID CHAR(36) NOT NULL,
  FName VARCHAR(255),
  FName_CHT VARCHAR(255),
  FName_EN VARCHAR(255),
  FCategoryTypeID CHAR(36),
  PRIMARY KEY (FID)
);
CREATE TABLE HR_Base_CategoryType (
  FID CHAR(36) NOT NULL,
  FNumber VARCHAR(80),
  PRIMARY KEY (FID)
);
CREATE TABLE HR_Base_Item (
  FItemID CHAR(36) NOT NULL,
  FItemclassID CHAR(36),
  FName VARCHAR(255),
  FNumber VARCHAR(80),
  PRIMARY KEY (FItemID)
);
CREATE TABLE HR_Base_Itemclass (
  FItemClassID CHAR(36) NOT NULL,
  FTableID CHAR(36),
  PRIMARY KEY (FItemClassID)
);
CREATE TABLE HR_Base_ItemRef (
  FItemID CHAR(36),
  FRefID VARCHAR(200)
);

-- proxies / scheduler
CREATE TABLE HR_WF_Proxy (
  FID CHAR(36) NOT NULL,
  FEndDate DATETIME(3),
  FStatus INT,
  FAgentID CHAR(36),
  FPrincipalID CHAR(36),
  FStartDate DATETIME(3),
  FCreateDate DATETIME(3),
  FNote VARCHAR(2000),
  FCreatorID CHAR(36),
  PRIMARY KEY (FID)
);
-- the processes a proxy covers
CREATE TABLE HR_WF_ProxyProcess (
  FProxyID CHAR(36) NOT NULL,
  FProcessID CHAR(36) NOT NULL,
  PRIMARY KEY (FProxyID, FProcessID)
);
-- TaskName "Full.Type.Name,Assembly"; ConnectionString is the row's state: 0 queued, 5 lost (the job threw)
CREATE TABLE HRMS_JobSchedulers (
  ID CHAR(36) NOT NULL,
  Args LONGTEXT,
  ConnectionString VARCHAR(1000),
  FCreateTime DATETIME(3),
  FPriority INT,
  StartAtTime DATETIME(3),
  TaskName VARCHAR(255),
  PRIMARY KEY (ID)
);
-- messages, tasks and alerts kept for their receivers (MessageSystem.Message); FKind 'message', 'task' or 'alert';
-- sender and receiver are HRMS_Users ids; a task links to its page (FUrl) and the object it is about (FSourceID)
CREATE TABLE HRMS_Messages (
  ID CHAR(36) NOT NULL,
  FReceiverID CHAR(36),
  FSenderID CHAR(36),
  FTitle VARCHAR(500),
  FContent LONGTEXT,
  FKind VARCHAR(20),
  FCreateTime DATETIME(3),
  FUrl VARCHAR(1000),
  FSourceID CHAR(36),
  PRIMARY KEY (ID)
);
-- text messages handed to the SMS gateway (MessageSystem.SynSendToSmsTask)
CREATE TABLE HRMS_SmsOutbox (
  ID CHAR(36) NOT NULL,
  FMobile VARCHAR(255),
  FContent LONGTEXT,
  FCreateTime DATETIME(3),
  PRIMARY KEY (ID)
);

-- attendance
CREATE TABLE HRMS_VocationTypes (
  VocationTypeID CHAR(36) NOT NULL,
  Index_ INT,
  IsLimited TINYINT(1),
  Name VARCHAR(50),
  PRIMARY KEY (VocationTypeID)
);
CREATE TABLE hrms_vocationtypequota (
  ID CHAR(36) NOT NULL,
  BeginDate DATETIME(3),
  EM_ID CHAR(36),
  EndDate DATETIME(3),
  VocationTypeID CHAR(36),
  VocationTypeRemainDays DECIMAL(18,4),
  PRIMARY KEY (ID)
);
CREATE TABLE HR_ATS_Holiday (
  FHolidayID CHAR(36) NOT NULL,
  FEmpID CHAR(36),
  FIsAgree TINYINT(1),
  FStatus INT,
  FSubBillID CHAR(36),
  FBillID CHAR(36),
  FLeaveDate DATETIME(3),
  FEndTime DATETIME(3),
  PRIMARY KEY (FHolidayID)
);
CREATE TABLE HR_ATS_Trip (
  FTripID CHAR(36) NOT NULL,
  FIsAgree TINYINT(1),
  FStatus INT,
  FSubBillID CHAR(36),
  FBillID CHAR(36),
  FEmpID CHAR(36),
  FTripDate DATETIME(3),
  FEndTime DATETIME(3),
  PRIMARY KEY (FTripID)
);
CREATE TABLE HR_ATS_OvertimeInfo (
  FOverTimeID CHAR(36) NOT NULL,
  FIsAgree TINYINT(1),
  FStatus INT,
  FSubBillID CHAR(36),
  FBillID CHAR(36),
  FEmpID CHAR(36),
  FDateTime DATETIME(3),
  FEndTime DATETIME(3),
  PRIMARY KEY (FOverTimeID)
);
CREATE TABLE HR_ATS_EmpEditAttend (
  FID CHAR(36) NOT NULL,
  FIsAgree TINYINT(1),
  FStatus INT,
  FSubBillID CHAR(36),
  FBillID CHAR(36),
  FEmpID CHAR(36),
  FAttendDay DATETIME(3),
  PRIMARY KEY (FID)
);
CREATE TABLE HR_ATS_EmpCalcAttend (
  FAttendDay DATETIME(3),
  FEmpID CHAR(36),
  FStatus INT
);
CREATE TABLE HR_WF_Bill (
  FBillID CHAR(36) NOT NULL,
  FStatus INT,
  PRIMARY KEY (FBillID)
);
-- approved leave and trip lines posted to the employees' balances
CREATE TABLE HR_ATS_BalanceDetail (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FEmpID CHAR(36) NULL,
  FBillType INT NOT NULL,
  FSourceID CHAR(36) NOT NULL,
  FSubBillID CHAR(36) NOT NULL,
  FBeginTime DATETIME(3) NULL,
  FEndTime DATETIME(3) NULL,
  KEY (FSubBillID)
);
-- attendance system parameters (FKey 'HolidayLimitFormula': the id of the formula that sums up holiday limits)
CREATE TABLE HR_ATS_SysParam (
  FKey VARCHAR(50) NOT NULL PRIMARY KEY,
  FValue VARCHAR(255) NULL
);
-- a formula is calculated by its stored procedure; its parameters are passed in FIndex order
CREATE TABLE HR_ATS_Formula (
  FID INT NOT NULL PRIMARY KEY,
  FName VARCHAR(100) NULL,
  FProcName VARCHAR(128) NOT NULL
);
CREATE TABLE HR_ATS_FormulaParameter (
  FID INT NOT NULL PRIMARY KEY,
  FFormulaID INT NOT NULL,
  FIndex INT NOT NULL,
  KEY (FFormulaID)
);

-- salary and appraisal periods, as far as referenced
CREATE TABLE HR_PL_WfSalaryBill (
  ID CHAR(36) NOT NULL,
  FState INT,
  PRIMARY KEY (ID)
);
CREATE TABLE HR_PL_SalaryLayout_DefAmount (
  FBillID CHAR(36),
  FStatus INT
);
CREATE TABLE AP_Solutions (
  Id CHAR(36) NOT NULL,
  Name VARCHAR(255),
  Status INT,
  valid_from DATETIME(3),
  PRIMARY KEY (Id)
);
CREATE TABLE AP_Periods (
  solution_id CHAR(36),
  Status INT
);

-- planning, recruitment and training bills (BusinessFacade.RCSystem, TRSystem), updated when their workflow ends
CREATE TABLE RC_HRPlan (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ApproveStatus INT NULL,
  ApproveDate DATETIME(3) NULL
);
CREATE TABLE RC_HRPlanPosition (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  PlanID CHAR(36) NOT NULL,
  ApproveStatus INT NULL,
  KEY (PlanID)
);
CREATE TABLE RC_ReqApplication (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Status INT NULL
);
CREATE TABLE RC_ReqApplicationPosition (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ReqAppID CHAR(36) NOT NULL,
  Status INT NULL,
  KEY (ReqAppID)
);
CREATE TABLE RC_RecruitPlan (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ApproveStatus INT NULL,
  ApproveDate DATETIME(3) NULL
);
CREATE TABLE TR_TrainApplication (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Status INT NULL
);
CREATE TABLE TR_ActivitySummary (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Status INT NULL
);
CREATE TABLE TR_TrainPlan (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  Status INT NULL
);
CREATE TABLE TR_TrainActivity (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  RunStatus INT NULL,
  ApproveDate DATETIME(3) NULL
);
CREATE TABLE TR_TrainActivityClass (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ActivityId CHAR(36) NOT NULL,
  ClassId CHAR(36) NULL,
  PlanStartDate DATETIME(3) NULL,
  PlanEndDate DATETIME(3) NULL,
  ClassCharacter INT NULL,
  TrainCharacter INT NULL,
  PlanHours DECIMAL(18,2) NULL,
  TrainPlace VARCHAR(200) NULL,
  HasCertificate TINYINT(1) NULL,
  HasContract TINYINT(1) NULL,
  KEY (ActivityId)
);
CREATE TABLE TR_ClassParticipator (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ActivityClassID CHAR(36) NOT NULL,
  EmployeeID CHAR(36) NOT NULL,
  KEY (ActivityClassID)
);
CREATE TABLE TR_ClassChannel (
  ClassID CHAR(36) NOT NULL,
  ChannelID CHAR(36) NOT NULL,
  IsMain INT NULL
);
CREATE TABLE TR_ClassTeacher (
  ClassID CHAR(36) NOT NULL,
  TeacherID CHAR(36) NOT NULL,
  IsMain INT NULL
);
CREATE TABLE TR_EmpTrainNote (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EmployeeID CHAR(36) NOT NULL,
  ActivityID CHAR(36) NULL,
  ClassID CHAR(36) NULL,
  CreateDate DATETIME(3) NULL,
  HasAttended INT NULL,
  StartDate DATETIME(3) NULL,
  EndDate DATETIME(3) NULL,
  NoteStatus INT NULL,
  ClassType INT NULL,
  TrainType INT NULL,
  ClassHours DECIMAL(18,2) NULL,
  IsPass INT NULL,
  TrainPlace VARCHAR(50) NULL,
  HasCertificate INT NULL,
  HasContract INT NULL,
  ChannelID CHAR(36) NULL,
  TeacherID CHAR(36) NULL,
  KEY (ActivityID)
);

-- appraisal BM_Ev_*
-- an evaluation runs in one workflow instance; each of its steps gets a BM_Ev_Main row
CREATE TABLE BM_Evaluation (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ProcInstID CHAR(36) NULL
);
CREATE TABLE BM_Target (
  ID CHAR(36) NOT NULL PRIMARY KEY
);
CREATE TABLE BM_Ev_Main (
  ID CHAR(36) NOT NULL,
  ActorId CHAR(36),
  Comment_ LONGTEXT,
  EvID CHAR(36),
  Feedback LONGTEXT,
  Flag INT,
  Follow INT,
  NodeID CHAR(36),
  NodeStatus INT,
  TotalPoint DECIMAL(18,4),
  PRIMARY KEY (ID)
);
CREATE TABLE BM_Ev_Detail (
  ID CHAR(36) NOT NULL,
  MainID CHAR(36),
  Point DECIMAL(18,4),
  TargetID CHAR(36),
  PRIMARY KEY (ID)
);
CREATE TABLE BM_Ev_ScoreSet (
  ID CHAR(36) NOT NULL,
  Follow INT,
  UnitID CHAR(36),
  LevelText VARCHAR(255),
  LevelValue DECIMAL(18,4),
  PRIMARY KEY (ID)
);

-- ---------------------------------------------------------------------------------------------
-- Seed rows: only rows that the code looks up by a fixed name or a fixed GUID.
-- ---------------------------------------------------------------------------------------------

-- PackageFactory.cs:170 (Global property) loads the package named 'Global'.
INSERT INTO Wf_ProcessPackages (Id, Name, Description) VALUES
  ('326AB41C-DF0E-426A-9DDB-FCC5C1A907DD', 'Global', NULL);

-- ProcessCategoryFactory.cs:241/256/271 look categories up by these names; RecruiteCategory.Id is
-- dereferenced without a null check at WorkflowEnactmentServiceProvider.cs:108.
-- 5AECB506-...: ProcessInstanceFactory.cs:694/723 filter on this category id, and
-- ServiceOperation.cs:445 files every built-in one-step process under it (ProcessCategoryFactory.cs:73
-- joins the category row). Its name is not in the code.
INSERT INTO Wf_ProcessCategories (Id, Name, Name_CHT, Name_EN, Description) VALUES
  ('FA3EE66E-F3A4-491A-9CAF-EFEF29347E7B', '绩效评估', NULL, NULL, NULL),
  ('97B3F565-CEDB-4D94-959B-426C40AF1229', '审批', NULL, NULL, NULL),
  ('8957B802-61D7-45B8-AFAF-EC81B518E024', '面试', NULL, NULL, NULL),
  ('5AECB506-68A9-4D32-B9ED-6E3710C35CBB', '内置流程', NULL, NULL, NULL);

-- WorkflowUtils.cs:135-173 send workflow messages and tasks from the account named 'Workflow'.
INSERT INTO HRMS_Users (ID, Account, Name, FEmpID) VALUES
  ('7C1E5A8B-3F2D-4E6A-9B0C-D4E5F6A7B8C9', 'Workflow', 'Workflow', NULL);

-- ServiceFactory.cs:352 (GetHumanServices) lists exactly these 28 service ids, ordered by Sequence,
-- and GetService(int) searches that list by handler; ServiceFactory.cs:302 always adds 149AD230-...
-- Names come from the comments/resources beside each id where the code gives one (NULL where it
-- gives none). HandlerID is the Index of the handler whose record table the code ties to the id
-- (ProcessInstanceFactory.cs:519-564, ServiceData2Table.cs:121-157); the others get 0 (NullHandler).
-- IsUseWorkflow is set because ProcessManage.cs:1480 casts it to int without a null check.
INSERT INTO HRMS_Services (Id, Name, Description, HandlerID, IsBuildIn, IsUseWorkflow, Sequence, TableID, FTopClassID, FType) VALUES
  ('0FD0D226-6C6C-47DF-83E0-CC138203C18B', '转正', NULL, 2, 1, 1, 1, NULL, 40, NULL),
  ('B313C077-9F2E-4229-A385-88F26E8A8383', '调动申请', NULL, 4, 1, 1, 2, NULL, 40, NULL),
  ('F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假', NULL, 1, 1, 1, 3, NULL, 40, NULL),
  ('E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '销假', NULL, 7, 1, 1, 4, NULL, 40, NULL),
  ('859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '离职申请', NULL, 3, 1, 1, 5, NULL, 40, NULL),
  ('E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退', NULL, 5, 1, 1, 6, NULL, 40, NULL),
  ('01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退休', NULL, 6, 1, 1, 7, NULL, 40, NULL),
  ('2260C7D0-9A6B-4905-A277-31DCAC29E4E1', '外聘任务', NULL, 0, 1, 1, 8, NULL, 40, NULL),
  ('B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48', 'HRPlan', NULL, 0, 1, 1, 9, NULL, 40, NULL),
  ('D08A65FE-E8D0-4FC9-940D-8B6ABC1255AA', NULL, NULL, 0, 1, 1, 10, NULL, 40, NULL),
  ('063CC463-F5B4-4865-ADD7-963206A57EE8', 'RecruitPlan', NULL, 0, 1, 1, 11, NULL, 40, NULL),
  ('847AE1BB-F261-4C74-B2DB-766812011B2C', 'TrainSummary', NULL, 0, 1, 1, 12, NULL, 40, NULL),
  ('CC23E83E-4E41-42B1-82BA-4C113949D92E', 'TrainPlan', NULL, 0, 1, 1, 13, NULL, 40, NULL),
  ('1C879F98-047A-4F52-9169-A2735DDE5EE6', 'TrainActivity', NULL, 0, 1, 1, 14, NULL, 40, NULL),
  ('68074E60-F860-414D-A846-D206B0834A8D', '在职转不在职', NULL, 8, 1, 1, 15, NULL, 40, NULL),
  ('F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职', NULL, 9, 1, 1, 16, NULL, 40, NULL),
  ('9921E892-A3D2-4876-A899-4BEF52F469E3', '调出', NULL, 10, 1, 1, 17, NULL, 40, NULL),
  ('3DA11C5D-F378-45DA-B27A-7FD587DFA266', '调入', NULL, 11, 1, 1, 18, NULL, 40, NULL),
  ('CBE42D56-7537-4704-BCB6-DC36B5B9FAAD', NULL, NULL, 0, 1, 1, 19, NULL, 40, NULL),
  ('ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '再入职', NULL, 13, 1, 1, 20, NULL, 40, NULL),
  ('FA952CF9-604D-4B24-9702-3D9E1D8174EF', NULL, NULL, 0, 1, 1, 21, NULL, 40, NULL),
  ('51B0029C-391B-43C1-BAB9-141BA9EA9DB9', '上传请假调整文件', NULL, 0, 1, 1, 22, NULL, 40, NULL),
  ('29C816CC-658A-4E89-B19D-2B212FA7280D', '上传launch文件', NULL, 0, 1, 1, 23, NULL, 40, NULL),
  ('EFBC1D1D-8B93-494F-8D29-354D885996BC', '上传加班数据', NULL, 0, 1, 1, 24, NULL, 40, NULL),
  ('BE2C4910-6C78-4094-9C2A-4EC4B502E755', '上传薪资申请单', NULL, 0, 1, 1, 25, NULL, 40, NULL),
  ('289F8476-BE8A-4EB3-8D84-6C1EE86E2516', '上传调薪单', NULL, 0, 1, 1, 26, NULL, 40, NULL),
  ('4B472EDB-8AB3-4BFA-BA16-5CED7FAD41DA', NULL, NULL, 0, 1, 1, 27, NULL, 40, NULL),
  ('D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F', '上传修订考勤数据', NULL, 0, 1, 1, 28, NULL, 40, NULL),
  ('149AD230-9097-4428-B344-C830E8F0734F', NULL, NULL, 0, 1, 1, 29, NULL, 40, NULL);

-- The key data of the built-in HR services (Wf_serviceVariants): the variable names their handlers read
-- (TempSaveData, Handle, the job arguments), copied onto each process the service is given
-- (DefaultHandler.DefineKeyData). DataType as in Base.Workflow.DataType: 0 an id (reason, type, title,
-- job level), 1 a number (employee type HM_EM_WorkType.ID; 0/1 for 是否为返聘续聘), 2 decimal, 3 text,
-- 5 date, 13 employee, 14 position, 15 unit.
INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, DataType, IsAllowChange) VALUES
  ('45073254-7BD5-4164-8BBE-B1EAE630955A', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '姓名', 13, 0),
  ('C83FE792-16B2-4E52-AC5E-27E0B0E659E8', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '职位', 14, 0),
  ('4E152219-5324-4A67-A445-8324D325879C', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '部门', 15, 0),
  ('DC54FA4D-085B-4B84-B388-C0EB8AD244B0', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '拟离职日期', 5, 0),
  ('034C5E9B-AAE3-45FB-BBB3-7A498987AA44', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '离职原因', 0, 0),
  ('9F7FDE33-40A9-4A29-AC7C-5898D2E06F69', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '辞职类别', 0, 0),
  ('8631BF01-C2C5-454C-8E29-71C193792606', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '辞职后管理部门', 15, 0),
  ('6D3BEC69-4D50-4806-9B9A-64D058F7832A', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '备注', 3, 0),
  ('1258F08D-2AEB-4EC4-A233-C4590D8AAC31', '859816B9-5CB7-4B6D-9D06-63E61AF0F06D', '同步工资生效日期', 5, 0),
  ('12EBDC55-543F-41E4-A692-29190E8B8B32', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退对象', 13, 0),
  ('9704F23D-FE73-4642-B768-E697B147CC78', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '职位', 14, 0),
  ('55D08987-EAA8-4C42-A913-4E2482F2643D', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '部门', 15, 0),
  ('B0B234F9-D5F2-40A0-A6BF-B02612936C29', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退日期', 5, 0),
  ('7CEB7A2F-1CD9-4360-BD0D-F66D9793444A', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退通知日期', 5, 0),
  ('288A7B19-2771-4A81-B27B-D1C440080118', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退类别', 0, 0),
  ('4CB5961D-42F5-4020-8F39-2D154AF3B101', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退原因', 0, 0),
  ('0FF579B2-1903-40A5-8310-AC89507F1085', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '辞退后管理部门', 15, 0),
  ('CCF8E8E1-F5ED-47CF-AFD0-88A6EBC2E550', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '备注', 3, 0),
  ('658D5014-970D-4A50-AFF1-122BD22EF89A', 'E0C8A753-D8E6-4224-AF80-9751D09A2120', '同步工资生效日期', 5, 0),
  ('5441D236-E373-4110-B4E4-A200BC128B0F', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退休人员', 13, 0),
  ('88AC5F52-EE18-4EED-9727-0C478AEFF78E', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '职位', 14, 0),
  ('D6F34A83-7537-4324-8A3F-C5447EFBCE47', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '部门', 15, 0),
  ('F93D99AB-4452-4280-BDAF-043DDDCE6492', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退日期', 5, 0),
  ('AB15CDA5-108B-493A-9A6E-CC4E3B565B2A', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退原因', 0, 0),
  ('7E4BB2F0-C310-4876-AB64-EA378EA09B28', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退类别', 0, 0),
  ('CBAEBE15-2FC8-4B78-BBEB-72D9462C6B9B', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '离退休后管理部门', 15, 0),
  ('F35C98C6-7EFF-471C-ABB0-52D5BD4353EA', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '备注', 3, 0),
  ('FE06517A-E8E9-49BF-893B-C8C987228940', '01BE7EE3-81FA-4542-BB1C-82C2477F428C', '同步工资生效日期', 5, 0),
  ('B9F41648-01D7-465F-BB95-06DD582D7C66', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘对象', 13, 0),
  ('4AA1B0E9-263C-4ADB-B914-8140CEDE2092', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '离退休前的职位', 14, 0),
  ('705B829F-E534-4B0B-8C00-9F52D6299B9A', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '离退休前的职称', 0, 0),
  ('7FB97680-E6FA-47B2-9DDA-CC166539BBA9', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '离退休前的职级', 0, 0),
  ('30DF461F-EB99-4087-935C-AE7A8355EE75', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '离退休前的薪资', 2, 0),
  ('92E827A0-C033-4CDB-9060-0D0DD9EEEE69', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘后的职位', 14, 0),
  ('BA50808C-510E-4987-ADE5-350A8810F62E', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘后的职称', 0, 0),
  ('F94EBB3B-DF6F-413C-96EF-83E31075E068', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘后的职级', 0, 0),
  ('518AD300-5313-4519-96EB-8AFE6570A5DB', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘后的薪资', 2, 0),
  ('74A31756-7977-43C0-A180-9EB380C6F22A', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘类型', 0, 0),
  ('CA42FDE9-6D8D-469F-9E95-30CAE96E9DF1', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘后职员类型', 1, 0),
  ('4612D6D7-0318-41F9-BCEE-B07A45370D22', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘原因', 3, 0),
  ('9CA0298C-D96C-48BA-BA9D-121E0E98BECB', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘开始日期', 5, 0),
  ('25A4D4BD-78B9-44E0-BE4A-009495D39F38', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '返聘结束日期', 5, 0),
  ('37C6011C-0660-482C-85F2-0A909033309D', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '是否为返聘续聘', 1, 0),
  ('B82A72F1-7240-46C9-9222-D29F3E1A9A28', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '离退休日期', 5, 0),
  ('1C49812A-E0A4-4D05-A78A-1610452D1A99', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '申请日期', 5, 0),
  ('DE276883-CA44-43F4-89B2-18DC59BE2F46', 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212', '同步工资生效日期', 5, 0),
  ('B940DB9D-27B7-4621-929A-320296B5F529', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '员工姓名', 13, 0),
  ('F6E30E1E-B90B-4607-BADB-6D5D5FA9DF40', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '职位', 14, 0),
  ('D92E62E1-A94E-400C-88CC-DAD3063DBA50', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '试用部门', 15, 0),
  ('89A2746D-99A5-4B9A-9A44-6A9752B50359', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '试用开始时间', 5, 0),
  ('DC45E89D-7CF5-43F2-816A-0B437AFEA0C2', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '转正时间', 5, 0),
  ('640F2F65-6C71-454E-8021-C57A13AB13DB', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '转正后职级', 0, 0),
  ('F92CA192-7735-43E9-9209-36A457B2C76B', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '职级变动类型', 0, 0),
  ('E03B7644-B6D1-49B3-97E9-38A08E3507D6', '0FD0D226-6C6C-47DF-83E0-CC138203C18B', '同步工资生效日期', 5, 0),
  ('5E41A1C7-BE02-4994-BF03-E4629FC56008', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象', 13, 0),
  ('FF511497-4642-4780-8406-79E4F4E2FD56', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动类型', 0, 0),
  ('114B1A70-ED33-4677-859F-05FE1E98B0AD', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动前的职位', 14, 0),
  ('76C5EB28-DA48-4533-B148-36EE6094A4F3', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动后的职位', 14, 0),
  ('9CAAB167-A547-4004-BFDA-FBA8C36F615F', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动前的职级', 0, 0),
  ('95F12A8A-9379-413A-BF19-DEF18AA67368', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动后的职级', 0, 0),
  ('797D76A2-C236-4EF7-8752-E510572AEB16', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动前的职称', 0, 0),
  ('4E03F305-3EF7-4C24-8A54-76A13C673280', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动后的职称', 0, 0),
  ('1DF19C97-6CA1-4952-A439-CB831D094FF5', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动前的薪资', 2, 0),
  ('F7D161FF-B70F-48B5-AD03-00429897E15F', 'B313C077-9F2E-4229-A385-88F26E8A8383', '异动对象异动后的薪资', 2, 0),
  ('85E535D6-67C2-4468-B6FB-33C0FC9A74BC', 'B313C077-9F2E-4229-A385-88F26E8A8383', '入司日期', 5, 0),
  ('44047580-8883-49F2-935B-32E0C8FAEC9E', 'B313C077-9F2E-4229-A385-88F26E8A8383', '入部门日期', 5, 0),
  ('3FFB070E-D379-47D8-996B-E632A735D9C8', 'B313C077-9F2E-4229-A385-88F26E8A8383', '开始担任当前职务日期', 5, 0),
  ('7585C9B6-40BE-497C-BE88-88FB0CF4226A', 'B313C077-9F2E-4229-A385-88F26E8A8383', '担任当前职级日期', 5, 0),
  ('55DDC405-7FA0-405C-97A8-8C48A9E16493', 'B313C077-9F2E-4229-A385-88F26E8A8383', '拟生效日期', 5, 0),
  ('168AE722-66D9-459F-BD4A-9F35DBD83335', 'B313C077-9F2E-4229-A385-88F26E8A8383', '具体原因', 3, 0),
  ('A3BFB2CE-E298-415F-A506-051726229300', 'B313C077-9F2E-4229-A385-88F26E8A8383', '同步工资生效日期', 5, 0),
  ('121A42BD-22FD-47FD-AECE-EB98125B4CB4', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '姓名', 13, 0),
  ('28B6BF09-3BBB-4355-A367-0C1D3038B56A', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '职位', 14, 0),
  ('1EFA6E5F-20E3-444D-97B1-1827ACFD579D', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '部门', 15, 0),
  ('3544C19C-804B-437D-962B-A864987FABF2', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假类型', 3, 0),
  ('993C1C12-4353-4277-819A-144F59224C92', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假开始时间', 5, 0),
  ('171BEBF1-4019-4ED2-B044-C1213EF3E6A1', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假结束时间', 5, 0),
  ('146837A1-9E5A-48D9-A17F-B7420DD7C6F2', 'F0BE0253-9325-49BD-810F-7D81A5FAFD55', '请假时间长度', 2, 0),
  ('E874A3EA-1C08-4461-9E92-3C8AB07DBD07', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '姓名', 13, 0),
  ('414C52DD-7D30-4144-A269-765D14227D1F', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '职位', 14, 0),
  ('8030A87E-75D1-4156-95D8-3C66C6CD5218', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '部门', 15, 0),
  ('72C031B7-EF40-4F16-B58C-5F7C5D83D85D', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '请假类型', 3, 0),
  ('E4BD74F9-C77D-41F4-B3F0-BA80D2D6355D', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '请假开始时间', 5, 0),
  ('FE55DE26-4FDA-405B-A457-8A87D1E867B3', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '请假结束时间', 5, 0),
  ('C2B00E5C-4A3C-4C85-9664-B8F038BE2638', 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA', '请假时间长度', 2, 0),
  ('C1984F6C-73C2-4A37-A290-4D5091CDE1F1', '68074E60-F860-414D-A846-D206B0834A8D', '不在职对象', 13, 0),
  ('2D2440AF-C272-4733-9C86-1E1415926FD1', '68074E60-F860-414D-A846-D206B0834A8D', '职位', 14, 0),
  ('939E2D8E-A662-4ED8-8785-1C4BFC5F0B1D', '68074E60-F860-414D-A846-D206B0834A8D', '部门', 15, 0),
  ('B5EDFF5E-68DA-442D-8E27-401C89DF4DD2', '68074E60-F860-414D-A846-D206B0834A8D', '不在职开始日期', 5, 0),
  ('0D14F822-B896-4A13-A0B6-68A3BB9A6C1A', '68074E60-F860-414D-A846-D206B0834A8D', '不在职通知日期', 5, 0),
  ('4E6EC87F-4F77-4F99-9339-E1FCFF48B214', '68074E60-F860-414D-A846-D206B0834A8D', '不在职类别', 1, 0),
  ('0074929B-F113-4623-BE9E-42F8A481F806', '68074E60-F860-414D-A846-D206B0834A8D', '不在职原因', 0, 0),
  ('54F258FF-B645-4CA5-93B7-B3E0788D3C21', '68074E60-F860-414D-A846-D206B0834A8D', '在职转不在职后管理部门', 15, 0),
  ('A93DE7C0-D015-4007-AE9A-FAF900CF4E29', '68074E60-F860-414D-A846-D206B0834A8D', '职员类型', 1, 0),
  ('C630D989-6EBC-4C5E-9583-EE1D4CAA15D8', '68074E60-F860-414D-A846-D206B0834A8D', '备注', 3, 0),
  ('17194267-EF12-4230-B6B2-762F2FE005F9', '68074E60-F860-414D-A846-D206B0834A8D', '同步工资生效日期', 5, 0),
  ('75D2FE75-42F0-4E05-BC29-74EEB2765A93', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职对象', 13, 0),
  ('2F2D7169-AB5A-4D0A-A408-F216379C8696', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职类型', 0, 0),
  ('B38811CE-CA90-48FD-A661-C8431480F7B3', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职前的职位', 14, 0),
  ('D5CC387E-3C92-4887-9DBC-740A413A88CD', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职后的职位', 14, 0),
  ('8A685C5C-3119-48FE-8E2C-2C32C20285CE', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职前的职级', 0, 0),
  ('EC6AA05A-2845-40CB-AC46-4D9B70B8C46D', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职后的职级', 0, 0),
  ('83E9B3F0-17DD-4D0D-97BB-A7C367D24C47', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职前的职称', 0, 0),
  ('1409AE1F-DA5F-432E-BA38-7ED4BDD71AB4', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职后的职称', 0, 0),
  ('E4A63B14-4726-4FE2-B9A6-7EAAC49A6105', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职前的薪资', 2, 0),
  ('3A92A9DF-5486-4192-8593-E3BB51E81E39', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职后的薪资', 2, 0),
  ('65059822-8752-47B2-8244-8B3FE81E72D7', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '职员类型', 1, 0),
  ('1A8DB3A8-BCBF-4778-B029-1CFEA077B129', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '拟生效日期', 5, 0),
  ('E6471E90-A556-44AE-8F49-C2EE096589F1', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '不在职转在职原因', 3, 0),
  ('43ED8DF1-8CA7-4835-A101-3AFE8EFE97AC', 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD', '同步工资生效日期', 5, 0),
  ('87F800DD-443E-4D89-8115-84C80A3C9E18', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调对象', 13, 0),
  ('517FC0F2-5106-4E59-ABC4-709AEB3A73CD', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调前的职位', 14, 0),
  ('E367AFDC-9848-4EDB-93C5-32D23DBDEC47', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调后的职位', 14, 0),
  ('6E058CDE-E7C4-4DF5-B714-0D5CC999A23B', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调前的职级', 0, 0),
  ('2FD44D01-0E5E-4652-AB07-4FAB79A5100D', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调后的职级', 0, 0),
  ('C8656EB8-DE9A-4CE5-9DDB-F9223B324E21', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调前的职称', 0, 0),
  ('8B7165A0-CB97-4E75-B157-EDACE6E0BAC8', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调后的职称', 0, 0),
  ('556244CF-3BF7-4CBF-BFBD-3ACA76AEC391', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调前的薪资', 2, 0),
  ('B467A4C7-797A-4A4E-98B0-FEC21CE46C72', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调后的薪资', 2, 0),
  ('FFCA1B56-57AD-4A40-9215-6A3D085EFB0D', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调后从属组织单元', 1, 0),
  ('02C71D9B-A6BC-4528-BE29-17087C9F79CF', '9921E892-A3D2-4876-A899-4BEF52F469E3', '是否占非所属组织单元人数', 1, 0),
  ('0D3422D4-2B91-46D6-AB13-911A06486552', '9921E892-A3D2-4876-A899-4BEF52F469E3', '是否占非所属组织单元职位编制', 1, 0),
  ('3A1A50DA-7B9A-44B4-BF64-A9191F759C2E', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调类型', 0, 0),
  ('5528D6B9-6891-4A17-B842-780520DB1217', '9921E892-A3D2-4876-A899-4BEF52F469E3', '借调原因', 3, 0),
  ('7A25B5F4-3668-41EC-AAA2-7A2F512EC4CE', '9921E892-A3D2-4876-A899-4BEF52F469E3', '主管领导意见', 3, 0),
  ('529F675C-D8F0-40FC-B029-34B4397E959C', '9921E892-A3D2-4876-A899-4BEF52F469E3', '拟报到日期', 5, 0),
  ('55170CBD-8F49-4D85-9AC8-C5503E7935C4', '9921E892-A3D2-4876-A899-4BEF52F469E3', '拟借调结束日期', 5, 0),
  ('8C6E4D03-502A-4E1D-87AB-13241D1BC5A2', '9921E892-A3D2-4876-A899-4BEF52F469E3', '拟生效日期', 5, 0),
  ('45AB13AC-8DED-444F-968B-C4D19525C3A3', '9921E892-A3D2-4876-A899-4BEF52F469E3', '同步工资生效日期', 5, 0),
  ('FA042A87-76A4-40B1-89D9-FD097A1D07DF', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调对象', 13, 0),
  ('0A8E51B0-63E1-4D02-AD02-6740D246CD43', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调调出ID', 0, 0),
  ('F06AFF0B-C4F7-4177-A61C-22C97CD7BE8B', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调后调回的职位', 14, 0),
  ('0F2D865D-9F4B-485D-A8F4-CABB24589C6B', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调后调回的职级', 0, 0),
  ('488823CF-EAE3-46C5-A656-16C12AEF6F99', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调后调回的职称', 0, 0),
  ('423FF227-E149-4AF0-ABAF-DD27AAF18845', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调后调回的薪资', 2, 0),
  ('AB471604-4BE1-435F-BA64-9B3C4A5B4B3D', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调调回类型', 0, 0),
  ('634DB826-1A46-4ADE-8439-4E1DF26B2104', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '借调期工作总结', 3, 0),
  ('B134F9D2-FD3E-447A-81B6-70E57712DD4A', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '拟报到日期', 5, 0),
  ('1FBF7D85-A036-4392-B73B-187CCB2462E4', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '拟生效日期', 5, 0),
  ('23127953-AC37-40F6-88F5-1F024315892A', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '备注', 3, 0),
  ('C442518E-C8B0-4D83-B534-41A291F21372', '3DA11C5D-F378-45DA-B27A-7FD587DFA266', '同步工资生效日期', 5, 0);

-- The built-in definitions of the built-in HR services that have a handler (ServiceOperation.Submit starts the
-- service's t_Wf_DefProcess row with BuiltIn = 1): published, one approval step done by the principal of the
-- applicant's unit (or of the next unit up with one), and the service's key data as the process variables.
INSERT INTO t_Wf_DefProcess (FProcessID, FServiceID, FCode, FName, FProcessXml, FPublishStatus, FCreateDate, FValidFrom, FValidTo, FVersion, FSystemVersion, BuiltIn)
SELECT UUID(), s.Id, CONCAT('BUILTIN_', s.HandlerID), s.Name, CONCAT('<Package Id=''Global''><WorkflowProcesses><WorkflowProcess Id=''{id}'' Name=''', s.Name,
  '''><Participants><Participant Id=''principal'' Name=''principal''><ParticipantType Type=''RELATION''/><ExtendedAttributes><ExtendedAttribute Name=''relationType''>1</ExtendedAttribute></ExtendedAttributes></Participant></Participants>',
  '<Activities><Activity Id=''start'' Name=''start''><Route/></Activity><Activity Id=''78df403b-673a-4b15-807a-fa43881ed75a'' Name=''审批''><Implementation><Tool Id=''t''/></Implementation><Performer>principal</Performer></Activity><Activity Id=''end'' Name=''end''><Route/></Activity></Activities>',
  '<Transitions><Transition Id=''t1'' From=''start'' To=''78df403b-673a-4b15-807a-fa43881ed75a''/><Transition Id=''t2'' From=''78df403b-673a-4b15-807a-fa43881ed75a'' To=''end''/></Transitions>',
  '<ExtendedAttributes><ExtendedAttribute Name=''StartActivity''>start</ExtendedAttribute></ExtendedAttributes></WorkflowProcess></WorkflowProcesses></Package>'),
  1, NOW(), '2000-01-01', '2999-12-31', '1', '3', 1
FROM HRMS_Services s WHERE s.FTopClassID = 40 AND s.IsBuildIn = 1 AND s.HandlerID <> 0;
UPDATE t_Wf_DefProcess SET FProcessXml = REPLACE(FProcessXml, '{id}', FProcessID) WHERE BuiltIn = 1;
INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, Name_CHT, Name_EN, DataType, DefaultValue)
SELECT UUID(), d.FProcessID, v.Name, v.Name_CHT, v.Name_EN, v.DataType, v.DefaultValue
FROM t_Wf_DefProcess d INNER JOIN Wf_serviceVariants v ON v.ServiceID = d.FServiceID WHERE d.BuiltIn = 1;

-- ServiceData2Table.cs:299-301 refers a custom service's applicant field to hm_employees.EM_ID/Name, which
-- DictField.GetReferenceInfo looks up in the dictionary (an invalid reference throws).
INSERT INTO HRMS_Tables (ID, Name, Name_CHT, Name_EN, sys_table_name, Built_in, PrimaryKeyID, TableType, IsView, Category) VALUES
  ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', '员工基本信息', '員工基本信息', 'Employee', 'HM_Employees', 1,
   '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1002', 1, 0, 'Human.Employee');
INSERT INTO hrms_fields (ID, Name, Name_CHT, Name_EN, sys_field_name_, DataType, DataLength, TableID, AllowNull, Built_in) VALUES
  ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1002', '员工内码', '員工內碼', 'Employee ID', 'EM_ID', 'uniqueidentifier', 16, '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', 0, 1),
  ('2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1003', '姓名', '姓名', 'Name', 'Name', 'nvarchar', 50, '2F1C7A30-6F4B-4C1E-9D61-3B0E5A6C1001', 0, 1);

-- RedeployWithdraw.cs:198 left-joins the redeploy type of a record and excludes these two ids
-- (comments there: position move, organisation-unit move).
INSERT INTO Wf_biz_RedeployType (ID, Name) VALUES
  ('F0C37EF2-52E8-43F8-91D9-6628F3BD05EC', '职位移动'),
  ('A4CBE662-16B9-4137-9FB5-55A24D63BCC0', '组织单元移动');

-- ---------------------------------------------------------------------------------------------
-- SP_HR_InPositionhistoryInfo(@OptType, @EmpID, @AppDate, @EnterType): the handlers call it right
-- after a business record is set effective ("add a record to the position change history"), to bring
-- the employee's in-position records (wf_biz_inpositioninfo) into line with his primary post
-- (org_position_employee IsPrimary 1). OptType, as the callers pass it:
--   21  he leaves (resignation EmployeeOptType.OptTypeDimission, dismissal, retirement): his current
--       primary record is closed on AppDate (IsCurStatus 0, DimissionDate AppDate); with none open, a
--       closed record of his primary post is added. A resignation withdraw opens it again.
--   22, 25, 26  he takes up his primary post on AppDate (redeployment; FrameworkOpType.OpTypeReEnter,
--       re-engagement; HistoryOptTypes.UnToIn, back in service): a current primary record on another post
--       is closed, and unless one is open on his post a current record is added with EnterType (NULL
--       for the empty GUID).
--   others (23 in to not in service, 24 confirmation): his post stays; a history record of it dated
--       AppDate is added (IsCurStatus 0).
-- CHAR(36) parameters: MySqlConnector 2.4 cannot read UUID ones.
-- ---------------------------------------------------------------------------------------------
DELIMITER //
CREATE PROCEDURE SP_HR_InPositionhistoryInfo(IN OptType INT, IN EmpID CHAR(36), IN AppDate DATETIME(3), IN EnterType CHAR(36))
BEGIN
  DECLARE pos CHAR(36);
  DECLARE closing INT DEFAULT 0;
  SET pos = (SELECT PositionID FROM org_position_employee WHERE EmID = EmpID AND IsPrimary = 1 LIMIT 1);
  IF OptType = 21 THEN
    UPDATE wf_biz_inpositioninfo SET IsCurStatus = 0, DimissionDate = AppDate
      WHERE EM_ID = EmpID AND IsPrimary = 1 AND IsCurStatus = 1;
    SET closing = IF(ROW_COUNT() = 0, 1, 0);
  ELSEIF OptType IN (22, 25, 26) THEN
    UPDATE wf_biz_inpositioninfo SET IsCurStatus = 0, DimissionDate = AppDate
      WHERE EM_ID = EmpID AND IsPrimary = 1 AND IsCurStatus = 1 AND (pos IS NULL OR PositionID <> pos);
  END IF;
  IF closing = 1 OR OptType NOT IN (21, 22, 25, 26)
     OR (OptType IN (22, 25, 26) AND NOT EXISTS (SELECT 1 FROM wf_biz_inpositioninfo
          WHERE EM_ID = EmpID AND IsPrimary = 1 AND IsCurStatus = 1)) THEN
    INSERT INTO wf_biz_inpositioninfo
      (ID, EM_ID, EmployeeName, PositionID, PositionName, ParentPositionID, UnitID, UnitName, UnitCode,
       FUnitFullName, InPositionDate, DimissionDate, ApplicationDate, ApproveDate, EnterType, IsPrimary,
       IsInludedInPositionSetting, IsInludedInUnitCount, IsCurStatus)
    SELECT UUID(), e.EM_ID, e.Name, p.ID, p.Name, p.ParentID, u.ID, u.Name, u.Code, u.FullName,
           CASE WHEN OptType = 21 THEN w.InPositionDate ELSE AppDate END,
           CASE WHEN OptType = 21 THEN AppDate END,
           AppDate, NOW(3), NULLIF(EnterType, '00000000-0000-0000-0000-000000000000'), 1,
           pe.IsInludedInPositionSetting, pe.IsInludedInUnitCount,
           CASE WHEN OptType IN (22, 25, 26) THEN 1 ELSE 0 END
    FROM HM_Employees e
      LEFT JOIN hm_em_workinfo w ON w.EM_ID = e.EM_ID
      LEFT JOIN org_position_employee pe ON pe.EmID = e.EM_ID AND pe.IsPrimary = 1
      LEFT JOIN ORG_Position p ON p.ID = pe.PositionID
      LEFT JOIN ORG_Unit u ON u.ID = p.UnitID
    WHERE e.EM_ID = EmpID
    LIMIT 1;
  END IF;
END //
DELIMITER ;

-- Workflow forms (Kingdee.ERP.HRMS.Form): a form is a tree of items (HTML elements and the text
-- between them) in document order; Wf_Processes/t_wf_defProcess/Wf_Activities.FormId point at it.
CREATE TABLE Frm_Forms (
  Id CHAR(36) NOT NULL PRIMARY KEY
);
CREATE TABLE Frm_FormItems (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  FormId CHAR(36) NOT NULL,
  ParentId CHAR(36) NULL,                 -- NULL for the top items (head, body)
  Sequence INT NOT NULL DEFAULT 0,        -- document order within the form
  FormItemType INT NOT NULL,              -- FormItemType
  Name VARCHAR(255) NULL,                 -- the control's ID
  TagName VARCHAR(50) NULL,
  Text LONGTEXT NULL,                     -- of a Literal
  InputDataType INT NOT NULL DEFAULT 0,   -- IuputDataType
  ValueSource INT NOT NULL DEFAULT 0,     -- 0 not set, 1 typed in by the step, 2 system reference
  InputMode INT NOT NULL DEFAULT 0,       -- picker index (SystemDataTreeManager)
  SystemRefType INT NOT NULL DEFAULT 0,   -- reference index (SystemDataRefManager)
  SystemRefObject CHAR(36) NULL,
  SystemTableField VARCHAR(255) NULL,
  KeyDataID CHAR(36) NULL,                -- Wf_ProcesseVariants.Id
  AllowNull TINYINT(1) NOT NULL DEFAULT 1,
  KEY (FormId)
);
CREATE TABLE Frm_FormItemAttributes (
  FormItemId CHAR(36) NOT NULL,
  Sequence INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Value LONGTEXT NULL,
  PRIMARY KEY (FormItemId, Sequence)
);
CREATE TABLE Frm_FormItemActivities (
  FormItemId CHAR(36) NOT NULL,
  ActivityId CHAR(36) NOT NULL,
  AllowRead TINYINT(1) NOT NULL DEFAULT 0,
  AllowEdit TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (FormItemId, ActivityId)
);
