/*
 * Holds one FireDB record as typed fields, loaded from a data row and written back through FireDB.
 * An instance either starts empty and flagged as not yet stored, or is filled from a row that is
 * fetched by id or passed in. That flag later decides between insert and update in Save and
 * SaveWithTrans. Initialize and CopyTo map the same columns in opposite directions. The loaded row
 * is kept, so an update edits it in place. IsLost separately queries hrms_jobSchedulers for a
 * matching job row.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	#region Fire Class
	public class Fire
	{
		
		/// <summary>
		/// Row this instance was loaded from or last inserted as. DoUpdate writes into it and saves
		/// its table, so it is null only for a default-constructed instance until its first insert.
		/// </summary>
		private DataRow _valueCache;
		/// <summary>
		/// True until the record is known to exist in storage. Save and SaveWithTrans insert while
		/// it is set and update once it is cleared.
		/// </summary>
		private bool _isNullInstance;

        private Guid _outOfPositionManageUnitID;
        private Guid _typeID;
        private Guid _processInsID;
        private Guid _jobID;
        private Guid _jobLevelID;
        private Guid _fireReason;
        private Guid _positionID;
        private Guid _jobTitleID;
        private Guid _jobTitleClassID;
        private Guid _id;
        private Guid _em_id;
        private Guid _unitID;
        private string _jobLevelName;
        private string _fireType;
        private string _description;
        private string _jobTitle;
        private string _jobTitleClass;
        private string _jobName;
        private string _employeeName;
        private string _unit;
        private string _position;
        private int _isValidStatus;
        private int _disposeState;
        private DateTime _approveDate;
        private DateTime _fireDate;
        private DateTime _noticeDate;
        private DateTime _applicationDate;
        private DateTime _syncPaData;
        private int _fSourceType;
        #region 构造函数
		
		/// <summary>
		/// Creates an unsaved instance with every field at its default (empty Guids, null strings,
		/// zero ints, DateTime.MinValue), so the first save inserts.
		/// </summary>
		public Fire()
		{
			_isNullInstance = true;
		}
		
		/// <summary>
		/// Loads the stored record with this id, and throws if no row matches.
		/// </summary>
		public Fire( Guid id )
		{
			_isNullInstance = false;
			Initialize( id );
		}
		
		/// <summary>
		/// Wraps a row the caller already has. The row is kept, so a later update writes into it
		/// and saves the table it belongs to.
		/// </summary>
		public Fire( DataRow row )
		{
			_isNullInstance = false;
			_valueCache = row;
			Initialize( _valueCache );
		}
		#endregion 构造函数

		#region 初始化信息
		
		/// <summary>
		/// Fetches by the id's string form and takes the first row. An empty result raises
		/// ArgumentNullException before any field is set.
		/// </summary>
		private void Initialize( Guid id )
		{
			DataTable dt = FireDB.Instance.GetEntityData( id.ToString( ) );
			if( dt.Rows.Count == 0 )
			{
				throw new ArgumentNullException( );
			}
			_valueCache = dt.Rows[ 0 ];
			Initialize( _valueCache );
		}
		
		/// <summary>
		/// Column names here must match those written by CopyTo, including those that differ from
		/// the property name: FProcessInsID, FDisposeState, FSourceType and FPAEffectiveDate (read
		/// into _syncPaData). A missing column makes the row indexer throw.
		/// </summary>
		private void Initialize( DataRow row )
		{
			_outOfPositionManageUnitID = DbUtils.GetGuidValue( row[ "OutOfPositionManageUnitID" ] ); 
            _typeID = DbUtils.GetGuidValue( row[ "TypeID" ] ); 
            _processInsID = DbUtils.GetGuidValue( row[ "FProcessInsID" ] ); 
            _jobID = DbUtils.GetGuidValue( row[ "JobID" ] ); 
            _jobLevelID = DbUtils.GetGuidValue( row[ "JobLevelID" ] ); 
            _fireReason = DbUtils.GetGuidValue( row[ "FireReason" ] ); 
            _positionID = DbUtils.GetGuidValue( row[ "PositionID" ] ); 
            _jobTitleID = DbUtils.GetGuidValue( row[ "JobTitleID" ] ); 
            _jobTitleClassID = DbUtils.GetGuidValue( row[ "JobTitleClassID" ] ); 
            _id = DbUtils.GetGuidValue( row[ "ID" ] ); 
            _em_id = DbUtils.GetGuidValue( row[ "EM_ID" ] ); 
            _unitID = DbUtils.GetGuidValue( row[ "UnitID" ] ); 
            _jobLevelName = DbUtils.GetStringValue( row[ "JobLevelName" ] ); 
            _fireType = DbUtils.GetStringValue( row[ "FireType" ] ); 
            _description = DbUtils.GetStringValue( row[ "Description" ] ); 
            _jobTitle = DbUtils.GetStringValue( row[ "JobTitle" ] ); 
            _jobTitleClass = DbUtils.GetStringValue( row[ "JobTitleClass" ] ); 
            _jobName = DbUtils.GetStringValue( row[ "JobName" ] ); 
            _employeeName = DbUtils.GetStringValue( row[ "EmployeeName" ] ); 
            _unit = DbUtils.GetStringValue( row[ "Unit" ] ); 
            _position = DbUtils.GetStringValue( row[ "Position" ] ); 
            _isValidStatus = DbUtils.GetInt32Value( row[ "IsValidStatus" ] ); 
            _disposeState = DbUtils.GetInt32Value( row[ "FDisposeState" ] ); 
            _approveDate = DbUtils.GetDateTimeValue( row[ "ApproveDate" ] ); 
            _fireDate = DbUtils.GetDateTimeValue( row[ "FireDate" ] ); 
            _noticeDate = DbUtils.GetDateTimeValue( row[ "NoticeDate" ] ); 
            _applicationDate = DbUtils.GetDateTimeValue( row[ "ApplicationDate" ] ); 
            _fSourceType = DbUtils.GetInt32Value( row[ "FSourceType" ] );
            _syncPaData = DbUtils.GetDateTimeValue(row["FPAEffectiveDate"]);
		}
		#endregion 初始化信息

		#region Propertys
		
		public Guid OutOfPositionManageUnitID
		{
			get{ return _outOfPositionManageUnitID; }
			set{ _outOfPositionManageUnitID = value; }
		}
		
		public Guid TypeID
		{
			get{ return _typeID; }
			set{ _typeID = value; }
		}
		
		/// <summary>
		/// Backed by the FProcessInsID column.
		/// </summary>
		public Guid ProcessInsID
		{
			get{ return _processInsID; }
			set{ _processInsID = value; }
		}
		
		public Guid JobID
		{
			get{ return _jobID; }
			set{ _jobID = value; }
		}
		
		public Guid JobLevelID
		{
			get{ return _jobLevelID; }
			set{ _jobLevelID = value; }
		}
		
		public Guid FireReason
		{
			get{ return _fireReason; }
			set{ _fireReason = value; }
		}
		
		public Guid PositionID
		{
			get{ return _positionID; }
			set{ _positionID = value; }
		}
		
		public Guid JobTitleID
		{
			get{ return _jobTitleID; }
			set{ _jobTitleID = value; }
		}
		
		public Guid JobTitleClassID
		{
			get{ return _jobTitleClassID; }
			set{ _jobTitleClassID = value; }
		}
		
		public Guid ID
		{
			get{ return _id; }
			set{ _id = value; }
		}
		
		public Guid EM_ID
		{
			get{ return _em_id; }
			set{ _em_id = value; }
		}
		
		public Guid UnitID
		{
			get{ return _unitID; }
			set{ _unitID = value; }
		}
		
		public string JobLevelName
		{
			get{ return _jobLevelName; }
			set{ _jobLevelName = value; }
		}
		
		public string FireType
		{
			get{ return _fireType; }
			set{ _fireType = value; }
		}
		
		public string Description
		{
			get{ return _description; }
			set{ _description = value; }
		}
		
		public string JobTitle
		{
			get{ return _jobTitle; }
			set{ _jobTitle = value; }
		}
		
		public string JobTitleClass
		{
			get{ return _jobTitleClass; }
			set{ _jobTitleClass = value; }
		}
		
		public string JobName
		{
			get{ return _jobName; }
			set{ _jobName = value; }
		}
		
		public string EmployeeName
		{
			get{ return _employeeName; }
			set{ _employeeName = value; }
		}
		
		public string Unit
		{
			get{ return _unit; }
			set{ _unit = value; }
		}
		
		public string Position
		{
			get{ return _position; }
			set{ _position = value; }
		}
		
		public int IsValidStatus
		{
			get{ return _isValidStatus; }
			set{ _isValidStatus = value; }
		}
		
		/// <summary>
		/// Read from and written to the FDisposeState column.
		/// </summary>
		public int DisposeState
		{
			get{ return _disposeState; }
			set{ _disposeState = value; }
		}
		
		public DateTime ApproveDate
		{
			get{ return _approveDate; }
			set{ _approveDate = value; }
		}
		
		public DateTime FireDate
		{
			get{ return _fireDate; }
			set{ _fireDate = value; }
		}
		
		public DateTime NoticeDate
		{
			get{ return _noticeDate; }
			set{ _noticeDate = value; }
		}
		
		public DateTime ApplicationDate
		{
			get{ return _applicationDate; }
			set{ _applicationDate = value; }
		}

        /// <summary>
        /// Backed by the FPAEffectiveDate column.
        /// </summary>
        public DateTime SyncPaDate
        {
            get { return _syncPaData; }
            set { _syncPaData = value; }
        }
        
		/// <summary>
		/// Backed by the FSourceType column.
		/// </summary>
		public int SourceType
		{
			get{ return _fSourceType; }
			set{ _fSourceType = value; }
		}
		#endregion Propertys


		#region 持久化
		
		/// <summary>
		/// Runs the insert or update directly, without opening its own RunInTransaction as
		/// SaveWithTrans does. The choice follows _isNullInstance, so calling it twice on a new
		/// instance inserts once, then updates.
		/// </summary>
		public void Save( )
		{
			if (_isNullInstance )
			{
                 DoInsert( );
				return;
			}
			DoUpdate( );
		}
		
		/// <summary>
		/// Makes the same insert-or-update choice as Save, but hands the chosen method as a
		/// delegate to RunInTransaction.Run. The runner is disposed after Run returns.
		/// </summary>
		public void SaveWithTrans( )
		{
			Kingdee.ERP.HRMS.Common.RunInTransaction r = new Kingdee.ERP.HRMS.Common.RunInTransaction( );
			Kingdee.ERP.HRMS.Common.RunInTransactionDelegate d;
			if( _isNullInstance )
			{
                d = new Kingdee.ERP.HRMS.Common.RunInTransactionDelegate( DoInsert );
			}
			else
			{
				d = new Kingdee.ERP.HRMS.Common.RunInTransactionDelegate( DoUpdate );
			}
			r.Run( d );
            r.Dispose();
		}
		
		/// <summary>
		/// Removes the stored record keyed by the current ID value inside RunInTransaction. The
		/// instance's fields and flag are left unchanged.
		/// </summary>
		public void Delete()
		{
			Kingdee.ERP.HRMS.Common.RunInTransaction r = new Kingdee.ERP.HRMS.Common.RunInTransaction( );
            Kingdee.ERP.HRMS.Common.RunInTransactionDelegate d = new Kingdee.ERP.HRMS.Common.RunInTransactionDelegate( DoDelete );
			r.Run( d );
            r.Dispose(); 
		}

		/// <summary>
		/// Forwards the single field and value check to FireDB.
		/// </summary>
		public static bool Exist( string fieldName, string fieldValue )
		{
			return FireDB.Instance.Exist( fieldName, fieldValue );
		}
		
		/// <summary>
		/// Array form of the same check, also passed straight to FireDB.
		/// </summary>
		public static bool Exist( string[ ] fieldNames, string[ ] fieldValues )
		{
			return FireDB.Instance.Exist( fieldNames, fieldValues);
		}
        /// <summary>
        /// 判断离职作业是否已经丢失
        /// </summary>
        public static bool IsLost(Guid em_id, Guid posid, DateTime apvdate)
        {
            DataTable dt;
            // Matches rows whose TaskName contains Fire, whose Args contain the employee id
            // followed later by the position id (both in Guid's default hyphenated form), whose
            // StartAtTime equals apvdate and whose ConnectionString is 5. For example, Args
            // holding the position id before the employee id do not match.
            string sql =
                @"SELECT 1 FROM hrms_jobSchedulers
							WHERE TaskName LIKE '%Fire%' AND
							Args LIKE '%" + em_id.ToString() + @"%" + posid.ToString() + @"%' AND StartAtTime=? AND ConnectionString=5";
            // The single ? placeholder is bound to apvdate, and the method returns true if any row
            // comes back.
            DbUtils.RunSelectCommand(sql, out dt, DbUtils.MakeDateTimeInParam("", apvdate));
            if (dt.Rows.Count > 0)
            {
                return true; 
            }
            return false;
        }

		/// <summary>
		/// Builds a new row on FireDB's empty table, fills it and saves it. It then keeps the row
		/// and clears the flag, so later saves go to DoUpdate instead of inserting again.
		/// </summary>
		private void DoInsert( )
		{
			DataTable dt = FireDB.Instance.EmptyTable;
			DataRow row = dt.NewRow( );
			CopyTo( row );
			dt.Rows.Add( row );
			FireDB.Instance.Save( dt );
			_valueCache = row;
			_isNullInstance = false;
		}
		
		/// <summary>
		/// Writes the current fields into the cached row and passes that row's whole table to
		/// FireDB.Save.
		/// </summary>
		private void DoUpdate( )
		{
			CopyTo( _valueCache );
			FireDB.Instance.Save( _valueCache.Table );
		}
		
		/// <summary>
		/// Deletes by the string form of ID as it is now, which may differ from the loaded value if
		/// ID was reassigned.
		/// </summary>
		private void DoDelete( )
		{
			FireDB.Instance.Delete( ID.ToString( ) );
		}
		
		/// <summary>
		/// Writes every property to the column Initialize reads it from. A null row raises
		/// ArgumentNullException before any column is touched.
		/// </summary>
		private void CopyTo( DataRow row )
		{
			if( row == null )
			{
				throw new ArgumentNullException( );
			}
            row[ "OutOfPositionManageUnitID" ] = DbUtils.GetNullValue( OutOfPositionManageUnitID );
            row["TypeID"] = DbUtils.GetNullValue(TypeID);
			row["FProcessInsID"] = DbUtils.GetNullValue( ProcessInsID );
			row[ "JobID" ] = DbUtils.GetNullValue( JobID );
			row[ "JobLevelID" ] = DbUtils.GetNullValue( JobLevelID );
			row[ "FireReason" ] = DbUtils.GetNullValue( FireReason );
			row[ "PositionID" ] = DbUtils.GetNullValue( PositionID );
			row[ "JobTitleID" ] = DbUtils.GetNullValue( JobTitleID );
			row[ "JobTitleClassID" ] = DbUtils.GetNullValue( JobTitleClassID );
			row[ "ID" ] = DbUtils.GetNullValue( ID );
			row[ "EM_ID" ] = DbUtils.GetNullValue( EM_ID );
			row[ "UnitID" ] = DbUtils.GetNullValue( UnitID );
			row[ "JobLevelName" ] = DbUtils.GetNullValue( JobLevelName );
			row[ "FireType" ] = DbUtils.GetNullValue( FireType );
			row[ "Description" ] = DbUtils.GetNullValue( Description );
			row[ "JobTitle" ] = DbUtils.GetNullValue( JobTitle );
			row[ "JobTitleClass" ] = DbUtils.GetNullValue( JobTitleClass );
			row[ "JobName" ] = DbUtils.GetNullValue( JobName );
			row[ "EmployeeName" ] = DbUtils.GetNullValue( EmployeeName );
			row[ "Unit" ] = DbUtils.GetNullValue( Unit );
			row[ "Position" ] = DbUtils.GetNullValue( Position );
			row[ "IsValidStatus" ] = DbUtils.GetNullValue( IsValidStatus );
			row[ "FDisposeState" ] = DbUtils.GetNullValue( DisposeState );
			row[ "ApproveDate" ] = DbUtils.GetNullValue( ApproveDate );
			row[ "FireDate" ] = DbUtils.GetNullValue( FireDate );
			row[ "NoticeDate" ] = DbUtils.GetNullValue( NoticeDate );
			row[ "ApplicationDate" ] = DbUtils.GetNullValue( ApplicationDate );
			// SourceType goes through GetInt32Value rather than GetNullValue like the other
			// fields.
			row[ "FSourceType" ] = DbUtils.GetInt32Value( SourceType);
                        row["FPAEffectiveDate"] = DbUtils.GetNullValue(_syncPaData);
		}
		#endregion 持久化
	}
	#endregion Fire Class
}
