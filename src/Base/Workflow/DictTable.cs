/*
 * Turns an XML description of a user-defined table into a physical SQL table plus its dictionary
 * rows in HRMS_Tables, HRMS_Fields and HRMS_TableCategoryMembers, and keeps report definitions in
 * step. CreateInstance must run first: it walks the XML with a moving cursor and fills the table
 * name, system name, employee-field name, category and a list of DictField objects. Process then
 * either creates everything, when no system name was given, or alters the existing table by
 * dropping columns whose fields left the XML and adding columns for fields that have no system
 * name yet. Delete removes the report links, dictionary rows and SQL table for a given ID. New
 * table and column names are numbered one past the highest suffix found in the dictionary, the SQL
 * catalog and the t_tableDescription/t_fieldDescription tables.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Data.OleDb;
using System.Data.Common;
using System.Diagnostics;
using System.Xml;
using Kingdee.ERP.HRMS.BusinessFacade.ReportSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// DictTable is ADO.net Version of class TableDescription,is defination class of dictionary table.
    /// </summary>
    public class DictTable
    {
        //Xml segaments
        private const string NAME_ = "name";
        /// <summary>
        /// An empty system_name element is what makes Process create a new table instead of
        /// updating an existing one.
        /// </summary>
        private const string SYSTEMNAME_ = "system_name";
        /// <summary>
        /// Holds the display name of the field that becomes the EM_ID column instead of a numbered
        /// HRMS_UserField_ column; comparisons against it trim and ignore letter case.
        /// </summary>
        private const string EMNAME_ = "em_name";
        /// <summary>
        /// The inner text of each field element is handed whole to DictField.CreateInstance.
        /// </summary>
        private const string FIELD_ = "field";
        private const string FIELDDESC_ = "fielddesc";
        /// <summary>
        /// For a new table this must hold a GUID string, because InsertTableDesc passes it to new
        /// Guid.
        /// </summary>
        private const string CATEGORY_ = "categoryid";

		/// <summary>
		/// Passed to the sequence lookups and to the ID field that CreateTable appends; fields
		/// parsed from XML get their connection from DbUtils.GetConnection instead.
		/// </summary>
		private OleDbConnection __adoConn;
		/// <summary>
		/// Set Datbase Connection
		/// </summary>
		public OleDbConnection Connection
		{
			set {__adoConn = value;}
		}

        /// <summary>
        /// Dictionary GUID of the table as a string, set by InsertTableDesc for a new table and by
        /// GetTableID for an existing one, then copied into each field's TableID.
        /// </summary>
        private string __strID;
		/// <summary>
		/// ID of this table in dictionary
		/// </summary>
		public string ID
		{
			get {return __strID;}
			set {__strID = value;}
		}

        private string __strName;
		/// <summary>
		/// Name of this table
		/// </summary>
		public string Name
		{
			get {return __strName;}
			set {__strName = value;}
		}
	
        /// <summary>
        /// Physical SQL table name; empty after parsing means the table does not exist yet, and
        /// CreateTable then fills it with the generated HRMS_UserTable_ name.
        /// </summary>
        private string __strSystemName;
		/// <summary>
		/// Name of this table in sql
		/// </summary>
		public string SystemName
		{
			get {return __strSystemName;}
			set {__strSystemName = value;}
		}

        private string __strEmName;
        
        private string __strCategoryID;

        private string __strXml;

        /// <summary>
        /// Read cursor into __strXml; SplitValue starts each search here and moves it past the end
        /// tag it consumed.
        /// </summary>
        private int __lngCurrentPos;

        /// <summary>
        /// DictField objects in XML order; on the insert path CreateTable appends one extra field
        /// for the ID column.
        /// </summary>
        private ArrayList __objFields;

        /// <summary>
        /// ID of the field whose system name matches __strPrimaryKeyName, written to
        /// HRMS_Tables.PrimaryKeyID by UpdatePK.
        /// </summary>
        private string __strPrimaryKeyID;

        /// <summary>
        /// Set to "ID" only by CreateTable, so it is filled only on the insert path.
        /// </summary>
        private string __strPrimaryKeyName;

        /// <summary>
        /// Constructor
        /// </summary>
        public DictTable()
        {
        }

        /// <summary>
        /// Create New DictTable
        /// </summary>
        /// <param name="xmlString">Xml string of DictTable</param>
        public void CreateInstance(string xmlString)
        {
            __strXml = xmlString;
            // The cursor is reset so a second CreateInstance call parses its XML from the start.
            __lngCurrentPos = 0;
            // Reads move left to right from the cursor, so a tag that appears before one read
            // earlier is not found and yields an empty string.
            __strName = SplitValue(NAME_);
            __strSystemName = SplitValue(SYSTEMNAME_);
            __strEmName = SplitValue(EMNAME_);
            __strCategoryID = SplitValue(CATEGORY_);
            // A fresh list per call keeps fields from an earlier XML from piling up.
            __objFields = new ArrayList();
            InitFields();
        }

        /// <summary>
        /// Process Dictable to save in dictionary
        /// </summary>
        public void Process(string guidServerID)
        {
            if (__strName == null || __strName.Trim() == "")
            {
                throw new Exception("table name can't is empty!");
            }
            // A missing system name marks a table not yet created; passing an empty ID to the
            // duplicate check compares the name against every dictionary row.
            if (__strSystemName == null || __strSystemName == "")
            {
                if (IsExistedSameTableName(__strName, ""))
                {
                    throw new Exception("The Table:" + __strName + "aready exist!");
                }
                Insert();
            }
            else
            {
                // For an existing table the ID is resolved from the system name, which throws if
                // it is not registered; the duplicate check then excludes this table's own row, so
                // keeping the same name is accepted.
                ID = GetTableID();
                if (IsExistedSameTableName(__strName, ID))
                {
                    throw new Exception("The Table:" + __strName + "aready exist!");
                }
                Update(guidServerID);
            }
            // Runs after either path, once ID is set, and sends the table to the report layer for
            // each language code.
            SynchroReport();
        }

        /// <summary>
        /// Delete DictTable and all fields in it
        /// </summary>
        public void Delete(string tableID)
        {
            // Report entries are removed first, while the field and table rows they relate to
            // still exist.
            SynchroReportDel(tableID);

            //清除字段相关的报表信息
            string sqlTemp = "DELETE FROM PUB_ReportFieldMembers WHERE FieldID IN(SELECT ID FROM HRMS_Fields WHERE TableID=?)";
            // The subquery reads HRMS_Fields, so report members must go before those field rows
            // are deleted.
            DbUtils.RunCommand(sqlTemp, MakeIDParam(tableID));

            sqlTemp = "UPDATE HRMS_TABLES SET PrimaryKeyID=NULL WHERE ID=?";
            // Clears the table's pointer to its key field, which UpdatePK stores as a field ID,
            // before that field row is deleted.
            DbUtils.RunCommand(sqlTemp, MakeIDParam(tableID));

            sqlTemp = "DELETE FROM HRMS_Fields WHERE TableID=?";
            DbUtils.RunCommand(sqlTemp, MakeIDParam(tableID));

            sqlTemp = "DELETE FROM HRMS_TableCategoryMembers WHERE TableID=?";
            DbUtils.RunCommand(sqlTemp, MakeIDParam(tableID));

            sqlTemp = "SELECT sys_table_name FROM HRMS_Tables WHERE ID=?";
            string strSysTable;
            DataTable dtbTable;
            // The system table name is read before its HRMS_Tables row is deleted because the DROP
            // needs it; if no row matches the ID, nothing is deleted or dropped here.
            DbUtils.RunSelectCommand(sqlTemp, out dtbTable, MakeIDParam(tableID));
            for (int i = 0; i <= dtbTable.Rows.Count - 1; i++)
            {
                strSysTable = dtbTable.Rows[i]["sys_table_name"].ToString();
                sqlTemp = "DELETE FROM HRMS_Tables WHERE ID=?";
                DbUtils.RunCommand(sqlTemp, MakeIDParam(tableID));
                // A table name cannot be bound as a parameter, so the stored name is concatenated
                // into the statement.
                sqlTemp = "DROP TABLE " + strSysTable;
                DbUtils.RunCommand(sqlTemp, new IDbDataParameter[0]);
            }
             dtbTable.Clear();
             
        }

        /// <summary>
        /// Build the parameter list for a single ID value
        /// </summary>
        /// <param name="id">ID value</param>
        /// <returns>Parameter list</returns>
        private static IDbDataParameter[] MakeIDParam(string id)
        {
            // Unnamed nvarchar(50) parameter; OleDb binds parameters by position to each ?
            // placeholder, so the empty name has no effect.
            return new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",id,50)
								};
        }

        /// <summary>
        /// 与报表同步
        /// </summary>
        private void SynchroReport()
        {
            // The same table ID and category are sent for the language codes chs, cht and en in
            // turn.
            DictReport report = new DictReport();
            report.UpdateNewTable("chs", __strID, __strCategoryID, "");
            report.UpdateNewTable("cht", __strID, __strCategoryID, "");
            report.UpdateNewTable("en", __strID, __strCategoryID, "");
        }

        /// <summary>
        /// 与报表同步
        /// </summary>
        private void SynchroReportDel(string tableID)
        {
            // Mirrors SynchroReport: the table is removed from the report data for each of the
            // three language codes.
            DictReport report = new DictReport();
            report.RemoveTable("chs", tableID, "{95181B20-B4B2-4FB7-816C-2C1454A0AB6B}", "");//在数据报表表Pub_Report中的FSourceID对应的ID都是数据报表类型下的POS处理，所以此处传一个已经固定的GUID值。
            report.RemoveTable("cht", tableID, "{95181B20-B4B2-4FB7-816C-2C1454A0AB6B}", "");
            report.RemoveTable("en", tableID, "{95181B20-B4B2-4FB7-816C-2C1454A0AB6B}", "");
        }
        
        /// <summary>
        /// Insert a new DictTable
        /// </summary>
        private void Insert()
        {
            // Order matters: CreateTable assigns the SQL name and every field's SystemName and
            // appends the ID field; InsertTableDesc then writes the HRMS_Tables row and sets ID,
            // which InsertFields copies into every field.
            CreateTable();
            InsertTableDesc();
            InsertFields();
            //获取主键的GUID
            __strPrimaryKeyID = GetPrimaryKeyID();
            // GetPrimaryKeyID finds the appended field whose system name is ID; its ID replaces
            // the empty GUID stored by InsertTableDesc only when it is not blank.
            if (__strPrimaryKeyID.Trim() != "")
            {
                UpdatePK();
            }
        }

        /// <summary>
        /// Create New Table in Database
        /// </summary>
        private void CreateTable()
        {
            // Example: if the highest suffix found across the three sources is 7, GetMaxSeq
            // returns 8 and the new table is HRMS_UserTable_8.
            string strNewTableName = GetNewTableName();
            string strSql = "";
            strSql = strSql + "CREATE TABLE [" + strNewTableName + "](";
            // The key column is written here directly; its DictField is appended only after the
            // statement is built, so it is not emitted twice.
            strSql += "[ID] uniqueidentifier NOT NULL,";
            int i;
            DictField objField;
            // All fields but the last get a trailing comma; the last is written after the loop
            // with the closing parenthesis. Numbers follow list position even when a field becomes
            // EM_ID, so three fields with the employee field second give HRMS_UserField_1, EM_ID,
            // HRMS_UserField_3.
            for (i = 0; i <= __objFields.Count - 2; i++)
            {
                objField = (DictField)__objFields[i];
                strSql = strSql + GetFieldDefinition(i + 1, objField) + ",";
                // SystemName is set to match the column name GetFieldDefinition just wrote, so the
                // dictionary rows inserted later point at the real columns.
                if (objField.Name.Trim().ToUpper() == __strEmName.Trim().ToUpper())
                {
                    objField.SystemName = "EM_ID";
                }
                else
                {
                    objField.SystemName = "HRMS_UserField_" + (i + 1).ToString();
                }
            }

            // After the loop i equals Count - 1, the index of the last parsed field.
            strSql = strSql + GetFieldDefinition(i + 1, (DictField)__objFields[i]) + ")";
            objField = (DictField)__objFields[i];
            if (objField.Name.Trim().ToUpper() == __strEmName.Trim().ToUpper())
            {
                objField.SystemName = "EM_ID";
            }
            else
            {
                objField.SystemName = "HRMS_UserField_" + (i + 1).ToString();
            }

            // From here the object describes the created table: InsertTableDesc stores this name,
            // and GetPrimaryKeyID uses the key name to find the appended ID field.
            __strSystemName = strNewTableName;
            __strPrimaryKeyName = "ID";
            // This field mirrors the hard-coded [ID] column so that column also gets an
            // HRMS_Fields row.
            objField = new DictField();
            objField.AllowNull = false;
            objField.Connection = __adoConn;
            objField.DataLength = 32;
            objField.DataType = "uniqueidentifier";
            objField.InputType = "textbox";
            objField.Name = "唯一标识";
            objField.Remark = "";
            objField.Scalor = 0;
            objField.SystemName = "ID";
            __objFields.Add(objField);
            // The statement runs only after all in-memory names are assigned; if it throws, no
            // dictionary rows have been written yet.
            DbUtils.RunCommand(strSql, new IDbDataParameter[0]);
        }

        /// <summary>
        /// Get DictField seqence number
        /// </summary>
        /// <param name="seq">Seq num</param>
        /// <param name="f">DictField</param>
        /// <returns>Seq num</returns>
        private string GetFieldDefinition(int seq, DictField f)
        {
            string RetValue;
            string strTemp;
            // The employee field keeps the fixed column name EM_ID whatever its position; every
            // other field gets the numbered name for seq.
            if (f.Name.Trim().ToUpper() == __strEmName.Trim().ToUpper())
            {
                strTemp = "[EM_ID] ";
            }
            else
            {
                strTemp = "[HRMS_UserField_" + seq + "] ";
            }
            // Types match exactly: nvarchar takes DataLength, so 50 gives nvarchar(50), and
            // decimal takes DataLength and Scalor, so 18 and 2 give decimal(18,2); any other type
            // string adds no type text.
            switch (f.DataType)
            {
                case "int":
                    strTemp += f.DataType + " ";
                    break;
                case "datetime":
                    strTemp += f.DataType + " ";
                    break;
                case "bool":
                    strTemp += f.DataType + " ";
                    break;
                case "uniqueidentifier":
                    strTemp += f.DataType + " ";
                    break;
                case "nvarchar":
                    strTemp += f.DataType + "(" + f.DataLength + ") ";
                    break;
                case "decimal":
                    strTemp += f.DataType + "(" + f.DataLength + "," + f.Scalor + ") ";
                    break;
            }
            // NOT NULL is added only when AllowNull is false; otherwise no nullability clause is
            // written.
            if (!f.AllowNull)
            {
                strTemp += "NOT NULL";
            }
            RetValue = strTemp;
            return RetValue;
        }

        /// <summary>
        /// Determine whether the field can delete and rename
        /// </summary>
        /// <param name="guidServerID">Service ID</param>
        /// <param name="xmlFieldName">Field name</param>
        /// <returns>Whether the field can delete and rename</returns>
        bool IsAllowChange(string guidServerID, string xmlFieldName)
        {
            DataTable DbTable = new DataTable();
            string sql = "select IsAllowChange from Wf_serviceVariants where serviceid = ? and Name = ?";
            IDbDataParameter[] prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",guidServerID,50),
									DbUtils.MakeNVarCharInParam("",xmlFieldName,100)
								};
            DbUtils.RunSelectCommand(sql, out DbTable, prmd);
            // Returns false only when a variant row exists for this service and name and its first
            // column reads "false" in any letter case; no row means change is allowed.
            if (DbTable.Rows.Count > 0 && DbTable.Rows[0][0].ToString().ToLower() == "false")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Alert the deleted fields in the table
        /// </summary>
        /// <param name="guidServerID">Service ID</param> 
        void AlertDeletedFields(string guidServerID)
        {
            bool tag;
            DictField tableField = new DictField();
            DataTable DbTable;
            string selectSql = "select Name,sys_field_name_ from hrms_fields where TableID = ?";
            // Loads every dictionary field of this table; each one is dropped unless some check in
            // the inner loop marks it as kept.
            DbUtils.RunSelectCommand(selectSql, out DbTable, MakeIDParam(this.ID));
            // Caches list entries by index; it holds the same DictField objects as __objFields.
            Hashtable htXmlFields = new Hashtable();
            // Maps each field name to true when IsAllowChange returned false for it, so the
            // service variant query runs once per name rather than once per inner iteration.
            Hashtable htPrimaryKey = new Hashtable();
            for (int i = 0; i < DbTable.Rows.Count; i++)
            {
                tag = true;
                string tableFieldName = DbTable.Rows[i]["Name"].ToString();
                for (int j = 0; j < __objFields.Count; j++)
                {
                    #region ((xmlFields.ContainsKey(tagFldNo))
                    // The cache is filled lazily on the first outer pass and reused for later
                    // database rows.
                    if (htXmlFields.ContainsKey(j))
                        tableField = (DictField)htXmlFields[j];
                    else
                    {
                        tableField = (DictField)__objFields[j];
                        htXmlFields.Add(j, tableField);
                    }
                    #endregion
					
                    //如果是人员内码字段则不删除
					#region if (DbTable.Rows[i]["sys_field_name_"].ToString().ToUpper() == "EM_ID")
                    if (DbTable.Rows[i]["sys_field_name_"].ToString().ToUpper() == "EM_ID")
                    {
                        tag = false;
                        break;
                    }
                    #endregion
					
                    #region if (htPrimaryKey.ContainsKey(tableFieldName))
                    // A name already looked up reuses its cached answer; a true value keeps the
                    // column no matter what the XML holds.
                    if (htPrimaryKey.ContainsKey(tableFieldName))
                    {
                        if ((bool)htPrimaryKey[tableFieldName])
                        {
                            tag = false;
                            break;
                        }
                    }
                    else
                    {
                        // Example: a variant row with IsAllowChange "False" gives false here,
                        // negated to true, so the field is cached as protected and kept.
                        bool IsAllowChanged = !IsAllowChange(guidServerID, tableFieldName);
                        htPrimaryKey.Add(tableFieldName, IsAllowChanged);
                        if (IsAllowChanged == true)
                        {
                            tag = false;
                            break;
                        }
                    }
                    #endregion
					#region if (tbleFieldName.ToUpper() == xmlFields.Name.ToUpper() || DbTable.Rows[i]["sys_field_name_"].ToString().ToUpper() == "ID")
                    // A field is kept when any XML field has the same display name, ignoring
                    // letter case, or when it is the key column ID; the loop stops at the first
                    // match.
                    if (tableFieldName.ToUpper() == tableField.Name.ToUpper() || DbTable.Rows[i]["sys_field_name_"].ToString().ToUpper() == "ID")
                    {
                        tag = false;
                        break;
                    }
                    #endregion
                }
                // Still true only if no XML field matched and none of EM_ID, a protected name or
                // the ID column applied: the column is dropped from the SQL table and its
                // dictionary row removed by name.
                if (tag)
                {
                    selectSql = "ALTER TABLE " + this.__strSystemName + " DROP COLUMN " + DbTable.Rows[i]["sys_field_name_"].ToString();
                    DbUtils.RunCommand(selectSql, new IDbDataParameter[0]);
                    selectSql = "delete hrms_fields where TableID = ? and Name = ?";
                    IDbDataParameter[] prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",this.ID,50),
									DbUtils.MakeNVarCharInParam("",tableFieldName,100)
								};
                    DbUtils.RunCommand(selectSql, prmd);
                }
            }
        }


        /// <summary>
        /// Update DictTable.
        /// </summary>
        private void Update(string guidServerID)
        {
            int i;
            DictField TempField = new DictField();
            // Process already set ID the same way; repeating the lookup makes Update depend only
            // on the system name.
            ID = GetTableID();
            string strSql;
            i = 0;
            //删除在数据库中存在，但在Xml文件中已经被删除的字段
            AlertDeletedFields(guidServerID);
            //添加新增的字段
            for (i = 0; i <= __objFields.Count - 1; i++)
            {

                TempField = (DictField)__objFields[i];
                // A blank SystemName marks a field with no column yet; fields that already carry a
                // system name are left as they are, type included.
                if (TempField.SystemName.Trim() == "")
                {
                    if (TempField.Name.Trim().ToUpper() == __strEmName.Trim().ToUpper())
                    {
                        string strTmp;
                        // Checks whether this table already has an EM_ID column in the dictionary;
                        // if it does, the employee field gets a numbered name instead so no second
                        // EM_ID column is added.
                        strTmp = "select * from HRMS_Tables a inner join HRMS_Fields b on a.id =b.tableid  where a.sys_table_name = ? and b.sys_field_name_='EM_ID' ";
                        DataTable dt;
                        IDbDataParameter[] prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",__strSystemName,50)
								};
                        DbUtils.RunSelectCommand(strTmp, out dt, prmd);
                        string EM_ID_NAME;
                        EM_ID_NAME = "EM_ID";
                        if (dt.Rows.Count > 0)
                        {
                            EM_ID_NAME = GetValidFieldName();
                        }
                        TempField.SystemName = EM_ID_NAME;
                    }
                    else
                    {
                        // GetValidFieldName returns one past the highest suffix used for this
                        // table in any of its three sources.
                        TempField.SystemName = GetValidFieldName();
                    }
                    // Type text follows the same rules as GetFieldDefinition, but this statement
                    // adds no NOT NULL clause.
                    strSql = "ALTER TABLE " + __strSystemName + " ADD " + TempField.SystemName + " ";
                    switch (TempField.DataType)
                    {
                        case "int":
                            strSql += TempField.DataType + " ";
                            break;
                        case "datetime":
                            strSql += TempField.DataType + " ";
                            break;
                        case "bool":
                            strSql += TempField.DataType + " ";
                            break;
                        case "uniqueidentifier":
                            strSql += TempField.DataType + " ";
                            break;
                        case "nvarchar":
                            strSql += TempField.DataType + "(" + TempField.DataLength + ") ";
                            break;
                        case "decimal":
                            strSql += TempField.DataType + "(" + TempField.DataLength + "," + TempField.Scalor + ") ";
                            break;
                    }
                    DbUtils.RunCommand(strSql, new IDbDataParameter[0]);
                    // The column exists before the dictionary row is written, and the row is
                    // linked to the table through ID.
                    TempField.TableID = ID;
                    TempField.Insert();
                }
            }
            // {0} becomes the name column for the current UI culture: zh-CHS writes Name, zh-CHT
            // writes Name_CHT, en writes Name_EN; Description always receives the name as well.
            strSql = "UPDATE HRMS_Tables SET {0}=?,Description=? WHERE ID=?";
            switch (HRResource.GetCultureInfo().Name)
            {
                case "zh-CHS":
                    strSql = string.Format(strSql, "Name");
                    break;
                case "zh-CHT":
                    strSql = string.Format(strSql, "Name_CHT");
                    break;
                case "en":
                    strSql = string.Format(strSql, "Name_EN");
                    break;
            }
            IDbDataParameter[] prmdUpdate = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",__strName,100),
									DbUtils.MakeNVarCharInParam("",__strName,500),
									DbUtils.MakeNVarCharInParam("",ID,50)
								};
            DbUtils.RunCommand(strSql, prmdUpdate);
        }

        /// <summary>
        /// Add Xml field to Database
        /// </summary>
        private void InsertFields()
        {
            DictField objField = new DictField();
            // Every field, including the ID field appended by CreateTable, gets the new table's ID
            // before its Insert runs, so InsertTableDesc must already have set ID.
            for (int i = 0; i <= __objFields.Count - 1; i++)
            {
                objField = (DictField)__objFields[i];
                objField.TableID = ID;
                objField.Insert();
            }
        }

        /// <summary>
        /// Get Primary key
        /// </summary>
        /// <returns>Primary key</returns>
        private string GetPrimaryKeyID()
        {
            string RetValue;
            DictField objField = new DictField();
            // The loop stops at the first field whose SystemName equals the key name and returns
            // that field's ID; a blank key name returns an empty string.
            if (__strPrimaryKeyName.Trim() != "")
            {
                for (int i = 0; i <= __objFields.Count - 1; i++)
                {
                    objField = (DictField)__objFields[i];
                    if (objField.SystemName == __strPrimaryKeyName)
                    {
                        break; 
                    }
                }//for
                RetValue = objField.ID;
            }//if
            else
            {
                RetValue = "";
            }
            return RetValue;
        }

        /// <summary>
        /// Insert table
        /// </summary>
        private void InsertTableDesc()
        {
            // The GUID is made locally so the same value serves the table row and the category
            // link without reading it back.
            Guid objGuid = Guid.NewGuid();
            ID = objGuid.ToString();
            // The same name goes into Name, Name_CHT, Name_EN and Description; the other columns
            // take the fixed literals, and PrimaryKeyID starts as the empty GUID until UpdatePK
            // replaces it.
            string strSql = "INSERT HRMS_Tables(ID,Name,Name_CHT,Name_EN,sys_table_name,Description,Built_in,PrimaryKeyID,IsView,IsAllowAddNew,IsAllowEditField,IsEditOption,ViewStatus,IsLocked,TableType) VALUES (?,?,?,?,?,?,1,?,0,0,0,0,0,1,2)";
            IDbDataParameter[] prmd = new IDbDataParameter[7];
            prmd[0] = DbUtils.MakeGuidInParam("", objGuid);
            prmd[1] = DbUtils.MakeNVarCharInParam("", __strName, 50);
            prmd[2] = DbUtils.MakeNVarCharInParam("", __strName, 100);
            prmd[3] = DbUtils.MakeNVarCharInParam("", __strName, 100);
            prmd[4] = DbUtils.MakeNVarCharInParam("", __strSystemName, 50);
            prmd[5] = DbUtils.MakeNVarCharInParam("", __strName, 500);
            prmd[6] = DbUtils.MakeGuidInParam("", Guid.Empty);
            DbUtils.RunCommand(strSql, prmd);
            if (__strCategoryID == null || __strCategoryID == "")
            {
                throw new Exception("__strCategoryID is null!");
            }

            // Links the new table to its category; new Guid throws FormatException if the category
            // text is not a GUID.
            strSql = "INSERT HRMS_TableCategoryMembers(TableID,CategoryID) VALUES (?,?)";
            IDbDataParameter[] prmd2 = new IDbDataParameter[]{
									DbUtils.MakeGuidInParam("",objGuid),
									DbUtils.MakeGuidInParam("",new Guid(__strCategoryID))
								};
            DbUtils.RunCommand(strSql, prmd2);
        }

        /// <summary>
        /// Update primary key for table
        /// </summary>
        private void UpdatePK()
        {
            string strSql;
            // Runs only after InsertFields, because the key ID belongs to a field row written
            // there.
            strSql = "UPDATE HRMS_Tables SET PrimaryKeyID=? WHERE ID=?";
            IDbDataParameter[] prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",__strPrimaryKeyID,50),
									DbUtils.MakeNVarCharInParam("",ID,50)
								};
            DbUtils.RunCommand(strSql, prmd);
        }

        /// <summary>
        /// Split with key
        /// </summary>
        /// <param name="splitKey">key</param>
        /// <returns>String</returns>
        private string SplitValue(string splitKey)
        {
            string RetValue;
            string strKeyBegin = "<" + splitKey + ">";
            string strKeyEnd = "</" + splitKey + ">";
            // Example: with "<name>Pay</name>" and cursor 0, the start tag is found at 0 and
            // lngBeginPos is 6; the end tag is at 9, the cursor moves to 16 and "Pay" is returned.
            int lngBeginPos = __strXml.IndexOf(strKeyBegin, __lngCurrentPos) + strKeyBegin.Length;
            // When the start tag is missing, IndexOf returns -1 and lngBeginPos becomes the tag
            // length minus one, which fails this test, so "" is returned and the cursor stays put.
            if (lngBeginPos >= __lngCurrentPos + strKeyBegin.Length)
            {
                __lngCurrentPos = lngBeginPos;
                // A start tag without a matching end tag gives -1 here, and the Substring below
                // then throws ArgumentOutOfRangeException.
                int lngEndPos = __strXml.IndexOf(strKeyEnd, __lngCurrentPos);
                __lngCurrentPos = lngEndPos + strKeyEnd.Length;
                RetValue = __strXml.Substring(lngBeginPos, lngEndPos - lngBeginPos);
            }
            else    
            {   
                RetValue = "";
            }
            return RetValue;
        }

        /// <summary>
        /// Split Xml to fields
        /// </summary>
        private void InitFields()
        {
            // The do-while turns the first field text into a DictField even when it is empty; the
            // loop ends when the next read returns blank or whitespace.
            string strField = SplitValue(FIELD_);
            do
            {
                DictField objField = new DictField();
                // Each field gets its own connection from DbUtils rather than __adoConn.
                objField.Connection = DbUtils.GetConnection();
                objField.CreateInstance(strField);
                __objFields.Add(objField);
                strField = SplitValue(FIELD_);
            } while (strField.Trim() != "");
        }

        //--修改以下3个过程，因为在表表时应该判断自定义表，自定义字段的名称与
        //--放荡数据库中the"View_Table.vdb"相应的t_TableDiscrption中的FtableName,目的
        //--是在导入放荡数据库的表时，发生名称冲突时，自动获取一个不冲突的名字

        /// <summary>
        /// Get New Table Name
        /// </summary>
        /// <returns>New Table Name</returns>
        private string GetNewTableName()
        {
            // GetMaxValidTableSeq already adds one, so its result is used as is.
            return "HRMS_UserTable_" + GetMaxValidTableSeq(__adoConn);
        }

        /// <summary>
        /// Get New table field name
        /// </summary>
        /// <returns>New Table Name</returns>
        private string GetValidFieldName()
        {
            int MaxNumOfSeek;

            // Each query is limited to this table's columns. Example: suffixes up to 4 in
            // HRMS_Fields give 5, up to 6 in syscolumns give 7, none in t_fieldDescription give 1,
            // so the name is HRMS_UserField_7.
            int MaxNumInHrmsFields = GetMaxSeq(__adoConn, "sys_field_name_", "HRMS_UserField_", "HRMS_Fields", false, "tableid=(select id from hrms_tables where sys_table_name=?)", DbUtils.MakeNVarCharInParam("", __strSystemName, 50));
            //--跟SQL数据库系统表比较
            int MaxNumInSQLSystable = GetMaxSeq(__adoConn, "name", "HRMS_UserField_", "syscolumns", false, "id=(select id from sysobjects where name  =?)", DbUtils.MakeNVarCharInParam("", __strSystemName, 50));
            //--跟放荡考勤的表比较
            MaxNumOfSeek = GetMaxSeq(__adoConn, "FFieldName", "HRMS_UserField_", "t_fieldDescription", false, "FTableID =(select FTableID from t_tableDescription where FTableName=? )", DbUtils.MakeNVarCharInParam("", __strSystemName, 50));
            int MaxNum;
            if (MaxNumInHrmsFields > MaxNumInSQLSystable)
                MaxNum = MaxNumInHrmsFields;
            else
                MaxNum = MaxNumInSQLSystable;
            if (MaxNum < MaxNumOfSeek)
                MaxNum = MaxNumOfSeek;
            return "HRMS_UserField_" + MaxNum;
        }

        /// <summary>
        /// Get seq number
        /// </summary>
        /// <param name="cn">Database connection</param>
        /// <param name="seekField">filter field</param>
        /// <param name="seekKey">filter string</param>
        /// <param name="seekTable">table name</param>
        /// <param name="objectSystems">objectSystems</param>
        /// <param name="whereString">whereString</param>
        /// <param name="whereParams">parameters of whereString</param>
        /// <returns>The seq num</returns>
        private int GetMaxSeq(OleDbConnection cn, string seekField, string seekKey, string seekTable, bool objectSystems, string whereString, params IDbDataParameter[] whereParams)
        {
            int RetValue;
            int tmp;
            int tmpValue;
            string strSql;
            string strTable, strNumberStr;
            DataTable dtbTable;
            int i;
            // The prefix is matched with LIKE; whereString is appended with AND and its ?
            // placeholders are bound from whereParams by position.
            strSql = "SELECT " + seekField + " FROM " + seekTable + " WHERE " + seekField + " LIKE '" + seekKey + "%'";
            // xtype='U' limits a sysobjects search to user tables.
            if (objectSystems)
            {
                strSql = strSql + " AND xtype='U'";
            }
            if (whereString.Trim() != "")
            {
                strSql = strSql + " AND " + whereString;
            }
            DbUtils.RunSelectCommand(strSql, out dtbTable, whereParams);
            tmpValue = 0;
            for (i = 0; i <= dtbTable.Rows.Count - 1; i++)
            {
                strTable = dtbTable.Rows[i][seekField].ToString();
                // The numeric part is whatever follows the prefix.
                strNumberStr = strTable.Substring(seekKey.Length);
                // A non-numeric suffix makes Convert.ToInt32 throw inside the try and the row is
                // skipped; negative values fail the test and are skipped too.
                try
                {
                    if (Convert.ToInt32(strNumberStr) >= 0)
                    {
                        tmp = Convert.ToInt32(strNumberStr);
                        if (tmp > tmpValue)
                        {
                            tmpValue = tmp;
                        }
                    }
                }
                catch
                {
                }
            }
            dtbTable.Clear();
            
            // Example: rows HRMS_UserTable_3, HRMS_UserTable_12 and HRMS_UserTable_abc give a
            // maximum of 12 and a result of 13; no rows give 1.
            RetValue = tmpValue + 1;
            return RetValue;
        }

        /// <summary>
        /// Get a numeric number from three sources
        /// </summary>
        /// <param name="cn">Database Connection</param>
        /// <returns>Numeric number</returns>
        private int GetMaxValidTableSeq(OleDbConnection cn)
        {
            int RetValue;
            int maxTableDescriptionSeq;
            int maxHrmsTablesSeq, maxSysObjectsSeq;
            // Each source already returns its own maximum plus one. Example: results 5, 9 and 1
            // pick 9, so the next table is numbered 9.
            maxHrmsTablesSeq = GetMaxSeq(cn, "sys_table_name", "HRMS_UserTable_", "HRMS_Tables", false, "");
            maxSysObjectsSeq = GetMaxSeq(cn, "name", "HRMS_UserTable_", "sysobjects", true, "");
            //--前面的序号如果已经改变了的时候，仍然可以保证以前使用过的序号不被覆盖
            //--(引入放荡数据库的表后，可能会出表名不尽规范，从而导致修改工资表时出问题)
            //--如果修改了表名，在导入历史料据时将会出现表名不匹配的问题
			//--放荡表名称
			maxTableDescriptionSeq = GetMaxSeq(cn, "FTableName", "HRMS_UserTable_", "t_tableDescription", false, "");
            //----对于自定义表与离线数据库表来说，这个名字被选定就不能再修改
            if (maxHrmsTablesSeq > maxSysObjectsSeq)
                RetValue = maxHrmsTablesSeq;
            else
                RetValue = maxSysObjectsSeq;
			//----再比较放荡表与通常自定义表的名称1
			if(RetValue<maxTableDescriptionSeq) RetValue = maxTableDescriptionSeq;
            return RetValue;
        }

        /// <summary>
        /// Get table id by SystemName
        /// </summary>
        /// <returns>Table ID</returns>
        private string GetTableID()
        {
            string RetValue;
            string strSql;
            DataTable dtbResult;
            // Only the first matching row is used; a system name missing from the dictionary
            // throws.
            strSql = "SELECT ID FROM HRMS_Tables WHERE sys_table_name =?";
            IDbDataParameter[] prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",__strSystemName,50)
								};
            DbUtils.RunSelectCommand(strSql, out dtbResult, prmd);
            if (dtbResult.Rows.Count > 0)
            {
                RetValue = dtbResult.Rows[0]["ID"].ToString();
            }
            else    
            {   
                throw new Exception("The Table:" + __strSystemName + "is not founded in dictionary!");
            }
            dtbResult.Clear();
            return RetValue;
        }

        /// <summary>
        /// Get table class by id
        /// </summary>
        /// <returns>Table Class</returns>
        private string GetClassByCategoryID()
        {
            string RetValue;
            string strSql;
            // Returns an empty string when no category row matches __strCategoryID.
            strSql = "SELECT Class FROM HRMS_TableCategories WHERE ID=?";
            DataTable dtbCategory;
            DbUtils.RunSelectCommand(strSql, out dtbCategory, MakeIDParam(__strCategoryID));
            if (dtbCategory.Rows.Count > 0)
            {
                RetValue = dtbCategory.Rows[0]["Class"].ToString();
            }
            else    
            {   
                RetValue = "";
            }
            dtbCategory.Clear();
            return RetValue;
        }

        /// <summary>
        /// Determine whether table name is existed
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="tableID">table id</param>
        /// <returns>full = existed</returns>
        private bool IsExistedSameTableName(string tableName, string tableID)
        {
            bool RetValue;
            string strSql = "SELECT COUNT(*) AS CNT FROM HRMS_Tables WHERE Name = ?";
            IDbDataParameter[] prmd;
            // A non-blank tableID excludes that row, so a table renamed to its own current name is
            // not counted as a clash.
            if (tableID.Trim() != "")
            {
                strSql = strSql + " AND ID <> ?";
                prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",tableName,50),
									DbUtils.MakeNVarCharInParam("",tableID,50)
								};
            }
            else
            {
                prmd = new IDbDataParameter[]{
									DbUtils.MakeNVarCharInParam("",tableName,50)
								};
            }
            DataTable dtbResult;
            DbUtils.RunSelectCommand(strSql, out dtbResult, prmd);
            if (dtbResult.Rows.Count > 0)
            {
                // COUNT(*) always yields one row; any count above zero means another table already
                // uses this name.
                RetValue = (int.Parse(dtbResult.Rows[0][0].ToString()) > 0);

            }
            else
            {
                dtbResult.Clear();
                return false;
            }
            dtbResult.Clear();
            return RetValue;
        }
    }
}
