/*
 * Maps one row of the InToUn data to a business object and back. Each instance either loads its
 * row through InToUnDB by ID, wraps a DataRow it was given, or starts empty. Initialize(DataRow)
 * copies every column into private fields, the properties expose those fields, and CopyTo writes
 * them back into a row. Save and SaveWithTrans pick insert or update from the _isNullInstance
 * flag, and a completed insert clears that flag so later saves update the same row.
 * InToUnCollection holds these objects in an ArrayList and builds each one from an ID taken from
 * the first column of a reader or table.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.Erp.Base.Workflow;
using System.EnterpriseServices;

namespace Kingdee.ERP.HRMS.Base.Workflow
{   
		/// <summary>
		/// InToUn  的摘要说明。
        ///业务对象.对应于数据库表InToUn
        ///提供与数据表相关的操作,属性及方法.
		/// </summary>
	public class InToUn
	{
        /// <summary>
        /// The row this object was loaded from or inserted as. DoUpdate writes into it and saves
        /// the table that owns it, so it is null only for an instance made by the parameterless
        /// constructor that has not been saved yet.
        /// </summary>
        private DataRow _valueCache;
        /// <summary>
        /// True means no stored row backs this object yet, so Save inserts. The parameterless
        /// constructor sets it, and the other constructors and a completed DoInsert clear it.
        /// </summary>
        private bool _isNullInstance = false;

    #region PrivateProperty
        
        /// <summary>
        /// Backing fields, one per column, holding the values read by Initialize(DataRow) and any
        /// later edits through the properties. They are not written to a row until CopyTo runs
        /// during a save.
        /// </summary>
        private Guid _outofpositionmanageunitid;
        private Guid _jobid;
        private Guid _joblevelid;
        private Guid _inunactivatedservicereason;
        private Guid _positionid;
        private Guid _jobtitleid;
        private Guid _jobtitleclassid;
        private Guid _id;
        private Guid _em_id;
        private Guid _unitid;
        private int _emptype;
        private string _joblevelname; 
        private string _description; 
        private string _jobtitle; 
        private string _jobtitleclass; 
        private string _jobname; 
        private string _employeename; 
        private string _unitname; 
        private string _position; 
        private int _inunactivatedservicetype;
        private int _isvalidstatus;
        private DateTime _approvedate;
        private DateTime _inunactivatedservicedate;
        private DateTime _noticedate;
        private DateTime _applicationdate;
    #endregion

        /// <summary>
		/// 新建一个无效的Record对象
		/// </summary>
        public InToUn()
        {
            // All fields keep their type defaults (Guid.Empty, 0, null strings, DateTime.MinValue)
            // until set through the properties, and the first Save inserts a new row.
            _isNullInstance = true;
        }
		///<summary>
        /// 新建InToUn的对象实例
        ///</summary>
        ///<remarks>
        /// 对象构造时,自动获取数据.以提供数据的存取访问
        ///</remarks>
        ///<param name="ID">从已有的HRMS数据表InToUn中查出的ID</param>
        public InToUn(Guid ID)
        {
            _isNullInstance = false;
            // Loads the row at once, so constructing with an ID that has no stored row throws
            // rather than giving an empty object.
            Initialize(ID);
        }

        ///<summary>
        /// 新建InToUn的对象实例,使用已有的数据行
        ///</summary>
        ///<remarks>
        /// 仅把指定行的数据作数据的存取访问.
        ///</remarks>
        ///<param name="row">从数据库表InToUn中已有的数据行</param>
        public InToUn(DataRow row)
        {
            _isNullInstance = false;
            // The given row is kept by reference, not copied, so a later Save writes the edited
            // values straight into this row and saves its table. The row must therefore have every
            // column that Initialize and CopyTo name.
            _valueCache = row;
            Initialize(_valueCache);
        }
        
        /// <summary>
        /// 利用给出的ID获得InToUn的记录.
        /// 用于数据表行初始化
        /// <param name="ID">操作记录所使用的ID</param>
        /// </summary>
        private void Initialize(Guid ID)
        {            
            // The ID is passed in its string form, and only the first returned row is used.
            DataTable tb = Kingdee.Erp.Base.Workflow.InToUnDB.Instance.GetEntityData(ID.ToString());
            if (tb.Rows.Count==0)
            {
                // A missing record is reported as an ArgumentNullException with no message or
                // parameter name, so the constructor fails and no object is returned.
                throw new ArgumentNullException();
            }
            _valueCache = tb.Rows[0];
            Initialize(_valueCache);
        }
        
        /// <summary>
        /// 利用DataRow来实体化InToUn
        /// 用于数据表行初始化
        /// <param name="row">包含Record记录的DataRow</param>
        /// </summary>
        private void Initialize(DataRow row)
        {	
            // Each column is read by name through DbUtils, so a row missing any of these 25
            // columns fails here with an exception from the DataRow indexer.
            _outofpositionmanageunitid=DbUtils.GetGuidValue(row["OutOfPositionManageUnitID"]);
            _jobid=DbUtils.GetGuidValue(row["JobID"]);
            _joblevelid=DbUtils.GetGuidValue(row["JobLevelID"]);
            _inunactivatedservicereason=DbUtils.GetGuidValue(row["InUnActivatedServiceReason"]);
            _positionid=DbUtils.GetGuidValue(row["PositionID"]);
            _jobtitleid=DbUtils.GetGuidValue(row["JobTitleID"]);
            _jobtitleclassid=DbUtils.GetGuidValue(row["JobTitleClassID"]);
            _id=DbUtils.GetGuidValue(row["ID"]);
            _em_id=DbUtils.GetGuidValue(row["EM_ID"]);
            _unitid=DbUtils.GetGuidValue(row["UnitID"]);
            _emptype=DbUtils.GetInt32Value(row["EmpType"].ToString());
            _joblevelname=DbUtils.GetStringValue(row["JobLevelName"]);
            _description=DbUtils.GetStringValue(row["Description"]);
            _jobtitle=DbUtils.GetStringValue(row["JobTitle"]);
            _jobtitleclass=DbUtils.GetStringValue(row["JobTitleClass"]);
            _jobname=DbUtils.GetStringValue(row["JobName"]);
            _employeename=DbUtils.GetStringValue(row["EmployeeName"]);
            _unitname=DbUtils.GetStringValue(row["UnitName"]);
            _position=DbUtils.GetStringValue(row["Position"]);
            _inunactivatedservicetype=DbUtils.GetInt32Value(row["InUnActivatedServiceType"]);
            _isvalidstatus=DbUtils.GetInt32Value(row["IsValidStatus"]);
            _approvedate=DbUtils.GetDateTimeValue(row["ApproveDate"]);
            _inunactivatedservicedate=DbUtils.GetDateTimeValue(row["InUnActivatedServiceDate"]);
            _noticedate=DbUtils.GetDateTimeValue(row["NoticeDate"]);
            _applicationdate=DbUtils.GetDateTimeValue(row["ApplicationDate"]);
            
        }
        #region Property
		///<summary>
        ///行政组织调动ID(自动分配)
        ///</summary>
		public Guid OutOfPositionManageUnitID
		{
			get { return this._outofpositionmanageunitid; }
			set { 
				this._outofpositionmanageunitid = value; 
			}
		}
		///<summary>
        ///调动后职务
        ///</summary>
		public Guid JobID
		{
			get { return this._jobid; }
			set { 
				this._jobid = value; 
			}
		}
		///<summary>
        ///调动后职等
        ///</summary>
		public Guid JobLevelID
		{
			get { return this._joblevelid; }
			set { 
				this._joblevelid = value; 
			}
		}
		///<summary>
        ///工作失效原因类别基础资料ID
        ///</summary>
		public Guid InUnActivatedServiceReason
		{
			get { return this._inunactivatedservicereason; }
			set { 
				this._inunactivatedservicereason = value; 
			}
		}
		///<summary>
        ///调职岗位ID
        ///</summary>
		public Guid PositionID
		{
			get { return this._positionid; }
			set { 
				this._positionid = value; 
			}
		}
		///<summary>
        ///调动后职称ID
        ///</summary>
		public Guid JobTitleID
		{
			get { return this._jobtitleid; }
			set { 
				this._jobtitleid = value; 
			}
		}
		///<summary>
        ///调动后职称分类
        ///</summary>
		public Guid JobTitleClassID
		{
			get { return this._jobtitleclassid; }
			set { 
				this._jobtitleclassid = value; 
			}
		}
		///<summary>
        ///记录ID
        ///</summary>
		public Guid ID
		{
			get { return this._id; }
			set { 
				this._id = value; 
			}
		}
		///<summary>
        ///调动员工
        ///</summary>
		public Guid EM_ID
		{
			get { return this._em_id; }
			set { 
				this._em_id = value; 
			}
		}
		///<summary>
        ///调职后行政区域
        ///</summary>
		public Guid UnitID
		{
			get { return this._unitid; }
			set { 
				this._unitid = value; 
			}
		}
		///<summary>
        ///员工类型
        ///</summary>
		public int EmpType
		{
			get { return this._emptype; }
			set { 
				this._emptype = value; 
			}
		}
		///<summary>
        ///职务名称
        ///</summary>
		public string JobLevelName
		{
			get { return this._joblevelname; }
			set { 
				this._joblevelname = value; 
			}
		}
		///<summary>
        ///说明
        ///</summary>
		public string Description
		{
			get { return this._description; }
			set { 
				this._description = value; 
			}
		}
		///<summary>
        ///调动后员工职称
        ///</summary>
		public string JobTitle
		{
			get { return this._jobtitle; }
			set { 
				this._jobtitle = value; 
			}
		}
		///<summary>
        ///调动后员工职称类别
        ///</summary>
		public string JobTitleClass
		{
			get { return this._jobtitleclass; }
			set { 
				this._jobtitleclass = value; 
			}
		}
		///<summary>
        ///职务名称
        ///</summary>
		public string JobName
		{
			get { return this._jobname; }
			set { 
				this._jobname = value; 
			}
		}
		///<summary>
        ///员工姓名
        ///</summary>
		public string EmployeeName
		{
			get { return this._employeename; }
			set { 
				this._employeename = value; 
			}
		}
		///<summary>
        ///部门名称
        ///</summary>
		public string UnitName
		{
			get { return this._unitname; }
			set { 
				this._unitname = value; 
			}
		}
		///<summary>
        ///岗位名称
        ///</summary>
		public string Position
		{
			get { return this._position; }
			set { 
				this._position = value; 
			}
		}
		///<summary>
        ///工作失效方式
        ///</summary>
		public int InUnActivatedServiceType
		{
			get { return this._inunactivatedservicetype; }
			set { 
				this._inunactivatedservicetype = value; 
			}
		}
		///<summary>
        ///生效状态
        ///</summary>
		public int IsValidStatus
		{
			get { return this._isvalidstatus; }
			set { 
				this._isvalidstatus = value; 
			}
		}
		///<summary>
        ///批准日期
        ///</summary>
		public DateTime ApproveDate
		{
			get { return this._approvedate; }
			set { 
				this._approvedate = value; 
			}
		}
		///<summary>
        ///生效日期
        ///</summary>
		public DateTime InUnActivatedServiceDate
		{
			get { return this._inunactivatedservicedate; }
			set { 
				this._inunactivatedservicedate = value; 
			}
		}
		///<summary>
        ///发文日期
        ///</summary>
		public DateTime NoticeDate
		{
			get { return this._noticedate; }
			set { 
				this._noticedate = value; 
			}
		}
		///<summary>
        ///申请日期
        ///</summary>
		public DateTime ApplicationDate
		{
			get { return this._applicationdate; }
			set { 
				this._applicationdate = value; 
			}
		}
		#endregion Property
        /// <summary>
        /// 保存记录至数据库.
        /// </summary>
        public void Save()
        {
            // Example: new InToUn(), set the fields, and Save() runs DoInsert, which clears the
            // flag; a second Save() then runs DoUpdate on the inserted row. Save itself opens no
            // transaction; SaveWithTrans is the variant that uses RunInTransaction.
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
		/// 保存到数据库，包含事务处理
		/// </summary>
		public void SaveWithTrans()
		{   
			// Makes the same insert-or-update choice as Save, but the chosen method is handed to
			// RunInTransaction.Run as a delegate instead of being called directly.
			RunInTransaction trans=new RunInTransaction();
			RunInTransactionDelegate rtds;
			if(_isNullInstance)
			{
				rtds = new RunInTransactionDelegate(this.DoInsert);
			}
			else
			{
				rtds= new RunInTransactionDelegate(this.DoUpdate);
			}
			trans.Run(rtds);
			trans.Dispose();
		}

		/// <summary>
		/// 从数据库中删除记录
		/// </summary>
		public void Delete()
		{
			// Deletes by the current ID property through DoDelete, run by RunInTransaction. The
			// object's fields, cached row and _isNullInstance flag are left as they were.
			RunInTransaction trans=new RunInTransaction();
			RunInTransactionDelegate rtds = new RunInTransactionDelegate(this.DoDelete);
			trans.Run(rtds);
			trans.Dispose();
		}
		/// <summary>
		/// 静态内部方法,根据给出的字段名与字符串返回该记录是否存在.
		/// </summary>
		/// <param name="fieldName">字段名.该字段必须是字符串类型</param>
		/// <param name="fieldValue">判断的字符串</param>
		/// <returns>是否存在该记录</returns>
		public static bool Exist(
			string fieldName, string fieldValue)
		{
			// Both Exist overloads only forward to InToUnDB and need no loaded instance.
			return InToUnDB.Instance.Exist(fieldName, fieldValue);
		}
		/// <summary>
		/// 静态内部方法,根据给出的字段名与字符串返回该记录是否存在.
		/// </summary>
		/// <param name="fieldNames">字段名数组.该字段必须是字符串类型</param>
		/// <param name="fieldValues">判断的字符串数组,必须对应fieldNames</param>
		/// <returns>是否存在该记录</returns>
		public static bool Exist(
			string[] fieldNames, string[] fieldValues)
		{
			return InToUnDB.Instance.Exist(fieldNames, fieldValues);
		}
        
        /// <summary>
        /// 若不存在就新增
        /// </summary>
        private void DoInsert()
        {
            // A new row from InToUnDB's EmptyTable receives the current field values, is added to
            // that table, and the table is saved. The row then becomes the cache, so later saves
            // take the DoUpdate path.
            DataTable aTable = InToUnDB.Instance.EmptyTable;
            DataRow row = aTable.NewRow();
            this.CopyTo(row);
            aTable.Rows.Add(row);
            InToUnDB.Instance.Save(aTable);
            // These two assignments run only after Save returns, so if saving throws, the instance
            // stays marked as new and a retry takes the insert path again.
            _valueCache = row;
            _isNullInstance = false;
        }
        /// <summary>
        /// 已存在的情况下
        /// </summary>
        private void DoUpdate()
        {
            // Writes the current values into the cached row and saves the whole table that owns
            // it; for an object built from a caller's DataRow, that is the caller's table.
            this.CopyTo(_valueCache);
            InToUnDB.Instance.Save(_valueCache.Table);
        }

        /// <summary>
        /// 根据ID删除记录
        /// </summary>
        private void DoDelete()
        {
            // Uses the ID property, not the cached row, so changing ID before Delete targets a
            // different record.
            InToUnDB.Instance.Delete(this.ID.ToString());
        }

       /// <summary>
        /// 从当前对象复制到数据DataRow
        /// 行政组织调动 InToUn的复制方法
        /// </summary>
        private void CopyTo(DataRow row)
        {
            // Throws ArgumentNullException without a parameter name before any column is touched.
            if (row == null)
            {
                throw new ArgumentNullException();
            }
            
            // Every property, ID included, is written through DbUtils.GetNullValue into the column
            // of the same name that Initialize reads. The two methods must list the same columns
            // for a record to round-trip.
            row["OutOfPositionManageUnitID"]=DbUtils.GetNullValue(this.OutOfPositionManageUnitID);
            row["JobID"]=DbUtils.GetNullValue(this.JobID);
            row["JobLevelID"]=DbUtils.GetNullValue(this.JobLevelID);
            row["InUnActivatedServiceReason"]=DbUtils.GetNullValue(this.InUnActivatedServiceReason);
            row["PositionID"]=DbUtils.GetNullValue(this.PositionID);
            row["JobTitleID"]=DbUtils.GetNullValue(this.JobTitleID);
            row["JobTitleClassID"]=DbUtils.GetNullValue(this.JobTitleClassID);
            row["ID"]=DbUtils.GetNullValue(this.ID);
            row["EM_ID"]=DbUtils.GetNullValue(this.EM_ID);
            row["UnitID"]=DbUtils.GetNullValue(this.UnitID);
            row["EmpType"]=DbUtils.GetNullValue(this.EmpType);
            row["JobLevelName"]=DbUtils.GetNullValue(this.JobLevelName);	
            row["Description"]=DbUtils.GetNullValue(this.Description);	
            row["JobTitle"]=DbUtils.GetNullValue(this.JobTitle);	
            row["JobTitleClass"]=DbUtils.GetNullValue(this.JobTitleClass);	
            row["JobName"]=DbUtils.GetNullValue(this.JobName);	
            row["EmployeeName"]=DbUtils.GetNullValue(this.EmployeeName);	
            row["UnitName"]=DbUtils.GetNullValue(this.UnitName);	
            row["Position"]=DbUtils.GetNullValue(this.Position);	
            row["InUnActivatedServiceType"]=DbUtils.GetNullValue(this.InUnActivatedServiceType);
            row["IsValidStatus"]=DbUtils.GetNullValue(this.IsValidStatus);
            row["ApproveDate"]=DbUtils.GetNullValue(this.ApproveDate);
            row["InUnActivatedServiceDate"]=DbUtils.GetNullValue(this.InUnActivatedServiceDate);
            row["NoticeDate"]=DbUtils.GetNullValue(this.NoticeDate);
            row["ApplicationDate"]=DbUtils.GetNullValue(this.ApplicationDate);            
        }
	}
    /// <summary>
    /// InToUn的集合类
    ///业务对象.对应于数据库表InToUn
    ///提供对一组业务对象的集合类操作
    /// </summary>
	public class InToUnCollection : ICollection
	{
		/// <summary>
		/// Holds the InToUn objects. The ICollection members forward straight to it, and Add and
		/// the indexer keep the element type to InToUn.
		/// </summary>
		private ArrayList _arrayList;

		///<summary>
		/// 利用DataReader来构造集合类
		///</summary>
		/// <param name="datareader">包含Record记录的IDataReader</param>
		public InToUnCollection(IDataReader datareader)
		{
			if (datareader==null)
				throw new ArgumentNullException("datareader");
			_arrayList=new ArrayList();
			try
			{
				// Only column 0 is read, as a Guid ID. Each new InToUn(id) queries the record
				// again through InToUnDB, so a reader of N rows causes N further lookups, and an
				// ID with no record throws.
				while (datareader.Read())
				{
					Guid id = datareader.GetGuid(0);
					this.Add(new InToUn(id));
				}
			}
			finally
			{
				// The reader is closed even when a lookup throws, so once the null check passes
				// the caller no longer owns it.
				datareader.Close();
			}
		}


		///<summary>
		/// 内部集合对象的构造函数
		///</summary>
		public InToUnCollection()
		{
			_arrayList=new ArrayList();
		}
		///<summary>
		/// 利用内部DataTable类型来构造集合类
		///</summary>
		/// <param name="dataTable">包含Record记录的DataTable</param>
		public InToUnCollection(DataTable dataTable)
		{			
			if (dataTable==null)
				throw new ArgumentNullException("dataTable");
			// Capacity is preset to the row count. Each row's first column must hold a Guid, since
			// a DBNull or any other type fails the cast, and each ID is loaded again by its own
			// query rather than from the row's other columns.
			_arrayList=new ArrayList(dataTable.Rows.Count);
			for (int i=0;i<dataTable.Rows.Count;i++)
			{
				Guid id = (Guid)dataTable.Rows[i][0];
				this.Add(new InToUn(id));
			}
		}
		///<summary>
		/// 对集合的一些操作
		///</summary>
		public int Count
		{
			get { return _arrayList.Count; }
		}
		///<summary>
		/// 是否线程安全
		///</summary>
		public bool IsSynchronized
		{
			get { return _arrayList.IsSynchronized; }
		}
		///<summary>
		/// 对象的引用对象
		///</summary>
		public object SyncRoot
		{
			get { return _arrayList.SyncRoot; }
		}
		///<summary>
		/// 拷贝集合信息
		///</summary>
		public void CopyTo(System.Array array, int index)
		{
			_arrayList.CopyTo(array, index);
		}
		///<summary>
		/// 获取集合枚举器
		///</summary>
		public IEnumerator GetEnumerator()
		{
			return _arrayList.GetEnumerator();
		}
		///<summary>
		/// 通过索引访问
		///</summary>
		public InToUn this[int index]
		{
			// An index outside 0 to Count-1 throws as ArrayList does. The cast succeeds because
			// Add accepts only InToUn items.
			get { return (InToUn) _arrayList[index];}
		}
		///<summary>
		/// 添加
		///</summary>
		public int Add(InToUn item)
		{
			// Returns the index the item was stored at; null and duplicate items are accepted.
			return _arrayList.Add(item);
		}
		///<summary>
		/// 移除
		///</summary>
		public void RemoveAt(int index)
		{
			_arrayList.RemoveAt(index);
		}
		///<summary>
		/// 移除
		///</summary>
		public void Remove(InToUn item)
		{
			// Removes only the first item equal to the argument, which is reference equality since
			// InToUn does not override Equals. An item not present is ignored.
			_arrayList.Remove(item);
		}

    }
}
