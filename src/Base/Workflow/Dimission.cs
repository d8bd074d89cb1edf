/*
 * Holds one row of dimission data as typed fields and persists it through DimissionDB. The id and
 * DataRow constructors copy every column into fields and keep the row as _valueCache; the
 * parameterless constructor marks a new record. Property setters only change fields. Nothing
 * reaches the database until Save or SaveWithTrans writes the fields back into a row through
 * CopyTo, inserting or updating depending on _isNullInstance. Delete removes the record by ID
 * inside a transaction, and the static Exist and IsLost helpers query without an instance.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    using System;
    using System.Data;
    using Kingdee.ERP.HRMS.Data;
    using Kingdee.ERP.HRMS.Common;
    using Kingdee.ERP.HRMS.Human;
    using Kingdee.ERP.HRMS.Form;
    using Kingdee.Erp.Base.Workflow;

	public class Dimission {
		/// <summary>
		/// The row the fields were loaded from or last inserted. DoUpdate writes into it and saves
		/// its whole table, so it must be set before any update.
		/// </summary>
		System.Data.DataRow _valueCache;
        /// <summary>
        /// True while the record is not yet in the database. The parameterless constructor sets it,
        /// while the loading constructors and DoInsert clear it, and it decides between insert and
        /// update.
        /// </summary>
        private bool _isNullInstance;

		private System.Guid _jobTitleClassID;
		private System.Guid _outOfPositionManageUnitID;
		private System.Guid _typeID;
		private System.Guid _jobID;
		private System.Guid _jobLevelID;
		private System.Guid _jobTitleID;
		private System.Guid _departmentID;
		private System.Guid _reason;
		private System.Guid _processInsID;
		private System.Guid _id;
		private System.Guid _em_id;
		private System.Guid _positionID;
		private string _jobTitleClass;
		private string _dimissionType;
		private string _description;
		private string _jobName;
		private string _jobLevelName;
		private string _jobTitle;
		private string _employeeName;
		private string _positionName;
		private string _deptName;
		private int _isValidStatus;
		/// <summary>
		/// Backed by column FDisposeState and exposed as DisposeState, so the names differ.
		/// </summary>
		private int _disposeState;
		private DateTime _approveDate;
		private DateTime _dimissionDate;
		private DateTime _noticeDate;
		private DateTime _applicationDate;
		/// <summary>
		/// Backed by column FSourceType and exposed as SourceType.
		/// </summary>
		private int _fSourceType;
		
		/// <summary>
		/// Starts a new record with language defaults (Guid.Empty, null strings, 0,
		/// DateTime.MinValue) and no cached row, so the first save inserts.
		/// </summary>
		public Dimission() {
            _isNullInstance = true;
		}

		/// <summary>
		/// Loads an existing record by id; construction fails if no row matches.
		/// </summary>
		public Dimission(System.Guid id) {
            _isNullInstance = false;
			Initialize(id);
		}

        /// <summary>
        /// Wraps a row the caller already fetched, with no database call, and keeps it so a later
        /// Save updates it in place.
        /// </summary>
        public Dimission(System.Data.DataRow row)
        {
            _isNullInstance = false;
            _valueCache = row;
            Initialize(_valueCache);
        }

        private void Initialize(System.Guid id)
        {
            // Queries by the id's string form; if several rows come back only the first is used.
            System.Data.DataTable dt = DimissionDB.Instance.GetEntityData(id.ToString());
            if (dt.Rows.Count == 0)
            {
                // An id with no matching row throws ArgumentNullException out of the constructor.
                throw new System.ArgumentNullException();
            }
            _valueCache = dt.Rows[0];
            Initialize(_valueCache);
        }

        private void Initialize(System.Data.DataRow row)
        {
			// These column names must match the ones CopyTo writes back. DbUtils converts each
			// cell to the field's type.
			_jobTitleClassID = DbUtils.GetGuidValue(row["JobTitleClassID"]);
			_outOfPositionManageUnitID = DbUtils.GetGuidValue(row["OutOfPositionManageUnitID"]);
			_typeID = DbUtils.GetGuidValue(row["TypeID"]);
			_jobID = DbUtils.GetGuidValue(row["JobID"]);
			_jobLevelID = DbUtils.GetGuidValue(row["JobLevelID"]);
			_jobTitleID = DbUtils.GetGuidValue(row["JobTitleID"]);
			_departmentID = DbUtils.GetGuidValue(row["DepartmentID"]);
			_reason = DbUtils.GetGuidValue(row["Reason"]);
			_processInsID = DbUtils.GetGuidValue(row["ProcessInsID"]);
			_id = DbUtils.GetGuidValue(row["ID"]);
			_em_id = DbUtils.GetGuidValue(row["EM_ID"]);
			_positionID = DbUtils.GetGuidValue(row["PositionID"]);
			_jobTitleClass = DbUtils.GetStringValue(row["JobTitleClass"]);
			_dimissionType = DbUtils.GetStringValue(row["DimissionType"]);
			_description = DbUtils.GetStringValue(row["Description"]);
			_jobName = DbUtils.GetStringValue(row["JobName"]);
			_jobLevelName = DbUtils.GetStringValue(row["JobLevelName"]);
			_jobTitle = DbUtils.GetStringValue(row["JobTitle"]);
			_employeeName = DbUtils.GetStringValue(row["EmployeeName"]);
			_positionName = DbUtils.GetStringValue(row["PositionName"]);
			_deptName = DbUtils.GetStringValue(row["DeptName"]);
			_isValidStatus = DbUtils.GetInt32Value(row["IsValidStatus"]);
			_disposeState = DbUtils.GetInt32Value(row["FDisposeState"]);
			_approveDate = DbUtils.GetDateTimeValue(row["ApproveDate"]);
			_dimissionDate = DbUtils.GetDateTimeValue(row["DimissionDate"]);
			_noticeDate = DbUtils.GetDateTimeValue(row["NoticeDate"]);
			_applicationDate = DbUtils.GetDateTimeValue(row["ApplicationDate"]);
			_fSourceType = DbUtils.GetInt32Value(row["FSourceType"]);
		}

		/// <summary>
		/// Each property below only reads or writes its backing field, and changes stay in memory
		/// until a save.
		/// </summary>
		public System.Guid JobTitleClassID{ 
			get{ return _jobTitleClassID; }
			set{ 
				
					_jobTitleClassID = value;
				
			}
		}
		
		public System.Guid OutOfPositionManageUnitID{ 
			get{ return _outOfPositionManageUnitID; }
			set{ 
				
					_outOfPositionManageUnitID = value;
				
			}
		}
		
		public System.Guid TypeID{ 
			get{ return _typeID; }
			set{ 
				
					_typeID = value;
				
			}
		}
		
		public System.Guid JobID{ 
			get{ return _jobID; }
			set{ 
				
					_jobID = value;
				
			}
		}
		
		public System.Guid JobLevelID{ 
			get{ return _jobLevelID; }
			set{ 
				
					_jobLevelID = value;
				
			}
		}
		
		public System.Guid JobTitleID{ 
			get{ return _jobTitleID; }
			set{ 
				
					_jobTitleID = value;
				
			}
		}
		
		public System.Guid DepartmentID{ 
			get{ return _departmentID; }
			set{ 
				
					_departmentID = value;
				
			}
		}
		
		public System.Guid Reason{ 
			get{ return _reason; }
			set{ 
				
					_reason = value;
				
			}
		}
		
		public System.Guid ProcessInsID{ 
			get{ return _processInsID; }
			set{ 
				
					_processInsID = value;
				
			}
		}
		
		public System.Guid ID{ 
			get{ return _id; }
			set{ 
				
					_id = value;
				
			}
		}
		
		public System.Guid EM_ID{ 
			get{ return _em_id; }
			set{ 
				
					_em_id = value;
				
			}
		}
		
		public System.Guid PositionID{ 
			get{ return _positionID; }
			set{ 
				
					_positionID = value;
				
			}
		}
		
		public string JobTitleClass{ 
			get{ return _jobTitleClass; }
			set{ 
				
					_jobTitleClass = value;
				
			}
		}
		
		public string DimissionType{ 
			get{ return _dimissionType; }
			set{ 
				
					_dimissionType = value;
				
			}
		}
		
		public string Description{ 
			get{ return _description; }
			set{ 
				
					_description = value;
				
			}
		}
		
		public string JobName{ 
			get{ return _jobName; }
			set{ 
				
					_jobName = value;
				
			}
		}
		
		public string JobLevelName{ 
			get{ return _jobLevelName; }
			set{ 
				
					_jobLevelName = value;
				
			}
		}
		
		public string JobTitle{ 
			get{ return _jobTitle; }
			set{ 
				
					_jobTitle = value;
				
			}
		}
		
		public string EmployeeName{ 
			get{ return _employeeName; }
			set{ 
				
					_employeeName = value;
				
			}
		}
		
		public string PositionName{ 
			get{ return _positionName; }
			set{ 
				
					_positionName = value;
				
			}
		}
		
		public string DeptName{ 
			get{ return _deptName; }
			set{ 
				
					_deptName = value;
				
			}
		}
		
		public int IsValidStatus{ 
			get{ return _isValidStatus; }
			set{ 
				
					_isValidStatus = value;
				
			}
		}
		
		public int DisposeState{ 
			get{ return _disposeState; }
			set{ 
				
					_disposeState = value;
				
			}
		}
		
		public DateTime ApproveDate{ 
			get{ return _approveDate; }
			set{ 
				
					_approveDate = value;
				
			}
		}
		
		public DateTime DimissionDate{ 
			get{ return _dimissionDate; }
			set{ 
				
					_dimissionDate = value;
				
			}
		}
		
		public DateTime NoticeDate{ 
			get{ return _noticeDate; }
			set{ 
				
					_noticeDate = value;
				
			}
		}
		
		public DateTime ApplicationDate{ 
			get{ return _applicationDate; }
			set{ 
				
					_applicationDate = value;
				
			}
		}
		
		public int SourceType{ 
			get{ return _fSourceType; }
			set{ 
				
					_fSourceType = value;
				
			}
		}
		
        /// <summary>
        /// Inserts when the record is new, otherwise updates the cached row, without opening a
        /// transaction of its own. After an insert, a second Save updates the same row.
        /// </summary>
        public void Save()
        {
            if (_isNullInstance)
            {
                DoInsert();
                return;
            }
            DoUpdate();
        }

        /// <summary>
        /// Makes the same insert-or-update choice as Save, but passes the chosen method as a
        /// delegate to RunInTransaction.Run.
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransaction trans = new RunInTransaction();
            RunInTransactionDelegate todo;
            if (_isNullInstance)
            {
                todo = new RunInTransactionDelegate(DoInsert);
            }
            else
            {
                todo = new RunInTransactionDelegate(DoUpdate);
            }
            trans.Run(todo);
            trans.Dispose();
        }

        /// <summary>
        /// Deletes by the current ID inside a transaction. The in-memory fields, the cached row and
        /// _isNullInstance are left unchanged.
        /// </summary>
        public void Delete()
        {
            RunInTransaction trans = new RunInTransaction();
            RunInTransactionDelegate todo = new RunInTransactionDelegate(DoDelete);
            trans.Run(todo);
            trans.Dispose();
        }

        /// <summary>
        /// Asks DimissionDB whether any record holds the given value in the given field.
        /// </summary>
        public static bool Exist(string fieldName,string fieldValue)
        {
            return DimissionDB.Instance.Exist(fieldName,fieldValue);
        }
        /// <summary>
        /// Multi-field form; the name and value arrays are passed to DimissionDB unchanged.
        /// </summary>
        public static bool Exist(string[] fieldNames, string[] fieldValues)
        {
            return DimissionDB.Instance.Exist(fieldNames, fieldValues);
        }

        /// <summary>
        /// Returns true when hrms_jobSchedulers holds a task that meets all of these conditions:
        /// its name contains Dimission, its Args contain the employee id and later the position id,
        /// its StartAtTime equals apvdate exactly, and its ConnectionString equals 5.
        /// </summary>
        public static bool IsLost(System.Guid em_id, System.Guid posid, System.DateTime apvdate)
        {
            System.Data.DataTable dt;
            // Both ids are spliced into one LIKE pattern shaped %emp%pos%, so order matters: Args
            // must show the employee id before the position id. Only the date is sent as a
            // parameter.
            string strSQL = @"SELECT 1 FROM hrms_jobSchedulers
							WHERE TaskName LIKE '%Dimission%' AND
							Args LIKE '%" + em_id.ToString() + "%" + posid.ToString() + "%' AND StartAtTime=? AND ConnectionString=5";
            DbUtils.RunSelectCommand(strSQL, out dt, DbUtils.MakeDateTimeInParam("", apvdate));
            // One or more matching rows yield true.
            if (dt.Rows.Count > 0) 
                return true;
            else 
                return false;
        }

        /// <summary>
        /// Builds a fresh row from DimissionDB's empty table, fills it from the fields and saves
        /// that table.
        /// </summary>
        private void DoInsert()
        {
            DataTable currentTable = DimissionDB.Instance.EmptyTable;
            DataRow row = currentTable.NewRow();
            CopyTo(row);
            currentTable.Rows.Add(row);
            DimissionDB.Instance.Save(currentTable);
            // Keeping the inserted row is what lets later saves go through DoUpdate; without it
            // _valueCache would stay null and CopyTo would throw.
            _valueCache = row;
            _isNullInstance = false;
        }

        /// <summary>
        /// Writes the fields into the cached row and saves that row's whole table. This relies on
        /// _valueCache, which only the loading constructors and DoInsert set.
        /// </summary>
        private void DoUpdate()
        {
            CopyTo(_valueCache);
            DimissionDB.Instance.Save(_valueCache.Table);

        }

        private void DoDelete()
        {
            // Deletes by the string form of ID; on a new record that was never given an ID, this
            // is Guid.Empty.
            DimissionDB.Instance.Delete(ID.ToString());
        }

        /// <summary>
        /// Copies every property into the row under the same column names Initialize reads, and
        /// throws ArgumentNullException for a null row.
        /// </summary>
        private void CopyTo(System.Data.DataRow row)
        {
            if (row == null)
            {
                throw new System.ArgumentNullException();
            }

			row["JobTitleClassID"] = DbUtils.GetNullValue(JobTitleClassID);
			row["OutOfPositionManageUnitID"] = DbUtils.GetNullValue(OutOfPositionManageUnitID);
			row["TypeID"] = DbUtils.GetNullValue(TypeID);
			row["JobID"] = DbUtils.GetNullValue(JobID);
			row["JobLevelID"] = DbUtils.GetNullValue(JobLevelID);
			row["JobTitleID"] = DbUtils.GetNullValue(JobTitleID);
			row["DepartmentID"] = DbUtils.GetNullValue(DepartmentID);
			row["Reason"] = DbUtils.GetNullValue(Reason);
			row["ProcessInsID"] = DbUtils.GetNullValue(ProcessInsID);
			row["ID"] = DbUtils.GetNullValue(ID);
			row["EM_ID"] = DbUtils.GetNullValue(EM_ID);
			row["PositionID"] = DbUtils.GetNullValue(PositionID);
			row["JobTitleClass"] = DbUtils.GetNullValue(JobTitleClass);
			row["DimissionType"] = DbUtils.GetNullValue(DimissionType);
			row["Description"] = DbUtils.GetNullValue(Description);
			row["JobName"] = DbUtils.GetNullValue(JobName);
			row["JobLevelName"] = DbUtils.GetNullValue(JobLevelName);
			row["JobTitle"] = DbUtils.GetNullValue(JobTitle);
			row["EmployeeName"] = DbUtils.GetNullValue(EmployeeName);
			row["PositionName"] = DbUtils.GetNullValue(PositionName);
			row["DeptName"] = DbUtils.GetNullValue(DeptName);
			row["IsValidStatus"] = DbUtils.GetNullValue(IsValidStatus);
			row["FDisposeState"] = DbUtils.GetNullValue(DisposeState);
			row["ApproveDate"] = DbUtils.GetNullValue(ApproveDate);
			row["DimissionDate"] = DbUtils.GetNullValue(DimissionDate);
			row["NoticeDate"] = DbUtils.GetNullValue(NoticeDate);
			row["ApplicationDate"] = DbUtils.GetNullValue(ApplicationDate);
			// SourceType goes through GetInt32Value rather than GetNullValue, so it is written as
			// a plain int.
			row["FSourceType"] = DbUtils.GetInt32Value(SourceType);
		}
			
    }
}
