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
