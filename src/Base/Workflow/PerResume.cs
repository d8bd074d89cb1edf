/*
 * Wraps one transfer-out record as an editable object, backed by a data row that
 * TransferOutDB.Instance supplies and saves. An instance is loaded by primary key or from an
 * existing row: every column is converted into a typed field through DbUtils, and callers then
 * read or change the fields through plain properties. On Save or SaveWithTrans, the
 * _isNullInstance flag decides between inserting a new row and updating the cached row. Either
 * way, CopyTo writes every field back under the same column names that Initialize reads.
 * TransferOutCollection builds a typed list by reading a Guid from the first column of each source
 * row and loading a separate TransferOut for each one.
 */
using System;
using System.Collections.Generic;
using Kingdee.ERP.HRMS.Data;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using System.EnterpriseServices;
using System.Collections;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class TransferOut
    {
        /// <summary>
        /// The row this object was loaded from or last inserted as. DoUpdate writes into it and
        /// saves its owning Table, so an update only works once this holds a row. It is set by the
        /// Guid and DataRow constructors and by DoInsert, and stays null after the parameterless
        /// constructor until the first insert.
        /// </summary>
        private DataRow _valueCache;
        /// <summary>
        /// TransferOutType
        /// </summary>
        private Guid _transferouttype;
        /// <summary>
        /// B_JobTitleID
        /// </summary>
        private Guid _b_jobtitleid;
        /// <summary>
        /// B_JobID
        /// </summary>
        private Guid _b_jobid;
        /// <summary>
        /// B_JobLevelID
        /// </summary>
        private Guid _b_joblevelid;
        /// <summary>
        /// A_JobLevelID
        /// </summary>
        private Guid _a_joblevelid;
        /// <summary>
        /// B_UnitID
        /// </summary>
        private Guid _b_unitid;
        /// <summary>
        /// B_PositionID
        /// </summary>
        private Guid _b_positionid;
        /// <summary>
        /// A_PositionID
        /// </summary>
        private Guid _a_positionid;
        /// <summary>
        /// A_JobTitleID
        /// </summary>
        private Guid _a_jobtitleid;
        /// <summary>
        /// A_JobID
        /// </summary>
        private Guid _a_jobid;
        /// <summary>
        /// ID
        /// </summary>
        private Guid _id;
        /// <summary>
        /// EM_ID
        /// </summary>
        private Guid _em_id;
        /// <summary>
        /// A_UnitID
        /// </summary>
        private Guid _a_unitid;
        /// <summary>
        /// B_JobName
        /// </summary>
        private string _b_jobname;
        /// <summary>
        /// B_JobLevelName
        /// </summary>
        private string _b_joblevelname;
        /// <summary>
        /// B_UnitName
        /// </summary>
        private string _b_unitname;
        /// <summary>
        /// B_PositionName
        /// </summary>
        private string _b_positionname;
        /// <summary>
        /// B_JobTitleName
        /// </summary>
        private string _b_jobtitlename;
        /// <summary>
        /// A_JobTitleName
        /// </summary>
        private string _a_jobtitlename;
        /// <summary>
        /// A_JobName
        /// </summary>
        private string _a_jobname;
        /// <summary>
        /// A_JobLevelName
        /// </summary>
        private string _a_joblevelname;
        /// <summary>
        /// EmployeeName
        /// </summary>
        private string _employeename;
        /// <summary>
        /// A_UnitName
        /// </summary>
        private string _a_unitname;
        /// <summary>
        /// A_PositionName
        /// </summary>
        private string _a_positionname;
        /// <summary>
        /// A_Salary
        /// </summary>
        private float _a_salary;
        /// <summary>
        /// B_Salary
        /// </summary>
        private float _b_salary;
        /// <summary>
        /// TransferOutReason
        /// </summary>
        private string _transferoutreason;
        /// <summary>
        /// TransferOutIdea
        /// </summary>
        private string _transferoutidea;
        /// <summary>
        /// IsValidStatus
        /// </summary>
        private int _isvalidstatus;
        /// <summary>
        /// IsTransferIn
        /// </summary>
        private int _istransferin;
        /// <summary>
        /// TransferOutUnit
        /// </summary>
        private int _transferoutunit;
        /// <summary>
        /// IsNoneUnitCount
        /// </summary>
        private int _isnoneunitcount;
        /// <summary>
        /// IsNoneUnitPosSetting
        /// </summary>
        private int _isnoneunitpossetting;
        /// <summary>
        /// ReckonDate
        /// </summary>
        private DateTime _reckondate;
        /// <summary>
        /// LeaveDate
        /// </summary>
        private DateTime _leavedate;
        /// <summary>
        /// TransferOutDate
        /// </summary>
        private DateTime _transferoutdate;
        /// <summary>
        /// ApplicationDate
        /// </summary>
        private DateTime _applicationdate;
        /// <summary>
        /// ApproveDate
        /// </summary>
        private DateTime _approvedate;
        /// <summary>
        /// Read from and written to the FPAEffectiveDate column rather than a column named after
        /// the field.
        /// </summary>
        private DateTime _paEffectiveDate;
        /// <summary>
        /// 类的实例是否为空
        /// </summary>
        private bool _isNullInstance;
        /// <summary>
        /// 构造一个null实例
        /// </summary>
        public TransferOut()
        {
            // True means no database row stands behind this object yet. Save therefore inserts,
            // and DoInsert clears the flag afterwards.
            _isNullInstance = true;
        }
        /// <summary>
        /// 根据TransferOut实体类的主键索引ID构造一个TransferOut实体类
        /// </summary>
        /// <param name="ID">对应TransferOut实体类的主键索引ID</param>
        public TransferOut(Guid ID)
        {
            // The flag is cleared before loading. If Initialize throws because no row exists, the
            // constructor fails and no half-built object is returned.
            this._isNullInstance = false;
            // Loads the record by primary key. This costs one database query per construction.
            this.Initialize(ID);
        }
        
        /// <summary>
        /// The row itself is kept, not copied into a new table. A later update writes into this row
        /// and saves the whole table that owns it, including any other rows that table holds.
        /// </summary>
        public TransferOut(DataRow row)
        {
            this._isNullInstance = false;
            // Cached before Initialize so that DoUpdate can later write back into the same row.
            _valueCache = row;
            // Every column name read by Initialize must exist in the row. The DataRow string
            // indexer throws ArgumentException for an unknown column, so a row from a narrower
            // query fails here.
            this.Initialize(_valueCache);
        }
        /// <summary>
        /// 根据TransferOut实体类的主键索引ID获取数据行进行初始化该类的对象
        /// </summary>
        /// <param name="ID">对应TransferOut实体类的主键索引ID</param>
        private void Initialize(Guid ID)
        {
            // The key is passed as its string form. The result is expected to hold zero or one
            // rows.
            System.Data.DataTable dataTable = TransferOutDB.Instance.GetEntityData(ID.ToString());
            // An unknown ID produces an empty table, and the constructor reports that as an
            // ArgumentNullException with no message.
            if(dataTable.Rows.Count == 0)
            {
                // Callers that probe for an ID without knowing it exists should use Exist first or
                // catch this exception.
                throw new System.ArgumentNullException();
            }
           
            // Only the first row is used. If more rows match the key, the others are ignored.
            _valueCache = dataTable.Rows[0];
            // Delegates to the row-based loader so both constructors share one column mapping.
            this.Initialize(_valueCache);
        }
        /// <summary>
        /// 根据数据行进行初始化对象
        /// </summary>
        /// <param name="row">数据行</param>
        private void Initialize(DataRow row)
        {
            
			//TransferOutType
            this._transferouttype = DbUtils.GetGuidValue(row["TransferOutType"]);
			
            //B_JobTitleID
            this._b_jobtitleid = DbUtils.GetGuidValue(row["B_JobTitleID"]);
			
            //B_JobID
            this._b_jobid = DbUtils.GetGuidValue(row["B_JobID"]);
			
            //B_JobLevelID
            this._b_joblevelid = DbUtils.GetGuidValue(row["B_JobLevelID"]);
			
            //A_JobLevelID
            this._a_joblevelid = DbUtils.GetGuidValue(row["A_JobLevelID"]);
			
            //B_UnitID
            this._b_unitid = DbUtils.GetGuidValue(row["B_UnitID"]);
			
            //B_PositionID
            this._b_positionid = DbUtils.GetGuidValue(row["B_PositionID"]);
			
            //A_PositionID
            this._a_positionid = DbUtils.GetGuidValue(row["A_PositionID"]);
			
            //A_JobTitleID
            this._a_jobtitleid = DbUtils.GetGuidValue(row["A_JobTitleID"]);
			
            //A_JobID
            this._a_jobid = DbUtils.GetGuidValue(row["A_JobID"]);
			
            //ID
            this._id = DbUtils.GetGuidValue(row["ID"]);
	
            //EM_ID
            this._em_id = DbUtils.GetGuidValue(row["EM_ID"]);
			
            //A_UnitID
            this._a_unitid = DbUtils.GetGuidValue(row["A_UnitID"]);
			
            //B_JobName
            this._b_jobname = DbUtils.GetStringValue(row["B_JobName"]);
			
            //B_JobLevelName
            this._b_joblevelname = DbUtils.GetStringValue(row["B_JobLevelName"]);
			
            //B_UnitName
            this._b_unitname = DbUtils.GetStringValue(row["B_UnitName"]);
			
            //B_PositionName
            this._b_positionname = DbUtils.GetStringValue(row["B_PositionName"]);
			
            //B_JobTitleName
            this._b_jobtitlename = DbUtils.GetStringValue(row["B_JobTitleName"]);
			
            //A_JobTitleName
            this._a_jobtitlename = DbUtils.GetStringValue(row["A_JobTitleName"]);
			
            //A_JobName
            this._a_jobname = DbUtils.GetStringValue(row["A_JobName"]);
			
            //A_JobLevelName
            this._a_joblevelname = DbUtils.GetStringValue(row["A_JobLevelName"]);
			
            //EmployeeName
            this._employeename = DbUtils.GetStringValue(row["EmployeeName"]);
			
            //A_UnitName
            this._a_unitname = DbUtils.GetStringValue(row["A_UnitName"]);
			
            //A_PositionName
            this._a_positionname = DbUtils.GetStringValue(row["A_PositionName"]);

            // Salaries are parsed from the cell's string form by DbUtils.GetFloatValue, unlike the
            // other columns, which pass the raw cell value to a typed converter.
            if (row["A_Salary"] != null)
            {
                // The cell is turned into text first, so the parsing rules of GetFloatValue decide
                // the result.
                this._a_salary = DbUtils.GetFloatValue(row["A_Salary"].ToString());
            }
            else
            {
                // A null cell leaves the salary at zero.
                this._a_salary = 0.0f;
            }

            // Same handling as A_Salary: read through the string form, with zero when the cell is
            // null.
            if (row["B_Salary"] != null)
            {
                // Parsed from text exactly as A_Salary is.
                this._b_salary = DbUtils.GetFloatValue(row["B_Salary"].ToString());
            }
            else
            {
                // Zero is the fallback for a null B_Salary cell.
                this._b_salary = 0.0f;
            }
			
            //TransferOutReason
            this._transferoutreason = DbUtils.GetStringValue(row["TransferOutReason"]);
			
            //TransferOutIdea
            this._transferoutidea = DbUtils.GetStringValue(row["TransferOutIdea"]);
			
            //IsValidStatus
            this._isvalidstatus = DbUtils.GetInt32Value(row["IsValidStatus"]);
			
            //IsTransferIn
            this._istransferin = DbUtils.GetInt32Value(row["IsTransferIn"]);
			
            //TransferOutUnit
            this._transferoutunit = DbUtils.GetInt32Value(row["TransferOutUnit"]);
			
            //IsNoneUnitCount
            this._isnoneunitcount = DbUtils.GetInt32Value(row["IsNoneUnitCount"]);
            //IsNoneUnitPosSetting
            this._isnoneunitpossetting = DbUtils.GetInt32Value(row["IsNoneUnitPosSetting"]);
			
            //ReckonDate
            this._reckondate = DbUtils.GetDateTimeValue(row["ReckonDate"]);
			
            //LeaveDate
            this._leavedate = DbUtils.GetDateTimeValue(row["LeaveDate"]);
			
            //TransferOutDate
            this._transferoutdate = DbUtils.GetDateTimeValue(row["TransferOutDate"]);
			
            //ApplicationDate
            this._applicationdate = DbUtils.GetDateTimeValue(row["ApplicationDate"]);
			
            //ApproveDate
            this._approvedate = DbUtils.GetDateTimeValue(row["ApproveDate"]);
            //FPAEffectiveDate
            this._paEffectiveDate = DbUtils.GetDateTimeValue(row["FPAEffectiveDate"]);
        }
		
        /// <summary>
        /// TransferOutType
        /// </summary>
        public Guid TransferOutType
        {
            // The setters on this and the following properties store values in memory only,
            // without validation. Nothing reaches the database until Save or SaveWithTrans runs
            // CopyTo.
            set { _transferouttype = value; }
            get { return _transferouttype;}
        }
        /// <summary>
        /// B_JobTitleID
        /// </summary>
        public Guid B_JobTitleID
        {
            set { _b_jobtitleid = value; }
            get { return _b_jobtitleid;}
        }
        /// <summary>
        /// B_JobID
        /// </summary>
        public Guid B_JobID
        {
            set { _b_jobid = value; }
            get { return _b_jobid;}
        }
        /// <summary>
        /// B_JobLevelID
        /// </summary>
        public Guid B_JobLevelID
        {
            set { _b_joblevelid = value; }
            get { return _b_joblevelid;}
        }
        /// <summary>
        /// A_JobLevelID
        /// </summary>
        public Guid A_JobLevelID
        {
            set { _a_joblevelid = value; }
            get { return _a_joblevelid;}
        }
        /// <summary>
        /// B_UnitID
        /// </summary>
        public Guid B_UnitID
        {
            set { _b_unitid = value; }
            get { return _b_unitid;}
        }
        /// <summary>
        /// B_PositionID
        /// </summary>
        public Guid B_PositionID
        {
            set { _b_positionid = value; }
            get { return _b_positionid;}
        }
        /// <summary>
        /// A_PositionID
        /// </summary>
        public Guid A_PositionID
        {
            set { _a_positionid = value; }
            get { return _a_positionid;}
        }
        /// <summary>
        /// A_JobTitleID
        /// </summary>
        public Guid A_JobTitleID
        {
            set { _a_jobtitleid = value; }
            get { return _a_jobtitleid;}
        }
        /// <summary>
        /// A_JobID
        /// </summary>
        public Guid A_JobID
        {
            set { _a_jobid = value; }
            get { return _a_jobid;}
        }
        /// <summary>
        /// ID
        /// </summary>
        public Guid ID
        {
            // Nothing in this class generates an ID. A new instance must have its key assigned
            // here before Save inserts it, and DoDelete deletes by this value.
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// EM_ID
        /// </summary>
        public Guid EM_ID
        {
            // A plain Guid with no check against any employee table. Whatever is assigned is
            // written as-is by CopyTo.
            set { _em_id = value; }
            get { return _em_id; }
        }
        /// <summary>
        /// A_UnitID
        /// </summary>
        public Guid A_UnitID
        {
            set { _a_unitid = value; }
            get { return _a_unitid;}
        }
        /// <summary>
        /// B_JobName
        /// </summary>
        public string B_JobName
        {
            set { _b_jobname = value; }
            get { return _b_jobname;}
        }
        /// <summary>
        /// B_JobLevelName
        /// </summary>
        public string B_JobLevelName
        {
            set { _b_joblevelname = value; }
            get { return _b_joblevelname;}
        }
        /// <summary>
        /// B_UnitName
        /// </summary>
        public string B_UnitName
        {
            set { _b_unitname = value; }
            get { return _b_unitname;}
        }
        /// <summary>
        /// B_PositionName
        /// </summary>
        public string B_PositionName
        {
            set { _b_positionname = value; }
            get { return _b_positionname;}
        }
        /// <summary>
        /// B_JobTitleName
        /// </summary>
        public string B_JobTitleName
        {
            set { _b_jobtitlename = value; }
            get { return _b_jobtitlename;}
        }
        /// <summary>
        /// A_JobTitleName
        /// </summary>
        public string A_JobTitleName
        {
            set { _a_jobtitlename = value; }
            get { return _a_jobtitlename;}
        }
        /// <summary>
        /// A_JobName
        /// </summary>
        public string A_JobName
        {
            set { _a_jobname = value; }
            get { return _a_jobname;}
        }
        /// <summary>
        /// A_JobLevelName
        /// </summary>
        public string A_JobLevelName
        {
            set { _a_joblevelname = value; }
            get { return _a_joblevelname;}
        }
        /// <summary>
        /// EmployeeName
        /// </summary>
        public string EmployeeName
        {
            set { _employeename = value; }
            get { return _employeename;}
        }
        /// <summary>
        /// A_UnitName
        /// </summary>
        public string A_UnitName
        {
            set { _a_unitname = value; }
            get { return _a_unitname;}
        }
        /// <summary>
        /// A_PositionName
        /// </summary>
        public string A_PositionName
        {
            set { _a_positionname = value; }
            get { return _a_positionname;}
        }
        /// <summary>
        /// A_Salary
        /// </summary>
        public float A_Salary
        {
            // Salaries are held as float, which keeps about seven significant digits. For example,
            // 12345678.9 is stored as 12345679.
            set { _a_salary = value; }
            get { return _a_salary;}
        }
        /// <summary>
        /// B_Salary
        /// </summary>
        public float B_Salary
        {
            // Same float precision as A_Salary. Both are written back through DbUtils.GetNullValue
            // in CopyTo.
            set { _b_salary = value; }
            get { return _b_salary;}
        }
        /// <summary>
        /// TransferOutReason
        /// </summary>
        public string TransferOutReason
        {
            set { _transferoutreason = value; }
            get { return _transferoutreason;}
        }
        /// <summary>
        /// TransferOutIdea
        /// </summary>
        public string TransferOutIdea
        {
            set { _transferoutidea = value; }
            get { return _transferoutidea;}
        }
        /// <summary>
        /// IsValidStatus
        /// </summary>
        public int IsValidStatus
        {
            // Kept as a raw int from the IsValidStatus column. No range or meaning is enforced
            // here.
            set { _isvalidstatus = value; }
            get { return _isvalidstatus;}
        }
        /// <summary>
        /// IsTransferIn
        /// </summary>
        public int IsTransferIn
        {
            // A raw int from IsTransferIn. The class treats it as any other integer with no range
            // check.
            set { _istransferin = value; }
            get { return _istransferin;}
        }
        /// <summary>
        /// TransferOutUnit
        /// </summary>
        public int TransferOutUnit
        {
            // A raw int from the TransferOutUnit column, written back unchanged by CopyTo.
            set { _transferoutunit = value; }
            get { return _transferoutunit;}
        }
        /// <summary>
        /// IsNoneUnitCount
        /// </summary>
        public int IsNoneUnitCount
        {
            // A raw int from the IsNoneUnitCount column, with no range check in this class.
            set { _isnoneunitcount = value; }
            get { return _isnoneunitcount;}
        }
        /// <summary>
        /// IsNoneUnitPosSetting
        /// </summary>
        public int IsNoneUnitPosSetting
        {
            // Read and written under the IsNoneUnitPosSetting column, the same as the other
            // integer fields.
            set { _isnoneunitpossetting = value; }
            get { return _isnoneunitpossetting; }
        }
        /// <summary>
        /// ReckonDate
        /// </summary>
        public DateTime ReckonDate
        {
            // DateTime is a value type, so an unset date stays at its default value rather than
            // null until one is assigned or loaded.
            set { _reckondate = value; }
            get { return _reckondate;}
        }
        /// <summary>
        /// LeaveDate
        /// </summary>
        public DateTime LeaveDate
        {
            set { _leavedate = value; }
            get { return _leavedate;}
        }
        /// <summary>
        /// TransferOutDate
        /// </summary>
        public DateTime TransferOutDate
        {
            set { _transferoutdate = value; }
            get { return _transferoutdate;}
        }
        /// <summary>
        /// ApplicationDate
        /// </summary>
        public DateTime ApplicationDate
        {
            set { _applicationdate = value; }
            get { return _applicationdate;}
        }
        /// <summary>
        /// ApproveDate
        /// </summary>
        public DateTime ApproveDate
        {
            set { _approvedate = value; }
            get { return _approvedate;}
        }
        /// <summary>
        /// FPAEffectiveDate,直接内部转入时使用
        /// </summary>
        public DateTime PaEffectiveDate
        {
            // Stored under the FPAEffectiveDate column in both Initialize and CopyTo.
            set { _paEffectiveDate = value; }
            get { return _paEffectiveDate; }
        }
        /// <summary>
        /// 保存数据到数据库
        /// </summary>
        public void Save()
        {
            // The first Save on an instance created with the parameterless constructor inserts.
            // After DoInsert clears the flag, a second Save updates the row that was just inserted
            // instead of inserting a duplicate.
            if (this._isNullInstance)
            {
                 // Builds a new row from the schema of TransferOutDB.Instance.EmptyTable and saves
                 // it.
                 this.DoInsert();
            }
            else
            {
                 // Writes all fields into the cached row and saves that row's table.
                 this.DoUpdate();
            }
        }
        /// <summary>
        /// Makes the same insert-or-update choice as Save, but runs it inside a RunInTransaction
        /// helper.
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransaction txn = new RunInTransaction();
            if (this._isNullInstance)
            {
                // The delegate is bound to this instance, so DoInsert still updates _valueCache
                // and _isNullInstance when it runs inside the transaction.
                txn.Run(new RunInTransactionDelegate(DoInsert));
            }
            else
            {
                txn.Run(new RunInTransactionDelegate(DoUpdate));
            }
            // The transaction helper is disposed after Run returns.
            txn.Dispose();
        }
        /// <summary>
        /// Deletion always runs through RunInTransaction and deletes by the current ID property. It
        /// leaves the in-memory fields, _valueCache and _isNullInstance unchanged.
        /// </summary>
        public void Delete()
        {
            RunInTransaction txn = new RunInTransaction();
            txn.Run(new RunInTransactionDelegate(this.DoDelete));
            txn.Dispose();
        }

        /// <summary>
        /// 判断解读数据是否存在此实体
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="fieldValue">字段值</param>
        /// <returns>存在返回true，否则false</returns>
        public static bool Exist(string fieldName, string fieldValue)
        {
            // Delegates to TransferOutDB with a single column name and value.
            return TransferOutDB.Instance.Exist(fieldName, fieldValue);
        }
        /// <summary>
        /// 判断解读数据是否存在此实体
        /// </summary>
        /// <param name="fieldNames">字段名集合</param>
        /// <param name="fieldValues">字段值集合</param>
        /// <returns>存在返回true，否则false</returns>
        public static bool Exist(string[] fieldNames, string[] fieldValues)
        {
            // The two arrays are passed through as-is. Each name is meant to pair with the value
            // at the same index in fieldValues.
            return TransferOutDB.Instance.Exist(fieldNames, fieldValues);
        }

        /// <summary>
        /// 更新当前对象到数据库
        /// </summary>
        private void DoInsert()
        {
            // A fresh row is taken from EmptyTable so that its columns match the names CopyTo
            // writes.
            DataTable dataTable = TransferOutDB.Instance.EmptyTable;
            DataRow newRow = dataTable.NewRow();
            // Fields are copied in before the row is added to the table, so the added row is
            // already complete.
            this.CopyTo(newRow);
            dataTable.Rows.Add(newRow);
            // Saves the table holding the new row.
            TransferOutDB.Instance.Save(dataTable);
            // Caching the new row lets a later DoUpdate write into the same row instead of needing
            // a reload.
            _valueCache = newRow;
            // Cleared only after the save call returns. If that call throws, the object stays in
            // insert mode.
            _isNullInstance = false;
        }

        /// <summary>
        /// 更新当前对象到数据库
        /// </summary>
        private void DoUpdate()
        {
            // Overwrites every mapped column of the cached row, including ID. Changing the ID
            // property therefore changes the key value written into the row.
            this.CopyTo(_valueCache);
            // Saves the whole table that owns the cached row. This may be a larger table when the
            // object was built from a caller's DataRow.
            TransferOutDB.Instance.Save(_valueCache.Table);
        }
        /// <summary>
        /// 从数据库中删除该实体
        /// </summary>
        private void DoDelete()
        {
            // Deletes by the string form of ID. Only the ID is used, so other fields do not affect
            // which record is removed.
            TransferOutDB.Instance.Delete(this.ID.ToString());
        }
        /// <summary>
        /// 将对象的所有数据拷贝到指定的数据行上
        /// </summary>
        /// <param name="row">数据行</param>
        private void CopyTo(DataRow row)
        {
            // A null row here means DoUpdate ran without a cached row. The save fails with
            // ArgumentNullException before any column is written.
            if(row == null)
            {
                throw new System.ArgumentNullException();
            }
            //TransferOutType
            row["TransferOutType"] = DbUtils.GetNullValue(this.TransferOutType);
            //B_JobTitleID
            row["B_JobTitleID"] = DbUtils.GetNullValue(this.B_JobTitleID);
            //B_JobID
            row["B_JobID"] = DbUtils.GetNullValue(this.B_JobID);
            //B_JobLevelID
            row["B_JobLevelID"] = DbUtils.GetNullValue(this.B_JobLevelID);
            //A_JobLevelID
            row["A_JobLevelID"] = DbUtils.GetNullValue(this.A_JobLevelID);
            //B_UnitID
            row["B_UnitID"] = DbUtils.GetNullValue(this.B_UnitID);
            //B_PositionID
            row["B_PositionID"] = DbUtils.GetNullValue(this.B_PositionID);
            //A_PositionID
            row["A_PositionID"] = DbUtils.GetNullValue(this.A_PositionID);
            //A_JobTitleID
            row["A_JobTitleID"] = DbUtils.GetNullValue(this.A_JobTitleID);
            //A_JobID
            row["A_JobID"] = DbUtils.GetNullValue(this.A_JobID);
            //ID
            row["ID"] = DbUtils.GetNullValue(this.ID);
            //EM_ID
            row["EM_ID"] = DbUtils.GetNullValue(this.EM_ID);
            //A_UnitID
            row["A_UnitID"] = DbUtils.GetNullValue(this.A_UnitID);
            //B_JobName
            row["B_JobName"] = DbUtils.GetNullValue(this.B_JobName);
            //B_JobLevelName
            row["B_JobLevelName"] = DbUtils.GetNullValue(this.B_JobLevelName);
            //B_UnitName
            row["B_UnitName"] = DbUtils.GetNullValue(this.B_UnitName);
            //B_PositionName
            row["B_PositionName"] = DbUtils.GetNullValue(this.B_PositionName);
            //B_JobTitleName
            row["B_JobTitleName"] = DbUtils.GetNullValue(this.B_JobTitleName);
            //A_JobTitleName
            row["A_JobTitleName"] = DbUtils.GetNullValue(this.A_JobTitleName);
            //A_JobName
            row["A_JobName"] = DbUtils.GetNullValue(this.A_JobName);
            //A_JobLevelName
            row["A_JobLevelName"] = DbUtils.GetNullValue(this.A_JobLevelName);
            //EmployeeName
            row["EmployeeName"] = DbUtils.GetNullValue(this.EmployeeName);
            //A_UnitName
            row["A_UnitName"] = DbUtils.GetNullValue(this.A_UnitName);
            //A_PositionName
            row["A_PositionName"] = DbUtils.GetNullValue(this.A_PositionName);
            //A_Salary
            row["A_Salary"] = DbUtils.GetNullValue(this.A_Salary);
            //B_Salary
            row["B_Salary"] = DbUtils.GetNullValue(this.B_Salary);
            //TransferOutReason
            row["TransferOutReason"] = DbUtils.GetNullValue(this.TransferOutReason);
            //TransferOutIdea
            row["TransferOutIdea"] = DbUtils.GetNullValue(this.TransferOutIdea);
            //IsValidStatus
            row["IsValidStatus"] = DbUtils.GetNullValue(this.IsValidStatus);
            //IsTransferIn
            row["IsTransferIn"] = DbUtils.GetNullValue(this.IsTransferIn);
            //TransferOutUnit
            row["TransferOutUnit"] = DbUtils.GetNullValue(this.TransferOutUnit);
            //IsNoneUnitCount
            row["IsNoneUnitCount"] = DbUtils.GetNullValue(this.IsNoneUnitCount);

            //IsNoneUnitPosSetting
            row["IsNoneUnitPosSetting"] = DbUtils.GetNullValue(this.IsNoneUnitPosSetting);
            //ReckonDate
            row["ReckonDate"] = DbUtils.GetNullValue(this.ReckonDate);
            //LeaveDate
            row["LeaveDate"] = DbUtils.GetNullValue(this.LeaveDate);
            //TransferOutDate
            row["TransferOutDate"] = DbUtils.GetNullValue(this.TransferOutDate);
            //ApplicationDate
            row["ApplicationDate"] = DbUtils.GetNullValue(this.ApplicationDate);
            //ApproveDate
            row["ApproveDate"] = DbUtils.GetNullValue(this.ApproveDate);
            // The date is written under the FPAEffectiveDate column, matching the name Initialize
            // reads.
            row["FPAEffectiveDate"] = DbUtils.GetNullValue(this.PaEffectiveDate);
        }
    }

    /// <summary>
    /// A non-generic ICollection over an ArrayList that adds a TransferOut-typed indexer, Add and
    /// Remove. GetEnumerator and CopyTo still work with object references.
    /// </summary>
    public class TransferOutCollection : ICollection
    {
        private ArrayList _arrayList;
        /// <summary>
        /// Each row of the reader yields only a key, and the full record is then fetched by a
        /// separate TransferOut(Guid) query. N rows therefore cost N further queries.
        /// </summary>
        public TransferOutCollection(IDataReader datareader)
        {
            if(datareader == null)
            { 
                throw new ArgumentNullException("datareader"); 
            }
            _arrayList = new ArrayList();
            try
            {
                // Read advances one row at a time until the reader is exhausted. An empty reader
                // gives an empty collection.
                while(datareader.Read())
                {
                    // The first column must hold a Guid. GetGuid throws if its type differs or if
                    // the value is null.
                    Guid identity = datareader.GetGuid(0);
                    // An ID with no matching record makes the TransferOut constructor throw. The
                    // loop then stops, and items added so far remain only in this unfinished
                    // object.
                    this.Add(new TransferOut(identity));
                }
            }
            finally
            {
                // The reader is closed in finally, so it is released even when a load throws.
                datareader.Close();
            }
        }
        /// <summary>
        /// Starts empty, for callers that add items themselves.
        /// </summary>
        public TransferOutCollection()
        {
            _arrayList = new ArrayList();
        }

        /// <summary>
        /// Builds the list from the first column of each row. Like the reader version, it loads
        /// each record again by ID rather than reusing the row's other columns.
        /// </summary>
        public TransferOutCollection(DataTable dataTable)
        {
            if(dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            // Capacity is preset to the row count because one item is added per row.
            _arrayList = new ArrayList(dataTable.Rows.Count);
            
            int i = 0;
            for(; i < dataTable.Rows.Count; i++)
            {
                // The first column is cast directly to Guid. A DBNull or non-Guid value there
                // throws InvalidCastException.
                Guid identity = (Guid)dataTable.Rows[i][0];
                this.Add(new TransferOut(identity));
            }
        }
        #region ICollection 成员
        public int Count
        {
            // The number of TransferOut items currently held.
            get { return _arrayList.Count; }
        }

        public bool IsSynchronized
        {
            // Reports the underlying ArrayList setting. A plain new ArrayList reports false.
            get { return _arrayList.IsSynchronized; }
        }

        public object SyncRoot
        {
            // Exposes the ArrayList's lock object so that callers can synchronize on it.
            get { return _arrayList.SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            // Copies item references into the array starting at index. The array must be large
            // enough and of a compatible element type, or ArrayList throws.
            _arrayList.CopyTo(array, index);
        }
        public IEnumerator GetEnumerator()
        {
            // The enumerator yields object, so each item needs a cast to TransferOut.
            return _arrayList.GetEnumerator();
        }
        public TransferOut this[int index]
        {
            get
            {
                // An index outside 0 to Count minus one throws ArgumentOutOfRangeException from
                // the ArrayList.
                return (TransferOut)_arrayList[index];
            }
        }
        public int Add(TransferOut item)
        {
           // Returns the index the item was stored at. Null and duplicate references are accepted.
           return _arrayList.Add(item);
        }
        public void RemoveAt(int index)
        {
            // Shifts later items down by one, so their indexes decrease.
            _arrayList.RemoveAt(index);
        }
        public void Remove(TransferOut item)
        {
            // TransferOut does not override Equals, so this removes the first entry with the same
            // reference. It does nothing if the item is absent.
            _arrayList.Remove(item);
        }
        #endregion
    }
}
