/*
 * Maps one transfer-in record between a database row and typed fields, and writes it back. An
 * instance made with the parameterless constructor counts as new, so Save inserts it. One built
 * from an ID or a DataRow keeps its source row in _valueCache, and Save writes the fields back
 * into that row. Loading goes through Initialize(DataRow), and writing goes through CopyTo, both
 * using DbUtils conversions. TransferInCollection turns the first column of a reader or table into
 * IDs and loads each record separately, so a collection of n records costs n further queries.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 详细信息
	/// </summary>
	public class TransferIn
	{
		#region 私有字段

		/// <summary>
		/// The row this instance was loaded from or inserted as. DoUpdate copies the fields into it
		/// and saves its Table, so it must stay attached to a table.
		/// </summary>
		private DataRow _valueCache;
		/// <summary>
		/// True means no database row exists yet. Save and SaveWithTrans use it to choose between
		/// insert and update, and DoInsert clears it once the insert has saved.
		/// </summary>
		private bool _isNullInstance;
		
		private Guid _c_jobid;
		private Guid _c_joblevelid;
		private Guid _c_unitid;
		private Guid _c_positionid;
		private Guid _c_jobtitleid;
		private Guid _id;
		private Guid _transferoutid;
		private Guid _em_id;
		private string _c_jobtitlename;
		private string _c_jobname;
		private string _c_joblevelname;
		private string _employeename;
		private string _c_unitname;
		private string _c_positionname;
		private float _c_salary;
		private string _transferinworkresult;
		private int _isvalidstatus;
		private DateTime _reckondate;
		private DateTime _transferindate;
		private DateTime _applicationdate;
		private DateTime _approvedate;
		private DateTime _paEffectiveDate;
		private Guid _transferintype;
		private string _remark;
		

		#endregion	

		#region 构造函数

		public TransferIn()
		{
			// A new record: the first Save inserts it, and every field starts at its type's
			// default.
			_isNullInstance = true;
		}

		///<summary>
		/// GetData By ID
		///</summary>
		public TransferIn( System.Guid ID)
		{
			_isNullInstance =false;
			// Loads immediately from TransferInDB, so this constructor hits the database and
			// throws if the ID is not found.
			Initialize(ID);
		}

		public TransferIn(DataRow row)
		{
			_isNullInstance =false;
			// The caller's row itself is kept, not a copy, so a later Save writes into that row
			// and saves the table it belongs to.
			_valueCache = row ;
			Initialize(_valueCache);
		}

		/// <summary>
		/// Initialize a new class instance
		/// </summary>
		
		private void Initialize(Guid ID)
		{
			DataTable dataTable;
			// The Guid is passed as its string form, and only the first returned row is used.
			dataTable = TransferInDB.Instance.GetEntityData(ID.ToString());
			if (dataTable.Rows.Count == 0)
			{
				// A missing record surfaces as an ArgumentNullException rather than as a null
				// instance.
				throw new ArgumentNullException();
			}
			_valueCache = dataTable.Rows[0];
			Initialize(_valueCache);
		}

		private void Initialize(DataRow row)
		{
		
			// Every column named here must exist in the row, or the DataRow indexer throws. A row
			// from a narrower query cannot be used.
			_c_jobid = DbUtils.GetGuidValue(row["C_JobID"]);			
			_c_joblevelid = DbUtils.GetGuidValue(row["C_JobLevelID"]);			
			_c_unitid = DbUtils.GetGuidValue(row["C_UnitID"]);			
			_c_positionid = DbUtils.GetGuidValue(row["C_PositionID"]);			
			_c_jobtitleid = DbUtils.GetGuidValue(row["C_JobTitleID"]);			
			_id = DbUtils.GetGuidValue(row["ID"]);			
			_transferoutid = DbUtils.GetGuidValue(row["TransferOutID"]);			
			_em_id = DbUtils.GetGuidValue(row["EM_ID"]);			
			_c_jobtitlename = DbUtils.GetStringValue(row["C_JobTitleName"]);			
			_c_jobname = DbUtils.GetStringValue(row["C_JobName"]);			
			_c_joblevelname = DbUtils.GetStringValue(row["C_JobLevelName"]);			
			_employeename = DbUtils.GetStringValue(row["EmployeeName"]);			
			_c_unitname = DbUtils.GetStringValue(row["C_UnitName"]);			
			_c_positionname = DbUtils.GetStringValue(row["C_PositionName"]);			
			//调入时需要引薪资标准，但查询出来的薪资标准列都为NULL，现将如果查询出来的薪资标准为NULL时，默认赋薪资标准为0
			if(row["C_Salary"]!=null)
			{
				// The column value is turned into a string before DbUtils.GetFloatValue parses it
				// into the float field.
				_c_salary =Kingdee.ERP.HRMS.Data.DbUtils.GetFloatValue(row["C_Salary"].ToString());
			}else
			{
				_c_salary =0 ; 
			}
			_transferinworkresult = DbUtils.GetStringValue(row["TransferInWorkResult"]);			
			_isvalidstatus = DbUtils.GetInt32Value(row["IsValidStatus"]);			
			_reckondate = DbUtils.GetDateTimeValue(row["ReckonDate"]);			
			_transferindate = DbUtils.GetDateTimeValue(row["TransferInDate"]);			
			_applicationdate = DbUtils.GetDateTimeValue(row["ApplicationDate"]);			
			_approvedate = DbUtils.GetDateTimeValue(row["ApproveDate"]);			
			// The property PaEffectiveDate is backed by the column FPAEffectiveDate, both here and
			// in CopyTo.
			_paEffectiveDate = DbUtils.GetDateTimeValue(row["FPAEffectiveDate"]);			
			// Read as "Transferintype" here but written as "transferintype" in CopyTo.
			// DataColumnCollection falls back to a case-insensitive name match, so both resolve to
			// one column.
			_transferintype = DbUtils.GetGuidValue(row["Transferintype"]);			
			_remark = DbUtils.GetStringValue(row["remark"]);
		}

		#endregion

		#region 公共属性
		
		///<summary>
		///调后职务
		///</summary>

		public Guid C_JobID
		{
			get{ return _c_jobid;} 
			set{ _c_jobid = value;} 
		}
		
		///<summary>
		///调后职级
		///</summary>

		public Guid C_JobLevelID
		{
			get{ return _c_joblevelid;} 
			set{ _c_joblevelid = value;} 
		}
		
		///<summary>
		///调后部门
		///</summary>

		public Guid C_UnitID
		{
			get{ return _c_unitid;} 
			set{ _c_unitid = value;} 
		}
		
		///<summary>
		///调后岗位
		///</summary>

		public Guid C_PositionID
		{
			get{ return _c_positionid;} 
			set{ _c_positionid = value;} 
		}
		
		///<summary>
		///调后职称
		///</summary>

		public Guid C_JobTitleID
		{
			get{ return _c_jobtitleid;} 
			set{ _c_jobtitleid = value;} 
		}
		
		///<summary>
		///ID
		///</summary>

		public Guid ID
		{
			get{ return _id;} 
			set{ _id = value;} 
		}
		
		///<summary>
		///转出Id
		///</summary>

		public Guid TransferOutID
		{
			get{ return _transferoutid;} 
			set{ _transferoutid = value;} 
		}
		
		///<summary>
		///员工ID
		///</summary>

		public Guid EM_ID
		{
			get{ return _em_id;} 
			set{ _em_id = value;} 
		}
		
		///<summary>
		///调后职称
		///</summary>

		public string C_JobTitleName
		{
			get{ return _c_jobtitlename;} 
			set{ _c_jobtitlename = value;} 
		}
		
		///<summary>
		///调后职务
		///</summary>

		public string C_JobName
		{
			get{ return _c_jobname;} 
			set{ _c_jobname = value;} 
		}
		
		///<summary>
		///调后职级
		///</summary>

		public string C_JobLevelName
		{
			get{ return _c_joblevelname;} 
			set{ _c_joblevelname = value;} 
		}
		
		///<summary>
		///员工名称
		///</summary>

		public string EmployeeName
		{
			get{ return _employeename;} 
			set{ _employeename = value;} 
		}
		
		///<summary>
		///调后部门
		///</summary>

		public string C_UnitName
		{
			get{ return _c_unitname;} 
			set{ _c_unitname = value;} 
		}
		
		///<summary>
		///调后岗位
		///</summary>

		public string C_PositionName
		{
			get{ return _c_positionname;} 
			set{ _c_positionname = value;} 
		}
		
		///<summary>
		///调后薪资标准
		///</summary>

		public float C_Salary
		{
			get{ return _c_salary;} 
			set{ _c_salary = value;} 
		}
		
		///<summary>
		///转入后拟任岗位
		///</summary>

		public string TransferInWorkResult
		{
			get{ return _transferinworkresult;} 
			set{ _transferinworkresult = value;} 
		}
		
		///<summary>
		///是否失效
		///</summary>

		public int IsValidStatus
		{
			get{ return _isvalidstatus;} 
			set{ _isvalidstatus = value;} 
		}
		
		///<summary>
		///计算工龄日
		///</summary>

		public DateTime ReckonDate
		{
			get{ return _reckondate;} 
			set{ _reckondate = value;} 
		}
		
		///<summary>
		///调动生效日期
		///</summary>

		public DateTime TransferInDate
		{
			get{ return _transferindate;} 
			set{ _transferindate = value;} 
		}
		
		///<summary>
		///申请操作日期
		///</summary>

		public DateTime ApplicationDate
		{
			get{ return _applicationdate;} 
			set{ _applicationdate = value;} 
		}
		
		///<summary>
		///批准日期
		///</summary>

		public DateTime ApproveDate
		{
			get{ return _approvedate;} 
			set{ _approvedate = value;} 
		}
		
		///<summary>
		///任职岗位生效日期
		///</summary>

		public DateTime PaEffectiveDate
		{
			get{ return _paEffectiveDate;} 
			set{ _paEffectiveDate = value;} 
		}
		
		///<summary>
		///调动类型FPerfomanceAuditType
		///</summary>

		public Guid TransferInType
		{
			get{ return _transferintype;} 
			set{ _transferintype = value;} 
		}
		
		///<summary>
		///备注
		///</summary>

		public string Remark
		{
			get{ return _remark;} 
			set{ _remark = value;} 
		}
		
		#endregion

		#region CURD 操作
		
		/// <summary>
		/// Create OR Update 
		/// </summary>
		public void Save()
		{
			// Runs without a transaction; use SaveWithTrans when the write must be transactional.
			if (_isNullInstance)
			{
				DoInsert();
				return;
			}
			DoUpdate();
		}

		public void SaveWithTrans()
		{
			// Same insert-or-update choice as Save, but the chosen method runs through
			// RunInTransaction, which is disposed after Run returns.
			RunInTransaction runInTrans = new RunInTransaction();
			RunInTransactionDelegate da;
			if (_isNullInstance)
			{
				da = new RunInTransactionDelegate(DoInsert);
			}
			else
			{
				da = new RunInTransactionDelegate(DoUpdate);
			}
			runInTrans.Run(da);		
			runInTrans.Dispose();
		}

		/// <summary>
		/// Delete
		/// </summary>
		public void Delete()
		{
			// Removes the database record by ID inside a transaction. The in-memory fields and
			// _isNullInstance are left unchanged.
			RunInTransaction runInTr = new RunInTransaction();
			RunInTransactionDelegate da = new RunInTransactionDelegate(this.DoDelete);
			runInTr.Run(da);	
		
			 runInTr.Dispose() ;
		}

		/// <summary>
		/// if exist in Database return true
		/// </summary>
		public static bool Exist(string fieldName, string fieldValue)
		{

			return TransferInDB.Instance.Exist(fieldName,fieldValue);
		}

		public static bool Exist(string[] fieldNames, string[] fieldValues)
		{

			// Forwards both arrays unchanged, so any pairing of names with values is decided by
			// TransferInDB.
			return TransferInDB.Instance.Exist(fieldNames,fieldValues);
		}

		#endregion 
		
		#region private method------Do Insert, Update, Delete, and CopyTo(row)


		private void DoInsert()
		{
			//得到一个空表
			DataTable dataTable = TransferInDB.Instance.EmptyTable;
			//创建一行
			DataRow row = dataTable.NewRow();
			//给该行赋值
			CopyTo(row);
			//将该行加到表中
			dataTable.Rows.Add(row);
			//保存改表
			TransferInDB.Instance.Save(dataTable);
			// These two steps run only after TransferInDB.Save returns. A failed insert therefore
			// leaves the instance marked new, and the next Save tries to insert again.
			_valueCache = row;
			// From here on Save updates the cached row instead of inserting a second one.
			_isNullInstance = false;
		}

		private void DoUpdate()
		{
			//给行赋值
			CopyTo(_valueCache);
			//保存改行所在的表
			TransferInDB.Instance.Save(_valueCache.Table);
		}

		private void DoDelete()
		{
			// Uses the ID property as currently set, which may differ from the ID originally
			// loaded.
			TransferInDB.Instance.Delete(ID.ToString());	
		}
		
		private void CopyTo(DataRow row )
		{
			// Guards DoUpdate on an instance whose cache was never set.
			if (row == null)
			{
				throw new ArgumentNullException();
			}
		
			// Each property passes through DbUtils.GetNullValue before storage, mirroring the
			// DbUtils Get*Value conversions used in Initialize.
			row["C_JobID"] = DbUtils.GetNullValue(C_JobID);			
			row["C_JobLevelID"] = DbUtils.GetNullValue(C_JobLevelID);			
			row["C_UnitID"] = DbUtils.GetNullValue(C_UnitID);			
			row["C_PositionID"] = DbUtils.GetNullValue(C_PositionID);			
			row["C_JobTitleID"] = DbUtils.GetNullValue(C_JobTitleID);			
			row["ID"] = DbUtils.GetNullValue(ID);			
			row["TransferOutID"] = DbUtils.GetNullValue(TransferOutID);			
			row["EM_ID"] = DbUtils.GetNullValue(EM_ID);			
			row["C_JobTitleName"] = DbUtils.GetNullValue(C_JobTitleName);			
			row["C_JobName"] = DbUtils.GetNullValue(C_JobName);			
			row["C_JobLevelName"] = DbUtils.GetNullValue(C_JobLevelName);			
			row["EmployeeName"] = DbUtils.GetNullValue(EmployeeName);			
			row["C_UnitName"] = DbUtils.GetNullValue(C_UnitName);			
			row["C_PositionName"] = DbUtils.GetNullValue(C_PositionName);			
			row["C_Salary"] = DbUtils.GetNullValue(C_Salary);			
			row["TransferInWorkResult"] = DbUtils.GetNullValue(TransferInWorkResult);			
			row["IsValidStatus"] = DbUtils.GetNullValue(IsValidStatus);			
			row["ReckonDate"] = DbUtils.GetNullValue(ReckonDate);			
			row["TransferInDate"] = DbUtils.GetNullValue(TransferInDate);			
			row["ApplicationDate"] = DbUtils.GetNullValue(ApplicationDate);			
			row["ApproveDate"] = DbUtils.GetNullValue(ApproveDate);			
			row["FPAEffectiveDate"] = DbUtils.GetNullValue(PaEffectiveDate);			
			row["transferintype"] = DbUtils.GetNullValue(TransferInType);			
			row["remark"] = DbUtils.GetNullValue(Remark);		
		}
		
 
		#endregion
	}

	/// <summary>
	/// Typed wrapper over an ArrayList of TransferIn items, exposing ICollection by delegating
	/// every member to that list.
	/// </summary>
	public class TransferInCollection : System.Collections.ICollection
	{
		public TransferInCollection(IDataReader datareader)
		{
			if (datareader == null)
			{
				throw new ArgumentNullException("datareader");
			}
						
			_arrayList = new System.Collections.ArrayList();
			try
			{
				// Column 0 must hold a Guid. Each ID triggers a separate TransferIn(Guid) load,
				// which runs while this reader is still open.
				while (datareader.Read())
				{
					Guid id = datareader.GetGuid(0);
					Add( new TransferIn(id));

				}
			}
			finally
			{
				// The reader is closed even when a load throws, so the caller's reader is always
				// consumed by this constructor.
				datareader.Close();
			}
		}
		public TransferInCollection()
		{
			_arrayList = new System.Collections.ArrayList();
		}

		public TransferInCollection(DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			
			// Capacity is preset to the row count. Rows are read in order, so item i matches row
			// i.
			_arrayList = new System.Collections.ArrayList(dataTable.Rows.Count);
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				// The direct cast throws InvalidCastException when column 0 is DBNull or not a
				// Guid.
				System.Guid guid = (System.Guid)dataTable.Rows[i][0];
				Add( new TransferIn(guid));
			}

		}
	
		#region ICollection Members

		public int Count
		{
			get
			{
				return _arrayList.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return _arrayList.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return _arrayList.SyncRoot;
			}
		}

		public void CopyTo(Array array, int index)
		{
			_arrayList.CopyTo(array, index);
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _arrayList.GetEnumerator();
		}

		#endregion

		#region get item by index
		
		public TransferIn this[int index]
		{
			get
			{
				// Throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
				return (TransferIn)_arrayList[index];
			}
		}

		#endregion

		#region Add method

		public int Add(TransferIn item)
		{
			// Returns the index at which the item was stored. Duplicates are accepted.
			return _arrayList.Add(item);
		}
	
		#endregion

		#region Remove method

		public void RemoveAt(int index)
		{
			_arrayList.RemoveAt(index);
		}

		public void Remove(TransferIn item)
		{
			// ArrayList.Remove matches by Equals, and TransferIn does not override it here, so
			// only the same instance is removed. If the item is not present, nothing happens.
			_arrayList.Remove(item);
		}
		
		#endregion

		private System.Collections.ArrayList _arrayList;
	}
}
