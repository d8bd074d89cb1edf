/*
 * Wraps one row of the re-engagement table as an object with one property per column, and persists
 * it through ReEngageDB. A record is either new, made by the parameterless constructor, or loaded
 * from an ID or an existing DataRow. That choice decides whether Save inserts a fresh row or
 * writes back into the cached row. Initialize reads every column into fields and CopyTo writes
 * every property back, so the two must list the same columns. Static helpers end a rehire for an
 * employee across several tables and tell whether any re-engagement rows exist for an employee.
 */
using System;
using System.Data;
using System.EnterpriseServices;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{        
    public class ReEngage
    {
        /// <summary>
        /// Row the object was loaded from. DoUpdate copies the properties back into it and saves
        /// its Table, so it must stay attached to a DataTable. It is null for an instance made by
        /// the parameterless constructor.
        /// </summary>
        DataRow _valueCache;
        /// <summary>
        /// Set to true only by the parameterless constructor. Save and SaveWithTrans read it to
        /// choose an insert over an update.
        /// </summary>
        bool _isNullInstance;
		
		private Guid _a_joblevelid;

		private Guid _a_positionid;

		private Guid _a_jobtitleid;

		private Guid _a_jobid;

		private Guid _b_joblevelid;

		private Guid _reengagetype;

		private Guid _a_unitid;

		private Guid _b_positionid;

		private Guid _b_jobtitleid;

		private Guid _b_jobid;

		private Guid _id;

		private Guid _em_id;

		private Guid _b_unitid;

		private int _sex;

		private int _iscontinuereengage;

		private string _a_jobtitlename;

		private string _a_jobname;

		private string _a_joblevelname;

		private string _b_joblevelname;

		private string _a_unitname;

		private string _a_positionname;

		private string _b_positionname;

		private string _b_jobtitlename;

		private string _b_jobname;

		private string _employeename;

		private string _birthday;

		private string _b_unitname;

		private float _b_salary;

		private float _a_salary;

		private string _reengagereason;

		private int _emptype;

		private int _isvalidstatus;

		private DateTime _applicationdate;

		private DateTime _approvedate;

		private DateTime _retiredate;

		private DateTime _reengagebegindate;

		private DateTime _reengageenddate;

		private DateTime _paEffectiveDate;

        
        /// <summary>
        /// Starts a new, unsaved record. Every field keeps its default value (Guid.Empty, zero,
        /// null strings, DateTime.MinValue) until a property is set.
        /// </summary>
        public ReEngage()
        {
            _isNullInstance = true;
        }
        
        /// <summary>
        /// Loads the record with this ID straight away, so construction fails if no row matches.
        /// </summary>
        public ReEngage(Guid ID)
        {
            _isNullInstance = false;
            Initialize(ID);
        }
        
        /// <summary>
        /// Wraps a row that has already been fetched, without a further query. Later updates write
        /// into this same row.
        /// </summary>
        public ReEngage(DataRow row)
        {
            _isNullInstance = false;
            _valueCache = row;
            Initialize(_valueCache);
        }
        
        void Initialize(Guid ID)
        {   
            DataTable table = ReEngageDB.Instance.GetEntityData(ID.ToString()); 
            
            // An unknown ID yields an empty table, and the constructor fails with
            // ArgumentNullException instead of producing a blank record.
            if (table.Rows.Count == 0)
                throw new ArgumentNullException();

            _valueCache = table.Rows[0];            
            Initialize(_valueCache);
        }
               
        void Initialize(DataRow row)
        {          
               
			// Each column is converted through a DbUtils helper. CopyTo uses the same column
			// names, so adding a column means editing both methods.
			_a_joblevelid = DbUtils.GetGuidValue(row["A_JobLevelID"]);

			_a_positionid = DbUtils.GetGuidValue(row["A_PositionID"]);

			_a_jobtitleid = DbUtils.GetGuidValue(row["A_JobTitleID"]);

			_a_jobid = DbUtils.GetGuidValue(row["A_JobID"]);

			_b_joblevelid = DbUtils.GetGuidValue(row["B_JobLevelID"]);

			_reengagetype = DbUtils.GetGuidValue(row["ReEngageType"]);

			_a_unitid = DbUtils.GetGuidValue(row["A_UnitID"]);

			_b_positionid = DbUtils.GetGuidValue(row["B_PositionID"]);

			_b_jobtitleid = DbUtils.GetGuidValue(row["B_JobTitleID"]);

			_b_jobid = DbUtils.GetGuidValue(row["B_JobID"]);

			_id = DbUtils.GetGuidValue(row["ID"]);

			_em_id = DbUtils.GetGuidValue(row["EM_ID"]);

			_b_unitid = DbUtils.GetGuidValue(row["B_UnitID"]);

			if(row["Sex"] != null && row["Sex"] != DBNull.Value)
			{
				_sex = DbUtils.GetInt16Value(row["Sex"].ToString());
			}
			else
			{
				_sex = 9;
			}

			_iscontinuereengage = DbUtils.GetInt16Value(row["IsContinueReEngage"].ToString(), 0);

			_a_jobtitlename = DbUtils.GetStringValue(row["A_JobTitleName"]);

			_a_jobname = DbUtils.GetStringValue(row["A_JobName"]);

			_a_joblevelname = DbUtils.GetStringValue(row["A_JobLevelName"]);

			_b_joblevelname = DbUtils.GetStringValue(row["B_JobLevelName"]);

			_a_unitname = DbUtils.GetStringValue(row["A_UnitName"]);

			_a_positionname = DbUtils.GetStringValue(row["A_PositionName"]);

			_b_positionname = DbUtils.GetStringValue(row["B_PositionName"]);

			_b_jobtitlename = DbUtils.GetStringValue(row["B_JobTitleName"]);

			_b_jobname = DbUtils.GetStringValue(row["B_JobName"]);

			_employeename = DbUtils.GetStringValue(row["EmployeeName"]);

			_birthday = DbUtils.GetStringValue(row["BirthDay"]);

			_b_unitname = DbUtils.GetStringValue(row["B_UnitName"]);

			// Salaries are parsed from the cell's text form into a float.
			_b_salary = row["B_Salary"] == null ? 0f:DbUtils.GetFloatValue(row["B_Salary"].ToString());

			_a_salary = row["A_Salary"] == null ? 0f:DbUtils.GetFloatValue(row["A_Salary"].ToString());

			_reengagereason = DbUtils.GetStringValue(row["ReEngageReason"]);

			_emptype = DbUtils.GetInt32Value(row["EmpType"]);

			_isvalidstatus = DbUtils.GetInt32Value(row["IsValidStatus"]);

			_applicationdate = DbUtils.GetDateTimeValue(row["ApplicationDate"]);

			_approvedate = DbUtils.GetDateTimeValue(row["ApproveDate"]);

			_retiredate = DbUtils.GetDateTimeValue(row["RetireDate"]);

			_reengagebegindate = DbUtils.GetDateTimeValue(row["ReEngageBeginDate"]);

			_reengageenddate = DbUtils.GetDateTimeValue(row["ReEngageEndDate"]);

			// The column is named FPAEffectiveDate while the property is PAEffectiveDate. CopyTo
			// uses the same mapping in reverse.
			_paEffectiveDate = DbUtils.GetDateTimeValue(row["FPAEffectiveDate"]);

		}
		public Guid A_JobLevelID
		{
			get { return _a_joblevelid; }
			set { _a_joblevelid = value; }
		}

		public Guid A_PositionID
		{
			get { return _a_positionid; }
			set { _a_positionid = value; }
		}

		public Guid A_JobTitleID
		{
			get { return _a_jobtitleid; }
			set { _a_jobtitleid = value; }
		}

		public Guid A_JobID
		{
			get { return _a_jobid; }
			set { _a_jobid = value; }
		}

		public Guid B_JobLevelID
		{
			get { return _b_joblevelid; }
			set { _b_joblevelid = value; }
		}

		public Guid ReEngageType
		{
			get { return _reengagetype; }
			set { _reengagetype = value; }
		}

		public Guid A_UnitID
		{
			get { return _a_unitid; }
			set { _a_unitid = value; }
		}

		public Guid B_PositionID
		{
			get { return _b_positionid; }
			set { _b_positionid = value; }
		}

		public Guid B_JobTitleID
		{
			get { return _b_jobtitleid; }
			set { _b_jobtitleid = value; }
		}

		public Guid B_JobID
		{
			get { return _b_jobid; }
			set { _b_jobid = value; }
		}

		/// <summary>
		/// Primary key. DoDelete deletes by this value, and CopyTo writes it into an inserted row
		/// as it stands, so a new record is stored with whatever ID was assigned.
		/// </summary>
		public Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public Guid EM_ID
		{
			get { return _em_id; }
			set { _em_id = value; }
		}

		public Guid B_UnitID
		{
			get { return _b_unitid; }
			set { _b_unitid = value; }
		}

		public int Sex
		{
			get { return _sex; }
			set { _sex = value; }
		}

		public int IsContinueReEngage
		{
			get { return _iscontinuereengage; }
			set { _iscontinuereengage = value; }
		}

		public string A_JobTitleName
		{
			get { return _a_jobtitlename; }
			set { _a_jobtitlename = value; }
		}

		public string A_JobName
		{
			get { return _a_jobname; }
			set { _a_jobname = value; }
		}

		public string A_JobLevelName
		{
			get { return _a_joblevelname; }
			set { _a_joblevelname = value; }
		}

		public string B_JobLevelName
		{
			get { return _b_joblevelname; }
			set { _b_joblevelname = value; }
		}

		public string A_UnitName
		{
			get { return _a_unitname; }
			set { _a_unitname = value; }
		}

		public string A_PositionName
		{
			get { return _a_positionname; }
			set { _a_positionname = value; }
		}

		public string B_PositionName
		{
			get { return _b_positionname; }
			set { _b_positionname = value; }
		}

		public string B_JobTitleName
		{
			get { return _b_jobtitlename; }
			set { _b_jobtitlename = value; }
		}

		public string B_JobName
		{
			get { return _b_jobname; }
			set { _b_jobname = value; }
		}

		public string EmployeeName
		{
			get { return _employeename; }
			set { _employeename = value; }
		}

		public string BirthDay
		{
			get { return _birthday; }
			set { _birthday = value; }
		}

		public string B_UnitName
		{
			get { return _b_unitname; }
			set { _b_unitname = value; }
		}

		public float B_Salary
		{
			get { return _b_salary; }
			set { _b_salary = value; }
		}

		public float A_Salary
		{
			get { return _a_salary; }
			set { _a_salary = value; }
		}

		public string ReEngageReason
		{
			get { return _reengagereason; }
			set { _reengagereason = value; }
		}

		public int EmpType
		{
			get { return _emptype; }
			set { _emptype = value; }
		}

		public int IsValidStatus
		{
			get { return _isvalidstatus; }
			set { _isvalidstatus = value; }
		}

		public DateTime ApplicationDate
		{
			get { return _applicationdate; }
			set { _applicationdate = value; }
		}

		public DateTime ApproveDate
		{
			get { return _approvedate; }
			set { _approvedate = value; }
		}

		public DateTime RetireDate
		{
			get { return _retiredate; }
			set { _retiredate = value; }
		}

		public DateTime ReEngageBeginDate
		{
			get { return _reengagebegindate; }
			set { _reengagebegindate = value; }
		}

		public DateTime ReEngageEndDate
		{
			get { return _reengageenddate; }
			set { _reengageenddate = value; }
		}

		public DateTime PAEffectiveDate
		{
			get { return _paEffectiveDate; }
			set { _paEffectiveDate = value; }
		}

        
            
        /// <summary>
        /// Saves directly, without the RunInTransaction wrapper that SaveWithTrans uses.
        /// _isNullInstance picks insert or update.
        /// </summary>
        public void Save()
        {
            if(_isNullInstance)
            {
                DoInsert();
            }
            else
            {
                DoUpdate();
            }
        }
        
        /// <summary>
        /// Makes the same insert-or-update choice as Save, but the chosen step runs through
        /// RunInTransaction, which is disposed after Run returns.
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransaction trans = new RunInTransaction();
            RunInTransactionDelegate runner;
            
            if(_isNullInstance)
            {   
                runner = new RunInTransactionDelegate(DoInsert);
            }
            else
            {               
                runner = new RunInTransactionDelegate(DoUpdate);
			}
            trans.Run(runner);
            trans.Dispose();
           
        }        
        
        /// <summary>
        /// Deletes by ID inside RunInTransaction. The object's fields are left as they were.
        /// </summary>
        public void Delete()
        {        
            RunInTransaction trans = new RunInTransaction();
            RunInTransactionDelegate runner = new RunInTransactionDelegate(DoDelete);
            trans.Run(runner);
            trans.Dispose();
        }
        
        /// <summary>
        /// Forwards to ReEngageDB to test whether a row holds the given value in the named field.
        /// </summary>
        public static bool Exist(string fieldName, string fieldValue)
        {
            return ReEngageDB.Instance.Exist(fieldName, fieldValue);
        }

        /// <summary>
        /// Same test for several fields at once, passed to ReEngageDB as parallel arrays.
        /// </summary>
        public static bool Exist(string[] fieldNames, string[] fieldValues)
        {
            return ReEngageDB.Instance.Exist(fieldNames, fieldValues);
        }
        
        #region DB
        /// <summary>
        /// Takes the DB layer's empty table, adds one new row filled through CopyTo, and saves that
        /// table.
        /// </summary>
        private void DoInsert()
        {
            DataTable table = ReEngageDB.Instance.EmptyTable;
            DataRow row = table.NewRow();
            CopyTo(row);
            table.Rows.Add(row);
            ReEngageDB.Instance.Save(table);
            _valueCache = row;
            _isNullInstance = false;
        }
        
        /// <summary>
        /// Writes the current properties into the row loaded at construction, then saves the table
        /// that owns it.
        /// </summary>
        private void DoUpdate()
        {
            CopyTo(_valueCache);
            ReEngageDB.Instance.Save(_valueCache.Table);
        }
        
        private void DoDelete()
        {
            ReEngageDB.Instance.Delete(ID.ToString());             
        }

        /// <summary>
        /// Writes every property into the row through DbUtils.GetNullValue. A null row throws
        /// ArgumentNullException before anything is written.
        /// </summary>
        private void CopyTo(DataRow row)
        {     
            if (row == null) 
                throw new ArgumentNullException();

			row["A_JobLevelID"] = DbUtils.GetNullValue(A_JobLevelID);

			row["A_PositionID"] = DbUtils.GetNullValue(A_PositionID);

			row["A_JobTitleID"] = DbUtils.GetNullValue(A_JobTitleID);

			row["A_JobID"] = DbUtils.GetNullValue(A_JobID);

			row["B_JobLevelID"] = DbUtils.GetNullValue(B_JobLevelID);

			row["ReEngageType"] = DbUtils.GetNullValue(ReEngageType);

			row["A_UnitID"] = DbUtils.GetNullValue(A_UnitID);

			row["B_PositionID"] = DbUtils.GetNullValue(B_PositionID);

			row["B_JobTitleID"] = DbUtils.GetNullValue(B_JobTitleID);

			row["B_JobID"] = DbUtils.GetNullValue(B_JobID);

			row["ID"] = DbUtils.GetNullValue(ID);

			row["EM_ID"] = DbUtils.GetNullValue(EM_ID);

			row["B_UnitID"] = DbUtils.GetNullValue(B_UnitID);

			row["Sex"] = DbUtils.GetNullValue(Sex);

			row["IsContinueReEngage"] = DbUtils.GetNullValue(IsContinueReEngage);

			row["A_JobTitleName"] = DbUtils.GetNullValue(A_JobTitleName);

			row["A_JobName"] = DbUtils.GetNullValue(A_JobName);

			row["A_JobLevelName"] = DbUtils.GetNullValue(A_JobLevelName);

			row["B_JobLevelName"] = DbUtils.GetNullValue(B_JobLevelName);

			row["A_UnitName"] = DbUtils.GetNullValue(A_UnitName);

			row["A_PositionName"] = DbUtils.GetNullValue(A_PositionName);

			row["B_PositionName"] = DbUtils.GetNullValue(B_PositionName);

			row["B_JobTitleName"] = DbUtils.GetNullValue(B_JobTitleName);

			row["B_JobName"] = DbUtils.GetNullValue(B_JobName);

			row["EmployeeName"] = DbUtils.GetNullValue(EmployeeName);

			row["BirthDay"] = DbUtils.GetNullValue(BirthDay);

			row["B_UnitName"] = DbUtils.GetNullValue(B_UnitName);

			row["B_Salary"] = DbUtils.GetNullValue(B_Salary);

			row["A_Salary"] = DbUtils.GetNullValue(A_Salary);

			row["ReEngageReason"] = DbUtils.GetNullValue(ReEngageReason);

			row["EmpType"] = DbUtils.GetNullValue(EmpType);

			row["IsValidStatus"] = DbUtils.GetNullValue(IsValidStatus);

			row["ApplicationDate"] = DbUtils.GetNullValue(ApplicationDate);

			row["ApproveDate"] = DbUtils.GetNullValue(ApproveDate);

			row["RetireDate"] = DbUtils.GetNullValue(RetireDate);

			row["ReEngageBeginDate"] = DbUtils.GetNullValue(ReEngageBeginDate);

			row["ReEngageEndDate"] = DbUtils.GetNullValue(ReEngageEndDate);

			row["FPAEffectiveDate"] = DbUtils.GetNullValue(PAEffectiveDate);

        }
        #endregion

        #region 结束返聘
        /// <summary>
        /// Ends a rehire for one employee in a fixed order. It updates the employee row, then the
        /// work-info row, then closes open position records. It then logs the move through
        /// EmployeeRecorder and finally resets the retirement date. The position is read from the
        /// Employee only after the SQL updates have run.
        /// </summary>
        public static void EndReEngage(Guid emid)
        {
            string updatestr = "update HM_Employees set Status=3,EngagerType=1,ReInPosType=0 where em_id = ?";
            DbUtils.RunCommand(updatestr, DbUtils.MakeGuidInParam("", emid));

            updatestr = "update hm_em_workinfo set type_=8 where em_id=?";
            DbUtils.RunCommand(updatestr, DbUtils.MakeGuidInParam("", emid));

            // Only records whose DimissionDate is still empty are closed, so positions closed
            // earlier keep their dates. The date written is today with no time part.
            updatestr = @"UPDATE Wf_biz_InPositionInfo 
							SET DimissionDate = ?
								 WHERE EM_ID = ? AND DimissionDate IS NULL
					";
            DbUtils.RunCommand(updatestr, DbUtils.MakeDateTimeInParam("", DateTime.Now.Date), DbUtils.MakeGuidInParam("", emid));

            EmployeeRecorder ER = new EmployeeRecorder();
			// Without an HTTP context or a CurrentLanguage session value the lookup throws, and
			// the catch falls back to zh-chs.
			string sessionCurrentLanguage = "zh-chs";
			try
			{
				sessionCurrentLanguage = System.Web.HttpContext.Current.Session["CurrentLanguage"].ToString();
			}catch
			{
				sessionCurrentLanguage = "zh-chs";
			}
			ER.CurrentLanguage = sessionCurrentLanguage;  //记录人事异动日志

            // The operator stored on the log entry is the ID of the current web user.
            string CurUser = WebUtils.GetCurrentUserName();
            User user = User.GetUser(CurUser);
            ER.OperatorID = user.ID;

            Employee employee = new Employee(emid);
            // The primary position is read before OuterCompany, which is given it as the position
            // being left.
            Position oldPosition = employee.PrimaryPosition;


			string dimissionReasonDesc = "返聘结束";
			// The match is case-insensitive through ToLower. Any language other than the three
			// listed keeps the zh-chs text set above.
			switch(sessionCurrentLanguage.ToLower())
			{
				case "zh-chs": 
					dimissionReasonDesc = "返聘结束";
					break;
				case "zh-cht": 
					dimissionReasonDesc = "返聘結束";
					break;
				case "en": 
					dimissionReasonDesc = "ReEngage finished";
					break;
			}
            ER.OuterCompany(employee, oldPosition, DateTime.Now.Date, dimissionReasonDesc);
            // Record is called only after OuterCompany has filled in the change on the recorder.
            ER.Record();


            DateTime retireDate = DateTime.MinValue;
            string[] emids = { emid.ToString() };
            try
            {
                // Round-trips through a yyyy-MM-dd string to drop the time part, so 2030-06-30
                // 14:00 becomes 2030-06-30 00:00. An empty or unparsable RetirementDate throws and
                // falls through to DateTime.MinValue.
                retireDate = DateTime.Parse(DateTime.Parse(employee.RetirementDate).ToString("yyyy-MM-dd"));
            }
            catch
            {
                retireDate = DateTime.MinValue;
            }
            // SetRetirement takes an array of ids, so the single employee is wrapped in a
            // one-element array.
            Employee.SetRetirement(emids, retireDate);


        }
        #endregion

        //确认员工是否正在返聘中
        public static bool IsEngaging(Guid emid)
        {
            // Counts every re-engagement row for the employee with no filter on dates or status,
            // so any existing row makes this return true.
            string iscountstr = "select count(*) from wf_biz_reengageinfo where em_id = ?";
            // Read-uncommitted isolation lets the count include rows that other transactions have
            // not yet committed. The cast expects the scalar to come back as an int.
            int i = (int)DbUtils.RunScalarCommand(iscountstr, Isolation.ReadUncommitted, DbUtils.MakeGuidInParam("", emid));
            if (i > 0)
                return true;
            else
                return false;
        }
    }
}
