/*
 * Represents one record of the UnToIn entity as a set of typed fields, each mapped to a database
 * column of the same name. An instance is either loaded (by ID through UnToInDB, or from a DataRow
 * the caller supplies) or created blank. Initialize copies columns into fields, and callers then
 * read or change the properties. Save or SaveWithTrans chooses insert or update from a flag and
 * writes the fields back through CopyTo. After a successful insert, the new row is cached and the
 * flag is cleared, so later saves update that same row.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class UnToIn
	{
        /// <summary>
        /// The row the fields came from or were last inserted as. DoUpdate writes the fields back
        /// into this row and saves the table that owns it. It stays null for a blank instance until
        /// DoInsert assigns it.
        /// </summary>
        private DataRow _valueCache = null;
        /// <summary>
        /// When true, the next save inserts a new row; when false, it updates _valueCache. Only the
        /// parameterless constructor sets it to true, and only a completed DoInsert clears it.
        /// </summary>
        private bool _isNullInstance = false;

		/// <summary>
		/// Each field below holds the column of the same name. Initialize fills it and CopyTo
		/// writes it back, so adding a column means changing both methods and adding a property.
		/// </summary>
		private Guid _a_joblevelid;
		private Guid _a_positionid;
		private Guid _a_jobtitleid;
		private Guid _a_jobid;
		private Guid _b_joblevelid;
		private Guid _inactiveservicetype;
		private Guid _a_unitid;
		private Guid _b_positionid;
		private Guid _b_jobtitleid;
		private Guid _b_jobid;
		private Guid _id;
		private Guid _em_id;
		private Guid _b_unitid;


		private Int32 _emptype;
		private String _a_jobname;
		private String _a_joblevelname;
		private String _a_unitname;
		private String _a_positionname;
		private String _a_jobtitlename;
		private String _b_jobtitlename;
		private String _b_jobname;
		private String _b_joblevelname;
		private String _employeename;
		private String _b_unitname;
		private String _b_positionname;
		private float _b_salary;
		private float _a_salary;
		private String _inactiveservicereason;
		private int _isvalidstatus;
		private DateTime _inactiveservicedate;
		private DateTime _applicationdate;
		private DateTime _approvedate;

        /// <summary>
        /// A blank instance whose fields keep their default values (Guid.Empty, null, 0,
        /// DateTime.MinValue). The first save goes through DoInsert.
        /// </summary>
        public UnToIn()
        {
            _isNullInstance = true;
        }

        /// <summary>
        /// Loads the row for ID immediately, so this constructor costs one database query.
        /// </summary>
        public UnToIn(Guid ID)
        {
            _isNullInstance = false;
            Initialize(ID);
        }

        /// <summary>
        /// Uses the caller's row as the cache, so a later update writes into that row and saves the
        /// DataTable it belongs to.
        /// </summary>
        public UnToIn(DataRow row)
        {
            _isNullInstance = false;
            _valueCache = row;
            Initialize(_valueCache);
        }

        /// <summary>
        /// Only the first returned row is used. When no row matches, this throws
        /// ArgumentNullException, and a caller catching "not found" must catch that type.
        /// </summary>
        private void Initialize(Guid ID)
        {
            DataTable table = UnToInDB.Instance.GetEntityData(ID.ToString());
            if (table.Rows.Count == 0)
            {
                throw new ArgumentNullException();
            }
            _valueCache = table.Rows[0];
            Initialize(_valueCache);
        }

        /// <summary>
        /// Every column named below must exist in the row; a missing name makes the DataRow indexer
        /// throw ArgumentException before later fields are set.
        /// </summary>
        private void Initialize(DataRow row)
        {

            _a_joblevelid = DbUtils.GetGuidValue(row["A_JobLevelID"]);
            _a_positionid = DbUtils.GetGuidValue(row["A_PositionID"]);
            _a_jobtitleid = DbUtils.GetGuidValue(row["A_JobTitleID"]);
            _a_jobid = DbUtils.GetGuidValue(row["A_JobID"]);
            _b_joblevelid = DbUtils.GetGuidValue(row["B_JobLevelID"]);
            _inactiveservicetype = DbUtils.GetGuidValue(row["InActiveServiceType"]);
            _a_unitid = DbUtils.GetGuidValue(row["A_UnitID"]);
            _b_positionid = DbUtils.GetGuidValue(row["B_PositionID"]);
            _b_jobtitleid = DbUtils.GetGuidValue(row["B_JobTitleID"]);
            _b_jobid = DbUtils.GetGuidValue(row["B_JobID"]);
            _id = DbUtils.GetGuidValue(row["ID"]);
            _em_id = DbUtils.GetGuidValue(row["EM_ID"]);
            _b_unitid = DbUtils.GetGuidValue(row["B_UnitID"]);


            // The value is turned into text and parsed with GetInt16Value, then stored in an Int32
            // field.
            _emptype = DbUtils.GetInt16Value(row["EmpType"].ToString());
            _a_jobname = DbUtils.GetStringValue(row["A_JobName"]);
            _a_joblevelname = DbUtils.GetStringValue(row["A_JobLevelName"]);
            _a_unitname = DbUtils.GetStringValue(row["A_UnitName"]);
            _a_positionname = DbUtils.GetStringValue(row["A_PositionName"]);
            _a_jobtitlename = DbUtils.GetStringValue(row["A_JobTitleName"]);
            _b_jobtitlename = DbUtils.GetStringValue(row["B_JobTitleName"]);
            _b_jobname = DbUtils.GetStringValue(row["B_JobName"]);
            _b_joblevelname = DbUtils.GetStringValue(row["B_JobLevelName"]);
            _employeename = DbUtils.GetStringValue(row["EmployeeName"]);
            _b_unitname = DbUtils.GetStringValue(row["B_UnitName"]);
            _b_positionname = DbUtils.GetStringValue(row["B_PositionName"]);
            // DBNull is checked here first, so a null salary becomes 0. Any other value is parsed
            // from its string form, with 0 passed as the fallback. For example, DBNull gives 0,
            // while a stored 2500 becomes "2500" and is then parsed.
            if (row["B_Salary"] == DBNull.Value)
            {
                _b_salary = 0;
            }
            else
            {
                _b_salary = DbUtils.GetFloatValue(row["B_Salary"].ToString(), 0);
            }
            if (row["A_Salary"] == DBNull.Value)
            {
                _a_salary = 0;
            }
            else
            {
                _a_salary = DbUtils.GetFloatValue(row["A_Salary"].ToString(), 0);
            }
            _inactiveservicereason = DbUtils.GetStringValue(row["InActiveServiceReason"]);
            _isvalidstatus = DbUtils.GetInt32Value(row["IsValidStatus"]);
            _inactiveservicedate = DbUtils.GetDateTimeValue(row["InActiveServiceDate"]);
            _applicationdate = DbUtils.GetDateTimeValue(row["ApplicationDate"]);
            _approvedate = DbUtils.GetDateTimeValue(row["ApproveDate"]);
        }

		/// <summary>
		/// Property setters change only the in-memory field. Nothing reaches the database until
		/// Save or SaveWithTrans runs CopyTo.
		/// </summary>
		public Guid A_JobLevelID
		{
			get
			{
				return _a_joblevelid;
			}
			set
			{
				_a_joblevelid = value;
			}
		}

		public Guid A_PositionID
		{
			get
			{
				return _a_positionid;
			}
			set
			{
				_a_positionid = value;
			}
		}

		public Guid A_JobTitleID
		{
			get
			{
				return _a_jobtitleid;
			}
			set
			{
				_a_jobtitleid = value;
			}
		}

		public Guid A_JobID
		{
			get
			{
				return _a_jobid;
			}
			set
			{
				_a_jobid = value;
			}
		}

		public Guid B_JobLevelID
		{
			get
			{
				return _b_joblevelid;
			}
			set
			{
				_b_joblevelid = value;
			}
		}

		public Guid InActiveServiceType
		{
			get
			{
				return _inactiveservicetype;
			}
			set
			{
				_inactiveservicetype = value;
			}
		}

		public Guid A_UnitID
		{
			get
			{
				return _a_unitid;
			}
			set
			{
				_a_unitid = value;
			}
		}

		public Guid B_PositionID
		{
			get
			{
				return _b_positionid;
			}
			set
			{
				_b_positionid = value;
			}
		}

		public Guid B_JobTitleID
		{
			get
			{
				return _b_jobtitleid;
			}
			set
			{
				_b_jobtitleid = value;
			}
		}

		public Guid B_JobID
		{
			get
			{
				return _b_jobid;
			}
			set
			{
				_b_jobid = value;
			}
		}

		public Guid ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public Guid EM_ID
		{
			get
			{
				return _em_id;
			}
			set
			{
				_em_id = value;
			}
		}

		public Guid B_UnitID
		{
			get
			{
				return _b_unitid;
			}
			set
			{
				_b_unitid = value;
			}
		}


		public Int32 EmpType
		{
			get
			{
				return _emptype;
			}
			set
			{
				_emptype = value;
			}
		}

		public String A_JobName
		{
			get
			{
				return _a_jobname;
			}
			set
			{
				_a_jobname = value;
			}
		}

		public String A_JobLevelName
		{
			get
			{
				return _a_joblevelname;
			}
			set
			{
				_a_joblevelname = value;
			}
		}

		public String A_UnitName
		{
			get
			{
				return _a_unitname;
			}
			set
			{
				_a_unitname = value;
			}
		}

		public String A_PositionName
		{
			get
			{
				return _a_positionname;
			}
			set
			{
				_a_positionname = value;
			}
		}

		public String A_JobTitleName
		{
			get
			{
				return _a_jobtitlename;
			}
			set
			{
				_a_jobtitlename = value;
			}
		}

		public String B_JobTitleName
		{
			get
			{
				return _b_jobtitlename;
			}
			set
			{
				_b_jobtitlename = value;
			}
		}

		public String B_JobName
		{
			get
			{
				return _b_jobname;
			}
			set
			{
				_b_jobname = value;
			}
		}

		public String B_JobLevelName
		{
			get
			{
				return _b_joblevelname;
			}
			set
			{
				_b_joblevelname = value;
			}
		}

		public String EmployeeName
		{
			get
			{
				return _employeename;
			}
			set
			{
				_employeename = value;
			}
		}

		public String B_UnitName
		{
			get
			{
				return _b_unitname;
			}
			set
			{
				_b_unitname = value;
			}
		}

		public String B_PositionName
		{
			get
			{
				return _b_positionname;
			}
			set
			{
				_b_positionname = value;
			}
		}

		public float B_Salary
		{
			get
			{
				return _b_salary;
			}
			set
			{
				_b_salary = value;
			}
		}

		public float A_Salary
		{
			get
			{
				return _a_salary;
			}
			set
			{
				_a_salary = value;
			}
		}

		public String InActiveServiceReason
		{
			get
			{
				return _inactiveservicereason;
			}
			set
			{
				_inactiveservicereason = value;
			}
		}

		public Int32 IsValidStatus
		{
			get
			{
				return _isvalidstatus;
			}
			set
			{
				_isvalidstatus = value;
			}
		}

		public DateTime InActiveServiceDate
		{
			get
			{
				return _inactiveservicedate;
			}
			set
			{
				_inactiveservicedate = value;
			}
		}

		public DateTime ApplicationDate
		{
			get
			{
				return _applicationdate;
			}
			set
			{
				_applicationdate = value;
			}
		}

		public DateTime ApproveDate
		{
			get
			{
				return _approvedate;
			}
			set
			{
				_approvedate = value;
			}
		}

        /// <summary>
        /// Runs the insert or update directly, with no RunInTransaction wrapper; compare
        /// SaveWithTrans.
        /// </summary>
        public void Save()
        {
            if (_isNullInstance)
            {
                DoInsert();
            }
            else
            {
                DoUpdate();
            }
        }

        /// <summary>
        /// Picks the same branch as Save, but runs it through RunInTransaction. The flag is read
        /// before the run, so one call performs either an insert or an update, never both.
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransaction runInTransaction = new RunInTransaction();
            RunInTransactionDelegate method;
            if (_isNullInstance)
            {
                method = new RunInTransactionDelegate(DoInsert);
            }
            else
            {
                method = new RunInTransactionDelegate(DoUpdate);
            }
            runInTransaction.Run(method);
            runInTransaction.Dispose();
        }

        /// <summary>
        /// Deletes by the current ID property inside RunInTransaction. The fields, _valueCache and
        /// _isNullInstance are left as they are, so the object still holds the deleted data
        /// afterwards.
        /// </summary>
        public void Delete()
        {
            RunInTransaction runInTransaction = new RunInTransaction();
            RunInTransactionDelegate method = new RunInTransactionDelegate(DoDelete);
            runInTransaction.Run(method);
            runInTransaction.Dispose();
        }

        /// <summary>
        /// Static checks passed straight to UnToInDB; they do not touch any instance state.
        /// </summary>
        public static bool Exist(string fieldName, string fieldValue)
        {
            return UnToInDB.Instance.Exist(fieldName, fieldValue);
        }

        public static bool Exist(string[] fieldNames, string[] fieldValues)
        {
            return UnToInDB.Instance.Exist(fieldNames, fieldValues);
        }

        /// <summary>
        /// Starts from UnToInDB's empty table so the new row has the expected columns. The cache is
        /// set and the flag cleared only after Save returns; if Save throws, the instance stays in
        /// insert mode and a retry inserts again.
        /// </summary>
        private void DoInsert()
        {
            DataTable table = UnToInDB.Instance.EmptyTable;
            DataRow row = table.NewRow();
            CopyTo(row);
            table.Rows.Add(row);
            UnToInDB.Instance.Save(table);
            _valueCache = row;
            _isNullInstance = false;
        }

        /// <summary>
        /// Saves the whole table that owns the cached row. For a row passed into the constructor,
        /// that table may hold other rows, and they are passed to Save as well.
        /// </summary>
        private void DoUpdate()
        {
            CopyTo(_valueCache);
            UnToInDB.Instance.Save(_valueCache.Table);
        }

        private void DoDelete()
        {
            UnToInDB.Instance.Delete(ID.ToString());
        }

        /// <summary>
        /// The null check guards DoUpdate against a missing cached row. Each column is written
        /// through GetNullValue, in the same set of columns that Initialize reads.
        /// </summary>
        private void CopyTo(DataRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException();
            }

            row["A_JobLevelID"] = DbUtils.GetNullValue(A_JobLevelID);
            row["A_PositionID"] = DbUtils.GetNullValue(A_PositionID);
            row["A_JobTitleID"] = DbUtils.GetNullValue(A_JobTitleID);
            row["A_JobID"] = DbUtils.GetNullValue(A_JobID);
            row["B_JobLevelID"] = DbUtils.GetNullValue(B_JobLevelID);
            row["InActiveServiceType"] = DbUtils.GetNullValue(InActiveServiceType);
            row["A_UnitID"] = DbUtils.GetNullValue(A_UnitID);
            row["B_PositionID"] = DbUtils.GetNullValue(B_PositionID);
            row["B_JobTitleID"] = DbUtils.GetNullValue(B_JobTitleID);
            row["B_JobID"] = DbUtils.GetNullValue(B_JobID);
            // ID is written from the property as it stands; nothing here generates one. A blank
            // instance therefore writes whatever ID the caller set, or Guid.Empty if none was set.
            row["ID"] = DbUtils.GetNullValue(ID);
            row["EM_ID"] = DbUtils.GetNullValue(EM_ID);
            row["B_UnitID"] = DbUtils.GetNullValue(B_UnitID);


            row["EmpType"] = DbUtils.GetNullValue(EmpType);
            row["A_JobName"] = DbUtils.GetNullValue(A_JobName);
            row["A_JobLevelName"] = DbUtils.GetNullValue(A_JobLevelName);
            row["A_UnitName"] = DbUtils.GetNullValue(A_UnitName);
            row["A_PositionName"] = DbUtils.GetNullValue(A_PositionName);
            row["A_JobTitleName"] = DbUtils.GetNullValue(A_JobTitleName);
            row["B_JobTitleName"] = DbUtils.GetNullValue(B_JobTitleName);
            row["B_JobName"] = DbUtils.GetNullValue(B_JobName);
            row["B_JobLevelName"] = DbUtils.GetNullValue(B_JobLevelName);
            row["EmployeeName"] = DbUtils.GetNullValue(EmployeeName);
            row["B_UnitName"] = DbUtils.GetNullValue(B_UnitName);
            row["B_PositionName"] = DbUtils.GetNullValue(B_PositionName);
            row["B_Salary"] = DbUtils.GetNullValue(B_Salary);
            row["A_Salary"] = DbUtils.GetNullValue(A_Salary);
            row["InActiveServiceReason"] = DbUtils.GetNullValue(InActiveServiceReason);
            row["IsValidStatus"] = DbUtils.GetNullValue(IsValidStatus);
            row["InActiveServiceDate"] = DbUtils.GetNullValue(InActiveServiceDate);
            row["ApplicationDate"] = DbUtils.GetNullValue(ApplicationDate);
            row["ApproveDate"] = DbUtils.GetNullValue(ApproveDate);

        }
	}
}
