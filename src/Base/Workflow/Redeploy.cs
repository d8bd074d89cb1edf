/*
 * Loads one redeployment record into an object, lets callers change it through properties, and
 * writes it back through RedeployDB.Instance. An instance is filled either from a row fetched by
 * ID or from a DataRow the caller supplies. Initialize copies each column into a field, and CopyTo
 * writes the fields back into a row under the same column names. Save and SaveWithTrans choose
 * between insert and update using _isNullInstance, which only the parameterless constructor sets
 * to true. Delete removes the stored record by ID inside a transaction. The static Exist overloads
 * and IsLost query the database without touching any instance.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.Erp.Base.Workflow;
using System.EnterpriseServices;
namespace Kingdee.ERP.HRMS.Base.Workflow
{	
	/// <summary>
	/// After loading or inserting, an instance keeps a reference to its backing row, so later
	/// updates go through that row's DataTable rather than a fresh query.
	/// </summary>
	public class Redeploy
	{
		/// <summary>
		/// The row this object was loaded from, or the row DoInsert added. DoUpdate overwrites it
		/// in place, so it must still belong to a table when Save runs.
		/// </summary>
		private System.Data.DataRow _valueCache;
		/// <summary>
		/// True only after the parameterless constructor and until DoInsert finishes. It is the
		/// only switch between insert and update in Save and SaveWithTrans.
		/// </summary>
		private bool _isNullInstance;
		private System.Guid _a_PositionPropertyID;
		private System.Guid _a_JobID;
		private System.Guid _redeployID;
		private System.Guid _b_PositionPropertyID;
		private System.Guid _b_JobGradeID;
		private System.Guid _a_JobGradeID;
		private System.Guid _b_JobID;
		private System.Guid _a_PositionID;
		private System.Guid _a_JobLevelID;
		private System.Guid _processInsID;
		private System.Guid _b_PositionID;
		private System.Guid _b_JobLevelID;
		private System.Guid _a_OrgUnitID;
		private System.Guid _id;
		private System.Guid _em_id;
		private System.Guid _b_OrgUnitID;
		private string _a_OrgUnitCode = null;
		private string _b_PositionPropertyName = null;
		private string _a_PositionPropertyName = null;
		private string _b_JobName = null;
		private string _a_JobName = null;
		private string _b_OrgUnitCode = null;
		private string _reason = null;
		private string _b_JobGradeName = null;
		private string _a_JobGradeName = null;
		private string _a_JobLevelName = null;
		private string _a_TitleID = null;
		private string _a_TitleName = null;
		private string _b_TitleName = null;
		private string _a_OrgUnitName = null;
		private string _a_PositionName = null;
		private string _b_PositionName = null;
		private string _b_JobLevelName = null;
		private string _b_TitleID = null;
		private string _employeeName = null;
		private string _redeployType = null;
		private string _b_OrgUnitName = null;
		private float _b_Salary;
		private float _a_Salary;
		private int _isValidStatus;
		private int _disposeState;
		private System.DateTime _inJobLevelDate;
		private System.DateTime _a_EnterCompanyDate;
		private System.DateTime _a_EnterDepartmentDate;
		private System.DateTime _inJobDate;
		private System.DateTime _redeployDate;
		private System.DateTime _applicationDate;
		private System.DateTime _approveDate;
		/// <summary>
		/// Starts an unsaved record: every Guid field is Guid.Empty, every string is null, and
		/// every date is DateTime.MinValue until the properties are set.
		/// </summary>
		public Redeploy ()
		{ 
			this._isNullInstance = true;
		}
		
		/// <summary>
		/// Loads the record whose ID matches and throws when none exists, so a successful
		/// construction always has a cached row to update.
		/// </summary>
		public Redeploy (System.Guid id)
		{ 
			this._isNullInstance = false;
			Initialize(id);
		}
		
		/// <summary>
		/// Uses the caller's row as the cache without copying it. Later saves therefore write into
		/// that same row and hand its whole table to RedeployDB.Instance.Save.
		/// </summary>
		public Redeploy(System.Data.DataRow row)
		{ 
			this._isNullInstance = false;
			this._valueCache = row;
			Initialize(row);
		}

		/// <summary>
		/// Fetches by ID and keeps only the first returned row. Any further rows in the table are
		/// ignored.
		/// </summary>
		private void Initialize(System.Guid id)
		{
			System.Data.DataTable table = RedeployDB.Instance.GetEntityData(id.ToString());
			// An empty result is reported as ArgumentNullException, not as a not-found error.
			// Callers catching a specific exception type must match this.
			if (table.Rows.Count == 0) throw new System.ArgumentNullException();
			this._valueCache = table.Rows[0];
			Initialize(this._valueCache);
		}

		/// <summary>
		/// Reads every column by name into its field. The row must contain all of these columns, or
		/// the indexer throws before the object is fully filled.
		/// </summary>
		private void Initialize(System.Data.DataRow row)
		{
			// Column names do not always match property names: FA_/FB_ position property columns,
			// RedployType and RedployDate, FDisposeState and FInJobLevelDate. CopyTo must use
			// exactly the same names for a load-then-save round trip to hit the same columns.
			this._a_PositionPropertyID = DbUtils.GetGuidValue(row[ "FA_PositionPropertyID" ]);
			this._a_JobID = DbUtils.GetGuidValue(row[ "A_JobID" ]);
			this._redeployID = DbUtils.GetGuidValue(row[ "RedeployID" ]);
			this._b_PositionPropertyID = DbUtils.GetGuidValue(row[ "FB_PositionPropertyID" ]);
			this._b_JobGradeID = DbUtils.GetGuidValue(row[ "B_JobGradeID" ]);
			this._a_JobGradeID = DbUtils.GetGuidValue(row[ "A_JobGradeID" ]);
			this._b_JobID = DbUtils.GetGuidValue(row[ "B_JobID" ]);
			this._a_PositionID = DbUtils.GetGuidValue(row[ "A_PositionID" ]);
			this._a_JobLevelID = DbUtils.GetGuidValue(row[ "A_JobLevelID" ]);
			this._processInsID = DbUtils.GetGuidValue(row[ "ProcessInsID" ]);
			this._b_PositionID = DbUtils.GetGuidValue(row[ "B_PositionID" ]);
			this._b_JobLevelID = DbUtils.GetGuidValue(row[ "B_JobLevelID" ]);
			this._a_OrgUnitID = DbUtils.GetGuidValue(row[ "A_OrgUnitID" ]);
			this._id = DbUtils.GetGuidValue(row[ "ID" ]);
			this._em_id = DbUtils.GetGuidValue(row[ "EM_ID" ]);
			this._b_OrgUnitID = DbUtils.GetGuidValue(row[ "B_OrgUnitID" ]);
			this._a_OrgUnitCode = DbUtils.GetStringValue(row[ "A_OrgUnitCode" ]);
			this._b_PositionPropertyName = DbUtils.GetStringValue(row[ "FB_PositionPropertyName" ]);
			this._a_PositionPropertyName = DbUtils.GetStringValue(row[ "FA_PositionPropertyName" ]);
			this._b_JobName = DbUtils.GetStringValue(row[ "B_JobName" ]);
			this._a_JobName = DbUtils.GetStringValue(row[ "A_JobName" ]);
			this._b_OrgUnitCode = DbUtils.GetStringValue(row[ "B_OrgUnitCode" ]);
			this._reason = DbUtils.GetStringValue(row[ "Reason" ]);
			this._b_JobGradeName = DbUtils.GetStringValue(row[ "B_JobGradeName" ]);
			this._a_JobGradeName = DbUtils.GetStringValue(row[ "A_JobGradeName" ]);
			this._a_JobLevelName = DbUtils.GetStringValue(row[ "A_JobLevelName" ]);
			this._a_TitleID = DbUtils.GetStringValue(row[ "A_TitleID" ]);
			this._a_TitleName = DbUtils.GetStringValue(row[ "A_TitleName" ]);
			this._b_TitleName = DbUtils.GetStringValue(row[ "B_TitleName" ]);
			this._a_OrgUnitName = DbUtils.GetStringValue(row[ "A_OrgUnitName" ]);
			this._a_PositionName = DbUtils.GetStringValue(row[ "A_PositionName" ]);
			this._b_PositionName = DbUtils.GetStringValue(row[ "B_PositionName" ]);
			this._b_JobLevelName = DbUtils.GetStringValue(row[ "B_JobLevelName" ]);
			this._b_TitleID = DbUtils.GetStringValue(row[ "B_TitleID" ]);
			this._employeeName = DbUtils.GetStringValue(row[ "EmployeeName" ]);
			// The RedeployType property is read from the column spelled RedployType.
			this._redeployType = DbUtils.GetStringValue(row[ "RedployType" ]);
			this._b_OrgUnitName = DbUtils.GetStringValue(row[ "B_OrgUnitName" ]);
			// A DBNull salary is passed to GetFloatValue as is. Any other value is first turned
			// into its string form, so a stored 1234.5 reaches GetFloatValue as "1234.5".
			if(row["B_Salary"] is System.DBNull)
			{
				this._b_Salary = DbUtils.GetFloatValue(row[ "B_Salary" ]);
			}else
			{
				this._b_Salary = DbUtils.GetFloatValue(row[ "B_Salary" ].ToString());
			}
			if(row["A_Salary"] is System.DBNull)
			{
				this._a_Salary = DbUtils.GetFloatValue(row[ "A_Salary" ]);
			}else
			{
				this._a_Salary = DbUtils.GetFloatValue(row[ "A_Salary" ].ToString());
			}
			// Both status columns are read as plain integers. Their values carry no meaning that
			// this class checks.
			this._isValidStatus = DbUtils.GetInt32Value(row[ "IsValidStatus" ]);
			this._disposeState = DbUtils.GetInt32Value(row[ "FDisposeState" ]);
			// The dates are converted by DbUtils.GetDateTimeValue. What an empty column becomes is
			// decided there, not here.
			this._inJobLevelDate = DbUtils.GetDateTimeValue(row[ "FInJobLevelDate" ]);
			this._a_EnterCompanyDate = DbUtils.GetDateTimeValue(row[ "A_EnterCompanyDate" ]);
			this._a_EnterDepartmentDate = DbUtils.GetDateTimeValue(row[ "A_EnterDepartmentDate" ]);
			this._inJobDate = DbUtils.GetDateTimeValue(row[ "InJobDate" ]);
			this._redeployDate = DbUtils.GetDateTimeValue(row[ "RedployDate" ]);
			this._applicationDate = DbUtils.GetDateTimeValue(row[ "ApplicationDate" ]);
			this._approveDate = DbUtils.GetDateTimeValue(row[ "ApproveDate" ]);
		}

		/// <summary>
		/// The setters only change fields. Nothing reaches the database until Save, SaveWithTrans
		/// or Delete runs, and a setter does not touch the cached row until CopyTo copies all
		/// fields at once.
		/// </summary>
		public System.Guid A_PositionPropertyID
		{
			get { return _a_PositionPropertyID; }
			set { _a_PositionPropertyID = value; }
		}
		public System.Guid A_JobID
		{
			get { return _a_JobID; }
			set { _a_JobID = value; }
		}
		public System.Guid RedeployID
		{
			get { return _redeployID; }
			set { _redeployID = value; }
		}
		public System.Guid B_PositionPropertyID
		{
			get { return _b_PositionPropertyID; }
			set { _b_PositionPropertyID = value; }
		}
		public System.Guid B_JobGradeID
		{
			get { return _b_JobGradeID; }
			set { _b_JobGradeID = value; }
		}
		public System.Guid A_JobGradeID
		{
			get { return _a_JobGradeID; }
			set { _a_JobGradeID = value; }
		}
		public System.Guid B_JobID
		{
			get { return _b_JobID; }
			set { _b_JobID = value; }
		}
		public System.Guid A_PositionID
		{
			get { return _a_PositionID; }
			set { _a_PositionID = value; }
		}
		public System.Guid A_JobLevelID
		{
			get { return _a_JobLevelID; }
			set { _a_JobLevelID = value; }
		}
		public System.Guid ProcessInsID
		{
			get { return _processInsID; }
			set { _processInsID = value; }
		}
		public System.Guid B_PositionID
		{
			get { return _b_PositionID; }
			set { _b_PositionID = value; }
		}
		public System.Guid B_JobLevelID
		{
			get { return _b_JobLevelID; }
			set { _b_JobLevelID = value; }
		}
		public System.Guid A_OrgUnitID
		{
			get { return _a_OrgUnitID; }
			set { _a_OrgUnitID = value; }
		}
		/// <summary>
		/// ID is written back by CopyTo and is the key DoDelete passes to
		/// RedeployDB.Instance.Delete, so changing it redirects a later Delete.
		/// </summary>
		public System.Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}
		public System.Guid EM_ID
		{
			get { return _em_id; }
			set { _em_id = value; }
		}
		public System.Guid B_OrgUnitID
		{
			get { return _b_OrgUnitID; }
			set { _b_OrgUnitID = value; }
		}
		public string A_OrgUnitCode
		{
			get { return _a_OrgUnitCode; }
			set { _a_OrgUnitCode = value; }
		}
		public string B_PositionPropertyName
		{
			get { return _b_PositionPropertyName; }
			set { _b_PositionPropertyName = value; }
		}
		public string A_PositionPropertyName
		{
			get { return _a_PositionPropertyName; }
			set { _a_PositionPropertyName = value; }
		}
		public string B_JobName
		{
			get { return _b_JobName; }
			set { _b_JobName = value; }
		}
		public string A_JobName
		{
			get { return _a_JobName; }
			set { _a_JobName = value; }
		}
		public string B_OrgUnitCode
		{
			get { return _b_OrgUnitCode; }
			set { _b_OrgUnitCode = value; }
		}
		public string Reason
		{
			get { return _reason; }
			set { _reason = value; }
		}
		public string B_JobGradeName
		{
			get { return _b_JobGradeName; }
			set { _b_JobGradeName = value; }
		}
		public string A_JobGradeName
		{
			get { return _a_JobGradeName; }
			set { _a_JobGradeName = value; }
		}
		public string A_JobLevelName
		{
			get { return _a_JobLevelName; }
			set { _a_JobLevelName = value; }
		}
		public string A_TitleID
		{
			get { return _a_TitleID; }
			set { _a_TitleID = value; }
		}
		public string A_TitleName
		{
			get { return _a_TitleName; }
			set { _a_TitleName = value; }
		}
		public string B_TitleName
		{
			get { return _b_TitleName; }
			set { _b_TitleName = value; }
		}
		public string A_OrgUnitName
		{
			get { return _a_OrgUnitName; }
			set { _a_OrgUnitName = value; }
		}
		public string A_PositionName
		{
			get { return _a_PositionName; }
			set { _a_PositionName = value; }
		}
		public string B_PositionName
		{
			get { return _b_PositionName; }
			set { _b_PositionName = value; }
		}
		public string B_JobLevelName
		{
			get { return _b_JobLevelName; }
			set { _b_JobLevelName = value; }
		}
		public string B_TitleID
		{
			get { return _b_TitleID; }
			set { _b_TitleID = value; }
		}
		public string EmployeeName
		{
			get { return _employeeName; }
			set { _employeeName = value; }
		}
		public string RedeployType
		{
			get { return _redeployType; }
			set { _redeployType = value; }
		}
		public string B_OrgUnitName
		{
			get { return _b_OrgUnitName; }
			set { _b_OrgUnitName = value; }
		}
		public float B_Salary
		{
			get { return _b_Salary; }
			set { _b_Salary = value; }
		}
		public float A_Salary
		{
			get { return _a_Salary; }
			set { _a_Salary = value; }
		}
		public int IsValidStatus
		{
			get { return _isValidStatus; }
			set { _isValidStatus = value; }
		}
		public int DisposeState
		{
			get { return _disposeState; }
			set { _disposeState = value; }
		}
		public System.DateTime InJobLevelDate
		{
			get { return _inJobLevelDate; }
			set { _inJobLevelDate = value; }
		}
		public System.DateTime A_EnterCompanyDate
		{
			get { return _a_EnterCompanyDate; }
			set { _a_EnterCompanyDate = value; }
		}
		public System.DateTime A_EnterDepartmentDate
		{
			get { return _a_EnterDepartmentDate; }
			set { _a_EnterDepartmentDate = value; }
		}
		public System.DateTime InJobDate
		{
			get { return _inJobDate; }
			set { _inJobDate = value; }
		}
		public System.DateTime RedeployDate
		{
			get { return _redeployDate; }
			set { _redeployDate = value; }
		}
		public System.DateTime ApplicationDate
		{
			get { return _applicationDate; }
			set { _applicationDate = value; }
		}
		public System.DateTime ApproveDate
		{
			get { return _approveDate; }
			set { _approveDate = value; }
		}
		/// <summary>
		/// 保存（新增或修改）数据
		/// </summary>
		public void Save( )
		{
			// Runs in whatever transaction context the caller already has. Use SaveWithTrans for
			// its own transaction.
			if (this._isNullInstance)
			{
				DoInsert();
			}
			else
			{
				DoUpdate();
			}
		}

		/// <summary>
		/// 保存（新增或修改）数据
		/// </summary>
		public void SaveWithTrans( )
		{
			// Picks the same insert or update as Save, but runs it through RunInTransaction's
			// delegate so the database write happens inside that wrapper.
			RunInTransaction trans = new RunInTransaction();
			RunInTransactionDelegate tranDelegate;
			if (this._isNullInstance) 
			{ 
				tranDelegate = new RunInTransactionDelegate(this.DoInsert);
			}
			else
			{
				tranDelegate = new RunInTransactionDelegate(this.DoUpdate);
			}
			trans.Run(tranDelegate);
			// Dispose is reached only when Run returns normally.
			trans.Dispose();
		}
		/// <summary>
		/// 删除此数据
		/// </summary>
		public void Delete()
		{
			// Deletes by the current ID property value, whether or not this instance was ever
			// loaded or inserted. The cached row and _isNullInstance are left unchanged.
			RunInTransaction trans = new RunInTransaction();
			RunInTransactionDelegate tranDelegate = new RunInTransactionDelegate(this.DoDelete);
			trans.Run(tranDelegate);
			trans.Dispose();
		}

		/// <summary>
		/// 存在指定的字段内容的数据
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="fieldValue"></param>
		/// <returns>若不存在指定的字段内容的数据，则返回false, 否则返回true</returns>
		public static bool Exist(string fieldName,string fieldValue)
		{
			// Passes straight to RedeployDB.Instance.Exist, which builds the lookup from the field
			// name and value.
			return RedeployDB.Instance.Exist(fieldName,fieldValue);
		}

		/// <summary>
		/// 存在指定的字段内容的数据
		/// </summary>
		/// <param name="fieldNames"></param>
		/// <param name="fieldValues"></param>
		/// <returns>若不存在指定的字段内容的数据，则返回false, 否则返回true</returns>
		public static bool Exist(string[] fieldNames,string[] fieldValues)
		{
			// The two arrays are passed unchanged, so pairing names with values by position is
			// left to RedeployDB.Instance.Exist.
			return RedeployDB.Instance.Exist(fieldNames,fieldValues);
		}
		/// <summary>
		/// 检测是否存在对应的调配计划任务
		/// </summary>
		/// <param name="em_id">员工ID</param>
		/// <param name="posid">原职位ID</param>
		/// <param name="apvdate">申请调配的生效时间</param>
		/// <returns>如果存在对应的调配计划任务返回true</returns>
		public static bool IsLost (System.Guid em_id,System.Guid posid,System.DateTime apvdate)
		{
			//检测是否存在调配计划任务
			DataTable table;
			// Matches scheduler rows whose TaskName contains Redeploy and whose Args contains the
			// employee Guid and, somewhere after it, the position Guid, in Guid.ToString's default
			// hyphenated form. With Args holding em then pos, the row matches; with pos before em,
			// it does not. StartAtTime must equal apvdate exactly, and ConnectionString must be 5.
			string sql = @"SELECT 1 FROM hrms_jobSchedulers
							WHERE TaskName LIKE '%Redeploy%' AND
							Args LIKE '%" + em_id.ToString() + @"%" + posid.ToString() +@"%' AND StartAtTime=? AND ConnectionString=5";
			// The only bound parameter fills the single ? placeholder for StartAtTime. The two
			// Guids are placed into the LIKE pattern as text instead.
			IDbDataParameter[] parameters = {DbUtils.MakeDateTimeInParam("",apvdate)};
			DbUtils.RunSelectCommand(sql,out table,parameters);
			// Any matching scheduler row, one or many, gives true.
			if (table.Rows.Count > 0) return true;
			return false;
		}

		private void DoInsert()
		{
			// Starts from RedeployDB.Instance.EmptyTable so the new row has that table's columns,
			// which CopyTo requires.
			System.Data.DataTable table = RedeployDB.Instance.EmptyTable;
			System.Data.DataRow newRow = table.NewRow();
			CopyTo(newRow);
			table.Rows.Add(newRow);
			RedeployDB.Instance.Save(table);
			// The row and the flag change only after Save returns. If Save throws, the instance
			// stays unsaved and the next Save tries an insert again.
			this._valueCache = newRow;
			this._isNullInstance = false;
		}
		
		private void DoUpdate()
		{
			// Overwrites every column of the cached row with the current field values, even
			// unchanged ones, before handing the row's table to RedeployDB.Instance.Save.
			CopyTo(this._valueCache);
			RedeployDB.Instance.Save(_valueCache.Table);
		}

		private void DoDelete()
		{
			// Only the ID string identifies the record to delete. No other field is checked.
			RedeployDB.Instance.Delete(this.ID.ToString());
		}

		private void CopyTo(System.Data.DataRow row)
		{
			// Both callers pass a non-null row in normal use. This check stops a missing cache
			// from failing on the first column write.
			if (row == null) throw new System.ArgumentNullException();
			// Each value goes through DbUtils.GetNullValue before it is stored, so how empty
			// Guids, null strings, zero numbers or minimum dates are written is decided there.
			row[ "FA_PositionPropertyID" ] = DbUtils.GetNullValue(this.A_PositionPropertyID);
			row[ "A_JobID" ] = DbUtils.GetNullValue(this.A_JobID);
			row[ "RedeployID" ] = DbUtils.GetNullValue(this.RedeployID);
			row[ "FB_PositionPropertyID" ] = DbUtils.GetNullValue(this.B_PositionPropertyID);
			row[ "B_JobGradeID" ] = DbUtils.GetNullValue(this.B_JobGradeID);
			row[ "A_JobGradeID" ] = DbUtils.GetNullValue(this.A_JobGradeID);
			row[ "B_JobID" ] = DbUtils.GetNullValue(this.B_JobID);
			row[ "A_PositionID" ] = DbUtils.GetNullValue(this.A_PositionID);
			row[ "A_JobLevelID" ] = DbUtils.GetNullValue(this.A_JobLevelID);
			row[ "ProcessInsID" ] = DbUtils.GetNullValue(this.ProcessInsID);
			row[ "B_PositionID" ] = DbUtils.GetNullValue(this.B_PositionID);
			row[ "B_JobLevelID" ] = DbUtils.GetNullValue(this.B_JobLevelID);
			row[ "A_OrgUnitID" ] = DbUtils.GetNullValue(this.A_OrgUnitID);
			row[ "ID" ] = DbUtils.GetNullValue(this.ID);
			row[ "EM_ID" ] = DbUtils.GetNullValue(this.EM_ID);
			row[ "B_OrgUnitID" ] = DbUtils.GetNullValue(this.B_OrgUnitID);
			row[ "A_OrgUnitCode" ] = DbUtils.GetNullValue(this.A_OrgUnitCode);
			row[ "FB_PositionPropertyName" ] = DbUtils.GetNullValue(this.B_PositionPropertyName);
			row[ "FA_PositionPropertyName" ] = DbUtils.GetNullValue(this.A_PositionPropertyName);
			row[ "B_JobName" ] = DbUtils.GetNullValue(this.B_JobName);
			row[ "A_JobName" ] = DbUtils.GetNullValue(this.A_JobName);
			row[ "B_OrgUnitCode" ] = DbUtils.GetNullValue(this.B_OrgUnitCode);
			row[ "Reason" ] = DbUtils.GetNullValue(this.Reason);
			row[ "B_JobGradeName" ] = DbUtils.GetNullValue(this.B_JobGradeName);
			row[ "A_JobGradeName" ] = DbUtils.GetNullValue(this.A_JobGradeName);
			row[ "A_JobLevelName" ] = DbUtils.GetNullValue(this.A_JobLevelName);
			row[ "A_TitleID" ] = DbUtils.GetNullValue(this.A_TitleID);
			row[ "A_TitleName" ] = DbUtils.GetNullValue(this.A_TitleName);
			row[ "B_TitleName" ] = DbUtils.GetNullValue(this.B_TitleName);
			row[ "A_OrgUnitName" ] = DbUtils.GetNullValue(this.A_OrgUnitName);
			row[ "A_PositionName" ] = DbUtils.GetNullValue(this.A_PositionName);
			row[ "B_PositionName" ] = DbUtils.GetNullValue(this.B_PositionName);
			row[ "B_JobLevelName" ] = DbUtils.GetNullValue(this.B_JobLevelName);
			row[ "B_TitleID" ] = DbUtils.GetNullValue(this.B_TitleID);
			row[ "EmployeeName" ] = DbUtils.GetNullValue(this.EmployeeName);
			// The RedeployType property is written to the RedployType column, matching the name
			// Initialize reads.
			row[ "RedployType" ] = DbUtils.GetNullValue(this.RedeployType);
			row[ "B_OrgUnitName" ] = DbUtils.GetNullValue(this.B_OrgUnitName);
			// Salaries are written from their float fields, which are reread from the salary
			// columns on the next load.
			row[ "B_Salary" ] = DbUtils.GetNullValue(this.B_Salary);
			row[ "A_Salary" ] = DbUtils.GetNullValue(this.A_Salary);
			row[ "IsValidStatus" ] = DbUtils.GetNullValue(this.IsValidStatus);
			row[ "FDisposeState" ] = DbUtils.GetNullValue(this.DisposeState);
			row[ "FInJobLevelDate" ] = DbUtils.GetNullValue(this.InJobLevelDate);
			row[ "A_EnterCompanyDate" ] = DbUtils.GetNullValue(this.A_EnterCompanyDate);
			row[ "A_EnterDepartmentDate" ] = DbUtils.GetNullValue(this.A_EnterDepartmentDate);
			row[ "InJobDate" ] = DbUtils.GetNullValue(this.InJobDate);
			row[ "RedployDate" ] = DbUtils.GetNullValue(this.RedeployDate);
			row[ "ApplicationDate" ] = DbUtils.GetNullValue(this.ApplicationDate);
			row[ "ApproveDate" ] = DbUtils.GetNullValue(this.ApproveDate);
		}

	}
}
