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

-- Appraisal (src/Appraise, BusinessFacade.EvateSystem): an evaluation runs in a workflow instance; each step of
-- it gets a BM_Ev_Main row, with its per-target scores in BM_Ev_Detail; BM_Ev_ScoreSet is a unit's grade scale.
CREATE TABLE BM_Evaluation (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  ProcInstID CHAR(36) NULL
);
CREATE TABLE BM_Target (
  ID CHAR(36) NOT NULL PRIMARY KEY
);
CREATE TABLE BM_Ev_Main (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  EvID CHAR(36) NOT NULL,
  NodeID CHAR(36) NULL,
  ActorId CHAR(36) NULL,
  TotalPoint DECIMAL(18,2) NULL,
  Comment_ LONGTEXT NULL,
  Feedback LONGTEXT NULL,
  Follow INT NULL,
  NodeStatus INT NULL,
  Flag INT NULL,
  KEY (EvID)
);
CREATE TABLE BM_Ev_Detail (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  MainID CHAR(36) NOT NULL,
  TargetID CHAR(36) NULL,
  Point DECIMAL(18,2) NULL,
  KEY (MainID)
);
CREATE TABLE BM_Ev_ScoreSet (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  UnitID CHAR(36) NOT NULL,
  LevelText VARCHAR(100) NULL,
  LevelValue INT NULL,
  Follow INT NULL,
  KEY (UnitID)
);

-- Bills of other modules that WorkflowWebUtils updates when their workflow completes or breaks off.
-- Planning and recruitment (BusinessFacade.RCSystem)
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
-- Training (BusinessFacade.TRSystem)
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
-- Salary bills
CREATE TABLE HR_PL_WfSalaryBill (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  FState INT NULL
);
CREATE TABLE HR_PL_SalaryLayout_DefAmount (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FBillID CHAR(36) NOT NULL,
  FStatus INT NULL,
  KEY (FBillID)
);
-- Attendance (BusinessFacade.ATSSystem): a workflow bill (HR_WF_Bill) holds sub bills, whose lines are leaves,
-- trips, overtime or attendance edits; HR_ATS_EmpCalcAttend holds calculated attendance days (FStatus 2 = closed).
CREATE TABLE HR_WF_Bill (
  FBillID CHAR(36) NOT NULL PRIMARY KEY,
  FStatus INT NULL
);
CREATE TABLE HR_ATS_Holiday (
  FHolidayID CHAR(36) NOT NULL PRIMARY KEY,
  FBillID CHAR(36) NULL,
  FSubBillID CHAR(36) NULL,
  FEmpID CHAR(36) NULL,
  FLeaveDate DATETIME(3) NULL,
  FEndTime DATETIME(3) NULL,
  FIsAgree INT NULL,
  FStatus INT NULL,
  KEY (FSubBillID)
);
CREATE TABLE HR_ATS_Trip (
  FTripID CHAR(36) NOT NULL PRIMARY KEY,
  FBillID CHAR(36) NULL,
  FSubBillID CHAR(36) NULL,
  FEmpID CHAR(36) NULL,
  FTripDate DATETIME(3) NULL,
  FEndTime DATETIME(3) NULL,
  FIsAgree INT NULL,
  FStatus INT NULL,
  KEY (FSubBillID)
);
CREATE TABLE HR_ATS_OvertimeInfo (
  FOverTimeID CHAR(36) NOT NULL PRIMARY KEY,
  FBillID CHAR(36) NULL,
  FSubBillID CHAR(36) NULL,
  FEmpID CHAR(36) NULL,
  FDateTime DATETIME(3) NULL,
  FEndTime DATETIME(3) NULL,
  FIsAgree INT NULL,
  FStatus INT NULL,
  KEY (FSubBillID)
);
CREATE TABLE HR_ATS_EmpEditAttend (
  FID CHAR(36) NOT NULL PRIMARY KEY,
  FBillID CHAR(36) NULL,
  FSubBillID CHAR(36) NULL,
  FEmpID CHAR(36) NULL,
  FAttendDay DATETIME(3) NULL,
  FIsAgree INT NULL,
  FStatus INT NULL,
  KEY (FSubBillID)
);
CREATE TABLE HR_ATS_EmpCalcAttend (
  FEmpID CHAR(36) NOT NULL,
  FAttendDay DATETIME(3) NOT NULL,
  FStatus INT NULL,
  KEY (FEmpID)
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
