/*
 * Withdraws a resignation record, and ValidStatus decides which of two paths runs. For an
 * effective record it writes the employee's earlier status back, removes personnel-adjustment data
 * and cancels or reverses salary synchronisation. For a pending record it updates position
 * information and cancels the scheduled handler job. SaveWithTrans is the entry point and runs the
 * chosen path inside one RunInTransaction. Both paths load the record by ID, delete its workflow
 * process instance, update its status in Wf_Biz_DimissionInfo and write a withdraw log carrying
 * Reason. Two queries return the employee's latest resignation and any other pending affairs.
 */
using System;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.Erp.Base.Workflow;
using Kingdee.Erp.Base.Workflow.Client;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class DimissionWithdraw: WithdrawBase
	{
		#region Private parameters

		private Guid _id;
		private int _validStatus;
		private string _reason;

		#endregion

		#region Public Properties
		public Guid ID
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public int ValidStatus
		{
			get
			{
				return this._validStatus;
			}
			set
			{
				this._validStatus = value;
			}
		}

		public string Reason
		{
			get
			{
				return this._reason;
			}
			set
			{
				this._reason = value;
			}
		}
  
		/// <summary>
		/// Fixed identifier passed to RecordWithdrawLog as the operator type for every withdraw
		/// made by this class.
		/// </summary>
		protected Guid OperatorType
		{
			get
			{
				return new Guid("3201065B-E17E-48A1-A009-BC166EDB523F");
			}
		}
		#endregion
		
		#region Constructor
		public DimissionWithdraw()
		{}

		public DimissionWithdraw(Guid id, int status, String reason)
		{
			this._id = id;
			this._validStatus = status;
			this._reason = reason;
		}
		#endregion

		#region Public Method

		/// <summary>
		/// 对已生效的离职记录进行离职撤销，将原来的员工状态改为生效前的状态
		/// </summary>
		public override void WithdrawEfficentRecord()
		{
			Dimission Dimission = new Dimission(this.ID);
			// 删除工作流
			this.DeletedWFInfo(Dimission.ProcessInsID.ToString());
			string oldStatus = "";
			Guid currentEmID = Dimission.EM_ID;
			Employee employeeInfo = new Employee(currentEmID);
			// Read before the employee row is updated, then passed into UpdateEmployeeInfo
			// together with the dimission date and process instance.
			oldStatus = employeeInfo.getAccountByEmid(Dimission.EM_ID);

			DimissionWithdrawDB dmDB = new DimissionWithdrawDB();
			dmDB.UpdateEmployeeInfo(Dimission.DimissionDate,oldStatus,Dimission.ProcessInsID,Dimission.EM_ID);
            this.UpdateRecordStatus(this.ID, "Wf_Biz_DimissionInfo");
			//删除人事调整数据
            this.DeletePaItemDatabyAffairID(this.ID);
			string queryString;
			// A queued SynchronizeSalaryAffair job whose Args contain this affair ID is deleted.
			// When no such job exists, a new job with OpType Withdraw is queued for the employee
			// instead, starting now.
			if(this.IsExistJobSchedulers(this.ID.ToString(),"Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade"))
			{
				queryString = "DELETE FROM HRMS_JobSchedulers\r\n" +
					"                    WHERE TaskName = 'Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade'\r\n" +
					"                    AND Args Like '%" + this.ID.ToString() + "%'";
				DbUtils.RunCommand(queryString);
			}
			else
			{
				SalarySyncJob job = new SalarySyncJob();
				job.AffairID = this.ID;
				job.SynObjID = Dimission.EM_ID;
				job.Language = this.CurrentLanguage;
				job.OpType = AffairOperationType.Withdraw;
				job.StartTime = System.DateTime.Now;
				job.SyncType = SalarySyncType.DimissionAffair;
				SynchronizeSalaryAffair syn = new SynchronizeSalaryAffair();
				syn.AddSalaryJobAfterAffair(job);
			}
			this.RecordWithdrawLog();

			string  IdNumber = employeeInfo.IDCardID; // 员工身份证号码
			Guid userID = CurrentUser.Owner.ID;
			HistoryControl historyControl = new HistoryControl();
			// Records an employee history entry keyed by ID card number, with a fixed history type
			// identifier and the current user.
			historyControl.RecordEmp(currentEmID,IdNumber,new Guid("BEBD7B2D-66FB-485E-B0E2-DC977523E356"),userID);

			// The employee is fetched again here only to get the name and code shown in the audit
			// message.
			Employee emp = Employee.GetEmployee(currentEmID);
			LogProxy.Info("HRC00030",
			                  string.Format(HRResource.GetResource("辞职撤销：{0}({1})","009004054770"),emp.Name,emp.Code));
		}

		/// <summary>
		/// 对未生效的离职记录进行离职撤销，修改相应的职位任职，待聘信息
		/// </summary>
		public override void WithdrawUnEfficentRecord()
		{
			Dimission Dimission = new Dimission(this.ID);
			Employee emp = Employee.GetEmployee(Dimission.EM_ID);
			// Unlike the effective path, this path writes the audit entry before any data is
			// changed.
			LogProxy.Info("HRC00030",
			                  string.Format(HRResource.GetResource("辞职撤销：{0}({1})","009004054770"),emp.Name,emp.Code));
			// 删除工作流
			this.DeletedWFInfo(Dimission.ProcessInsID.ToString());

			this.UpdatePositionInfo(Dimission.PositionID,Dimission.EM_ID,"dimissionInNumberOwner","dimissionOwner");
			// 更新未生效的离职记录为已经撤销
			this.UpdateRecordStatus(this.ID, "Wf_Biz_DimissionInfo");			
			//删除定时任务
			string queryString = "DELETE FROM HRMS_JobSchedulers\r\n" +
				"                    WHERE TaskName = 'Kingdee.ERP.HRMS.Base.Workflow.DimissionHandler,WorkflowBF'\r\n" +
				"                    AND Args Like '%{0}%'";
			// Removes the scheduled DimissionHandler job whose Args contain this affair ID, so
			// that job no longer runs for the withdrawn record.
			DbUtils.RunCommand(string.Format(queryString,this.ID.ToString()));
			this.DeletePaItemDatabyAffairID(this.ID);
			this.RecordWithdrawLog();			
		}
		
		public override DataTable GetEmpLastRecord(Guid em_id)
		{
			string sqlSelect = "";
			// Returns at most one row: the newest resignation by DimissionDate, with ties broken
			// by ApproveDate, among records with status 0 or 1. CONVERT style 21 cut to 10
			// characters yields yyyy-mm-dd dates, and Status holds localised text for 1 or 0.
			sqlSelect = @"SELECT TOP 1 
				dm.ID,dm.IsValidStatus,dm.EM_ID,dm.EmployeeName,he.Code,dm.PositionName,dm.DeptName,
				Convert(char(10),dm.DimissionDate,21) as DimissionDate,
				hr.Name as DimissionReason,dm.JobName,dm.JobLevelName,dm.JobTitle,
				dm.JobTitleClass,dm.DimissionType,
				CONVERT(char(10),dm.NoticeDate,21) as NoticeDate,
				CONVERT(char(10),dm.ApplicationDate,21) as ApplicateDate,
				CONVERT(char(10),dm.ApproveDate,21) as ApproveDate,
				'Status'= Case When dm.IsValidStatus=1 Then '" + HRResource.GetResource("已生效","009004025549") + @"' When dm.IsValidStatus=0 Then '" + HRResource.GetResource("未生效","009004025550") + @"'
				END, 
				dm.Description,
				ou.FullName as OutOfPositionManageUnit,
				Convert(char(10),hw.EnterDate,21) as EnterDate,
				CONVERT(char(10),hw.InPositionDate,21) as InPositionDate
				FROM Wf_Biz_DimissionInfo dm
				LEFT JOIN HM_Employees he ON dm.EM_ID=he.EM_ID
				LEFT JOIN HM_EM_WorkInfo hw ON dm.EM_ID=hw.EM_ID 
				LEFT JOIN Org_Unit ou on dm.OutOfPositionManageUnitID=ou.ID
				LEFT JOIN HM_EM_Code_DimmissionReason hr On dm.Reason=hr.ID 
				Where dm.EM_ID=? AND (dm.IsValidStatus=0 OR dm.IsValidStatus=1)
				ORDER BY dm.DimissionDate desc,dm.Approvedate desc";
			DataTable table;
			// The single ? placeholder is bound positionally to em_id.
			DbUtils.RunSelectCommand(sqlSelect,out table,DbUtils.MakeGuidInParam("",em_id));
			return table;
		}

		public override DataTable   GetOtherStatusOfWorkflowByEmpId(Guid em_id)
		{
			// Each branch lists pending (status 0) rows from one affair table and tags them with a
			// Type code for that table. UNION also drops duplicate rows, so identical pending rows
			// in one table come back once.
			string ItemSQLSelect = @"select IsValidStatus,'4' As Type,EmployeeName
								from Wf_biz_RedployInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus ,'2' As Type,EmployeeName
								from Wf_biz_FireInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus,'3' As Type,EmployeeName
								from Wf_biz_InUnActivatedServiceInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus ,'5' As Type,EmployeeName
								from Wf_biz_RetireInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus ,'6' As Type,EmployeeName
								from Wf_biz_TransferInInfo where EM_ID = ? And IsValidStatus = 0
						    union
							select IsValidStatus ,'7' As Type,EmployeeName
								from Wf_biz_TransferOutInfo where EM_ID = ? And IsValidStatus = 0
                            union
							select FIsValidStatus AS IsValidStatus,'8' As Type,FEmployeeName as EmployeeName
								from HR_Wf_biz_RankChangeInfo where EM_ID = ? And FIsValidStatus = 0
							union
							select IsValidStatus,'9' As Type,EmployeeName
								from Wf_biz_InActiveServiceInfo	where EM_ID=? And IsValidStatus=0					
							union
							select IsValidStatus,'10' As Type,EmployeeName
								from Wf_biz_ReEngageInfo Where EM_ID=? And IsValidStatus=0
						";

			// No parameters are bound for this query, so every ? becomes the quoted employee ID
			// and all nine placeholders receive the same value.
			ItemSQLSelect = ItemSQLSelect.Replace("?","'" + em_id.ToString() + "'");
			DataTable resultTable;
			DbUtils.RunSelectCommand(ItemSQLSelect, out resultTable);
			return resultTable;
		}

		public void SaveWithTrans()
		{
			RunInTransaction rt = new RunInTransaction();
			RunInTransactionDelegate reft;
			// ValidStatus 1 takes the effective-record path; any other value, 0 included, takes
			// the pending path.
			if (this.ValidStatus == 1)
			{
				reft = new RunInTransactionDelegate(this.WithdrawEfficentRecord);
			}
			else
			{               
				reft = new RunInTransactionDelegate(this.WithdrawUnEfficentRecord);
			}
			// Both paths run inside the transaction. Errors from deleting the workflow instance
			// are swallowed in DeletedWFInfo, so they do not reach it.
			rt.Run(reft);
			rt.Dispose();            
		}

		#endregion

		#region Private Methods

		private void DeletedWFInfo(string processId)
		{
			try
			{
				WfClientManager workflow = new WfClientManager();
				workflow.Client.DeleteProcessInstance(processId);
			}
			catch{}//使撤销，即使删除工作流失败了，也算是成功
		}

		private void RecordWithdrawLog()
		{
			// The log uses the current user's owner ID, this class's OperatorType and the Reason
			// set by the constructor or the property.
			Guid currentUserId = CurrentUser.Owner.ID;

			HistoryControl recordOperationLog = new HistoryControl();
			recordOperationLog.RecordWithdrawLog(this.ID,this.OperatorType,this.Reason,currentUserId);
		}
		#endregion
	}
}
