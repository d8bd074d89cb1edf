/*
 * Maps one retirement record between a RetireDB row and typed properties, and keeps the loaded
 * DataRow so later saves write back into it. A Retire built with no arguments is treated as new:
 * its first Save inserts a fresh row from RetireDB's empty table and then switches the object to
 * update mode. One built from an ID or a row copies that row's columns into fields and saves by
 * updating it. SaveWithTrans and Delete run the same insert, update or delete steps inside a
 * RunInTransaction. RetireCollection is a typed list that builds each Retire by loading it by the
 * GUID in the first column of a reader or table.
 */
using System;
using System.Collections;
using System.Data;
using System.EnterpriseServices;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow{
/// <summary>
/// Retire
/// </summary>
public class Retire {
#region private fields
		/// <summary>
		/// The DataRow this object reads from and writes back to. It is null until a row is loaded
		/// or an insert has run, and DoUpdate relies on it being set.
		/// </summary>
		private DataRow _valueCache;
		/// <summary>
		/// True only for an object made by the parameterless constructor that has not yet been
		/// inserted; Save and SaveWithTrans use it to choose insert over update.
		/// </summary>
		private bool _isNullInstance;
		public Retire() {
			_isNullInstance = true;
    }
		public Retire(Guid ID) {
			_isNullInstance = false;
			Initialize(ID);
    }
		public Retire(DataRow row) {
			_isNullInstance = false;
			// The caller's row is kept as the cache, so a later Save writes the property values
			// into that same row and saves the table it belongs to.
			_valueCache = row;
			Initialize(_valueCache);
    }
		private void Initialize(Guid ID) {
			// The ID is passed in string form, and only the first returned row is used.
			DataTable table = RetireDB.Instance.GetEntityData(ID.ToString());
			// When no row matches, the constructor raises ArgumentNullException rather than
			// returning an empty object.
			if (table.Rows.Count == 0)
				throw new ArgumentNullException();
			_valueCache = table.Rows[0];
			Initialize(_valueCache);
    }
		private void Initialize(DataRow row) {
			// Each named column must exist in the row, or the DataRow indexer throws
			// ArgumentException. Values are read through the DbUtils helper for their type, and
			// CopyTo writes back under the same names.
			_outofpositionmanageunitid = DbUtils.GetGuidValue(row["OutOfPositionManageUnitID"]); ;
			_jobid = DbUtils.GetGuidValue(row["JobID"]); ;
			_joblevelid = DbUtils.GetGuidValue(row["JobLevelID"]); ;
			_retirereason = DbUtils.GetGuidValue(row["RetireReason"]); ;
			_positionid = DbUtils.GetGuidValue(row["PositionID"]); ;
			_jobtitleid = DbUtils.GetGuidValue(row["JobTitleID"]); ;
			_jobtitleclassid = DbUtils.GetGuidValue(row["JobTitleClassID"]); ;
			_id = DbUtils.GetGuidValue(row["ID"]); ;
			_em_id = DbUtils.GetGuidValue(row["EM_ID"]); ;
			_unitid = DbUtils.GetGuidValue(row["UnitID"]); ;
			_joblevelname = DbUtils.GetStringValue(row["JobLevelName"]); ;
			_retiretype = DbUtils.GetStringValue(row["RetireType"]); ;
			_description = DbUtils.GetStringValue(row["Description"]); ;
			_jobtitle = DbUtils.GetStringValue(row["JobTitle"]); ;
			_jobtitleclass = DbUtils.GetStringValue(row["JobTitleClass"]); ;
			_jobname = DbUtils.GetStringValue(row["JobName"]); ;
			_employeename = DbUtils.GetStringValue(row["EmployeeName"]); ;
			_unit = DbUtils.GetStringValue(row["Unit"]); ;
			_position = DbUtils.GetStringValue(row["Position"]); ;
			_isvalidstatus = DbUtils.GetInt32Value(row["IsValidStatus"]); ;
			_retiredate = DbUtils.GetDateTimeValue(row["RetireDate"]); ;
			_applicationdate = DbUtils.GetDateTimeValue(row["ApplicationDate"]); ;
			_approvedate = DbUtils.GetDateTimeValue(row["ApproveDate"]); ;
			// FSourceType is exposed through the SourceType property; it is the only field whose
			// property name differs from its column name.
			_fSourceType= DbUtils.GetInt32Value(row["FSourceType"]);
    }
		#endregion
#region public fields
		private Guid _outofpositionmanageunitid;
		private Guid _jobid;
		private Guid _joblevelid;
		private Guid _retirereason;
		private Guid _positionid;
		private Guid _jobtitleid;
		private Guid _jobtitleclassid;
		private Guid _id;
		private Guid _em_id;
		private Guid _unitid;
		private string _joblevelname;
		private string _retiretype;
		private string _description;
		private string _jobtitle;
		private string _jobtitleclass;
		private string _jobname;
		private string _employeename;
		private string _unit;
		private string _position;
		private int _isvalidstatus;
		private DateTime _retiredate;
		private DateTime _applicationdate;
		private DateTime _approvedate;
		private int _fSourceType;
		public Guid OutOfPositionManageUnitID {
			get { return _outofpositionmanageunitid;}
			set { _outofpositionmanageunitid = value;}
		}
		public Guid JobID {
			get { return _jobid;}
			set { _jobid = value;}
		}
		public Guid JobLevelID {
			get { return _joblevelid;}
			set { _joblevelid = value;}
		}
		public Guid RetireReason {
			get { return _retirereason;}
			set { _retirereason = value;}
		}
		public Guid PositionID {
			get { return _positionid;}
			set { _positionid = value;}
		}
		public Guid JobTitleID {
			get { return _jobtitleid;}
			set { _jobtitleid = value;}
		}
		public Guid JobTitleClassID {
			get { return _jobtitleclassid;}
			set { _jobtitleclassid = value;}
		}
		public Guid ID {
			get { return _id;}
			set { _id = value;}
		}
		public Guid EM_ID {
			get { return _em_id;}
			set { _em_id = value;}
		}
		public Guid UnitID {
			get { return _unitid;}
			set { _unitid = value;}
		}
		public string JobLevelName {
			get { return _joblevelname;}
			set { _joblevelname = value;}
		}
		public string RetireType {
			get { return _retiretype;}
			set { _retiretype = value;}
		}
		public string Description {
			get { return _description;}
			set { _description = value;}
		}
		public string JobTitle {
			get { return _jobtitle;}
			set { _jobtitle = value;}
		}
		public string JobTitleClass {
			get { return _jobtitleclass;}
			set { _jobtitleclass = value;}
		}
		public string JobName {
			get { return _jobname;}
			set { _jobname = value;}
		}
		public string EmployeeName {
			get { return _employeename;}
			set { _employeename = value;}
		}
		public string Unit {
			get { return _unit;}
			set { _unit = value;}
		}
		public string Position {
			get { return _position;}
			set { _position = value;}
		}
		public int IsValidStatus {
			get { return _isvalidstatus;}
			set { _isvalidstatus = value;}
		}
		public DateTime RetireDate {
			get { return _retiredate;}
			set { _retiredate = value;}
		}
		public DateTime ApplicationDate {
			get { return _applicationdate;}
			set { _applicationdate = value;}
		}
		public DateTime ApproveDate {
			get { return _approvedate;}
			set { _approvedate = value;}
		}
		public int SourceType {
			get { return _fSourceType;}
			set { _fSourceType = value;}
		}
		#endregion
#region public methods
		/// <summary>
		/// Chooses insert or update from _isNullInstance, without a transaction. A first insert
		/// clears the flag, so calling Save twice on a new object inserts once and then updates the
		/// same row.
		/// </summary>
		public void Save() {
			if (_isNullInstance){
				DoInsert();
        }else {
          DoUpdate();
        }
    }
		public void SaveWithTrans() {
      // Binds DoInsert or DoUpdate as a RunInTransactionDelegate, so the step Save would choose
      // runs inside the RunInTransaction instead.
      RunInTransaction transaction = new RunInTransaction();
      RunInTransactionDelegate del;
			if (_isNullInstance){
          del = new RunInTransactionDelegate(DoInsert);
        }else {
          del = new RunInTransactionDelegate(DoUpdate);
        }
      transaction.Run(del);
      transaction.Dispose();
    }
		public void Delete() {
            RunInTransaction transaction = new RunInTransaction();
            // Deletes by the current ID property, so it acts on any instance whose ID is set,
            // including one never saved. The cached row and _isNullInstance are left as they were.
            RunInTransactionDelegate del = new RunInTransactionDelegate(DoDelete);
            transaction.Run(del);
            transaction.Dispose();
    }
		/// <param name="fieldName">
		/// 域名称
		/// </param>
		/// <param name="fieldValue">
		/// 域值
		/// </param>
		/// <returns>
		/// 是否在数据库中存在该域值
		/// </returns>
		public static bool Exist(string fieldName, string fieldValue) {
			// Asks RetireDB whether a record has the given value in the named column; the array
			// overload passes parallel arrays of names and values.
			return (RetireDB.Instance.Exist(fieldName, fieldValue));
        }
		public static bool Exist(string[] fieldNames, string[] fieldValues) {
			return (RetireDB.Instance.Exist(fieldNames, fieldValues));
        }
		#endregion
#region private methods
		private void DoInsert() {
      // The row is created from RetireDB's empty table so it has the right columns before CopyTo
      // fills them.
      DataTable dt = RetireDB.Instance.EmptyTable;
      DataRow row = dt.NewRow();
			CopyTo(row);
      dt.Rows.Add(row);
			RetireDB.Instance.Save(dt);
			// Keeping the inserted row and clearing the flag makes every later Save or
			// SaveWithTrans an update of this same row.
			_valueCache = row;
			_isNullInstance = false;
    }
		private void DoUpdate() {
			// Overwrites the cached row's columns with the current property values, then passes
			// the whole owning table, including any other rows it holds, to RetireDB.Save.
			CopyTo(_valueCache);
			RetireDB.Instance.Save(_valueCache.Table);
    }
		private void DoDelete() {
			RetireDB.Instance.Delete(ID.ToString());
    }
		private void CopyTo(DataRow row) {
			// A null row raises ArgumentNullException before any column is written.
			if (row == null)
				throw new ArgumentNullException();
			row["OutOfPositionManageUnitID"] = DbUtils.GetNullValue(OutOfPositionManageUnitID); ;
			row["JobID"] = DbUtils.GetNullValue(JobID); ;
			row["JobLevelID"] = DbUtils.GetNullValue(JobLevelID); ;
			row["RetireReason"] = DbUtils.GetNullValue(RetireReason); ;
			row["PositionID"] = DbUtils.GetNullValue(PositionID); ;
			row["JobTitleID"] = DbUtils.GetNullValue(JobTitleID); ;
			row["JobTitleClassID"] = DbUtils.GetNullValue(JobTitleClassID); ;
			row["ID"] = DbUtils.GetNullValue(ID); ;
			row["EM_ID"] = DbUtils.GetNullValue(EM_ID); ;
			row["UnitID"] = DbUtils.GetNullValue(UnitID); ;
			row["JobLevelName"] = DbUtils.GetNullValue(JobLevelName); ;
			row["RetireType"] = DbUtils.GetNullValue(RetireType); ;
			row["Description"] = DbUtils.GetNullValue(Description); ;
			row["JobTitle"] = DbUtils.GetNullValue(JobTitle); ;
			row["JobTitleClass"] = DbUtils.GetNullValue(JobTitleClass); ;
			row["JobName"] = DbUtils.GetNullValue(JobName); ;
			row["EmployeeName"] = DbUtils.GetNullValue(EmployeeName); ;
			row["Unit"] = DbUtils.GetNullValue(Unit); ;
			row["Position"] = DbUtils.GetNullValue(Position); ;
			row["IsValidStatus"] = DbUtils.GetNullValue(IsValidStatus); ;
			row["RetireDate"] = DbUtils.GetNullValue(RetireDate); ;
			row["ApplicationDate"] = DbUtils.GetNullValue(ApplicationDate); ;
			row["ApproveDate"] = DbUtils.GetNullValue(ApproveDate); ;
			row["FSourceType"] = DbUtils.GetInt32Value(SourceType);
		}
		#endregion

		#region 根据雇员获取离职日期
		public static DateTime GetEmployeeReitreDate(Guid emid)
		{
			// Looks up the date by employee GUID alone; no Retire instance or cached row is
			// involved.
			return RetireDB.GetEmployeeReitreDate(emid);
		}
		#endregion
	}

/// <summary>
/// RetireCollection
/// </summary>
public class RetireCollection: ICollection {
#region Constructor
		/// <summary>
		/// Each record's first column must hold a GUID. Every ID then triggers a separate RetireDB
		/// load through the Retire(Guid) constructor, so n records mean n lookups, and an ID with
		/// no row throws partway through.
		/// </summary>
		public RetireCollection(IDataReader datareader) {
			if (datareader == null)
				throw new ArgumentNullException("datareader" );
            _arrayList = new ArrayList();
			try {
			while (datareader.Read()) {
				Guid ID = datareader.GetGuid(0);
				Add(new Retire(ID));
            }
            } finally {
            // The reader is closed even when a load throws, so the caller does not have to close
            // it.
            datareader.Close();
            }
        }
		public RetireCollection() {
            _arrayList = new ArrayList();
        }
		public RetireCollection(DataTable dataTable) {
			if (dataTable == null)
				throw new ArgumentNullException("dataTable" );
            // Capacity is preset to the row count. Each row's first cell is cast to Guid and
            // reloaded by ID, so the table's other columns are not used, and a DBNull or non-GUID
            // first cell throws InvalidCastException.
            _arrayList = new ArrayList(dataTable.Rows.Count);
			foreach (DataRow dr in dataTable.Rows) {
				Guid ID = (Guid)dr[0];
				Add(new Retire(ID));
            }
        }
		#endregion
#region collection methods
		public int Count {
			get{
				return _arrayList.Count;
            }
        }
		public bool IsSynchronized {
			get {
				return _arrayList.IsSynchronized;
            }
        }
		public object SyncRoot {
			get {
				return _arrayList.SyncRoot;
            }
        }
		public void CopyTo(Array array, int index) {
			_arrayList.CopyTo(array, index);
        }
		public System.Collections.IEnumerator GetEnumerator() {
			return _arrayList.GetEnumerator();
        }
		private ArrayList _arrayList;
		public Retire this[int index] {
			get {
				// Casts the stored item back to Retire; the ICollection members above delegate
				// straight to the inner ArrayList.
				return (Retire)_arrayList[index];
            }
        }
		public int Add(Retire item) {
			return _arrayList.Add(item);
        }
		public void RemoveAt(int index) {
			_arrayList.RemoveAt(index);
        }
		public void Remove(Retire item) {
			// ArrayList.Remove drops the first item equal to the argument. Retire defines no
			// Equals, so only the same instance matches.
			_arrayList.Remove(item);
        }
		#endregion
	}
}
