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
