/*
 * Withdraws a fire (dismissal) record, choosing one of two paths by ValidStatus inside a
 * transaction started by SaveWithTrans. For an effective record (status 1), it deletes the
 * workflow instance and updates the employee via DimissionWithdrawDB. It then marks the record and
 * either deletes or queues a salary sync job. Last, it logs the withdrawal, records employee
 * history and writes a data log entry. For a record that has not taken effect, it logs first, then
 * deletes the workflow instance, updates position info, marks the record, removes pending
 * FireHandler jobs and logs the withdrawal. Two query methods return the employee's latest fire
 * record and any pending records in other workflows.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.Common.Runtime;
using Kingdee.ERP.HRMS.Common.Language;
using Kingdee.K3.HR.Common;
using Log = Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class FireWithdraw:WithdrawBase
	{
		#region 成员变量
		/// <summary>
		/// Key of the Wf_Biz_FireInfo record being withdrawn; Guid.Empty until set through the
		/// constructor or the ID property.
		/// </summary>
		private Guid _id =Guid.Empty;
		/// <summary>
		/// SaveWithTrans treats 1 as effective; every other value takes the not-effective path.
		/// </summary>
		private int _validStatus;
		private string _reason=null;
        #endregion
		#region 属性
		public Guid ID
		{
			get{return this._id;}
			set{this._id=value;}
		}
		public int ValidStatus
		{
			get{return this._validStatus;}
			set{this._validStatus=value;}
		}
		public string Reason
		{
			get
			{
				return this._reason;
			}
			set
			{
				this._reason =value;
			}
		}
		/// <summary>
		/// Fixed operation type passed to HistoryControl.RecordWithdrawLog; each read builds a new
		/// Guid from the same constant string.
		/// </summary>
		protected Guid OperatorType
		{
			get
			{
				return new Guid("F2743F42-B965-4A12-9B82-C0F08DC6F0CD");
			}
		}
        #endregion
		#region 构造和析构
		public FireWithdraw()
		{
		}
		/// <summary>
		/// Sets all three fields at once, so SaveWithTrans can be called straight after
		/// construction.
		/// </summary>
		public FireWithdraw(Guid id,int status,string reason)
		{
			this._id =id;
			this._validStatus =status;
			this._reason =reason;
		}
		#endregion
		#region 重载基类方法
		/// <summary>
		/// Effective path. The steps run in this order inside the transaction opened by
		/// SaveWithTrans: workflow cleanup, employee update, record status, salary job, withdraw
		/// log, history, data log.
		/// </summary>
		public override void WithdrawEfficentRecord()
		{
			//删除WFInfo和WFLog以及文档控制
			Fire fire = new Fire(this.ID);
			// DeletedWFInfo swallows every exception, so a missing or already deleted process
			// instance does not stop the remaining steps.
			this.DeletedWFInfo(fire.ProcessInsID.ToString());
			//修改员工状态
			string code ="";
			Guid emid = fire.EM_ID;
			Employee emp = new Employee(emid);
			// The employee's account code is looked up from the employee ID and passed to
			// UpdateEmployeeInfo together with the fire date and process instance ID.
			code = emp.getAccountByEmid(emid);
			DimissionWithdrawDB db = new DimissionWithdrawDB();
			db.UpdateEmployeeInfo(fire.FireDate,code,fire.ProcessInsID,fire.EM_ID);
			//更新记录状态
			this.UpdateRecordStatus(this.ID,"Wf_Biz_FireInfo");

			//删除调度任务
			string sql ;
			// The LIKE pattern matches any SynchronizeSalaryAffair job whose Args text contains
			// this record's ID string, so every such job is removed, not just one.
			if(this.IsExistJobSchedulers(this.ID.ToString(),"Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade"))
			{
				sql = @"DELETE FROM HRMS_JobSchedulers
                    WHERE TaskName = 'Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade'
                    AND Args Like '%" + this.ID.ToString() + "%'";
				DbUtils.RunCommand(sql);
			}
			else//此处表示沒有异动相应的定薪，不会删除任何数据
			{
				// The queued job carries the Withdraw sync type and the fire operation type, and
				// starts at the current time.
				SalarySyncJob job = new SalarySyncJob();
				job.AffairID = this.ID;
				job.SynObjID = fire.EM_ID;
				job.Language = this.CurrentLanguage;
				job.OpType = AffairOperationType.OpWorkFlowFire;
				job.StartTime = DateTime.Now;
				job.SyncType =SalarySyncType.Withdraw;
				SynchronizeSalaryAffair synSalaryAffair = new SynchronizeSalaryAffair();
				synSalaryAffair.AddSalaryJobAfterAffair(job);
			}
			//记录撤销日志
			this.RecordWithdrawLog();
			//记录历史数据
			string cardID = emp.IDCardID;
			// The operator is the owner of the current user, the same source that
			// RecordWithdrawLog uses.
			Guid oper = this.CurrentUser.Owner.ID;//获取操作者
			HistoryControl hisCon = new HistoryControl();
			// The employee snapshot is stored under a fixed history type GUID, together with the
			// ID card ID read from the employee loaded earlier.
			hisCon.RecordEmp(emid,cardID,new Guid("BEBD7B2D-66FB-485E-B0E2-DC977523E356"),oper);
			
			//将审批过程产生的数据记录到数据日志表中
			Employee  employ = Employee.GetEmployee(emid);
			// The message is a localized template filled with the employee's name and code; the
			// path for records that have not taken effect uses the same code and template.
			Log.LogProxy.Info(
				"HRC00031",
				string.Format(HRResource.GetResource("辞退撤销：{0}({1})","009004054771"),employ.Name,employ.Code)
				);
		}
		/// <summary>
		/// Not-effective path. The data log entry is written before any cleanup, so it is recorded
		/// even if a later step throws.
		/// </summary>
		public override void WithdrawUnEfficentRecord()
		{
			//首先对记录进行处理
			Fire fire = new Fire(this.ID);
			//删除WFInfo和WFLog以及文档控制
			Employee  employ = Employee.GetEmployee(fire.EM_ID);

			Log.LogProxy.Info(
				"HRC00031",
				string.Format(HRResource.GetResource("辞退撤销：{0}({1})","009004054771"),employ.Name,employ.Code)
				);

			this.DeletedWFInfo(fire.ProcessInsID.ToString());
			// The two string arguments are passed through to the base class unchanged and name the
			// owner fields it updates for this position and employee.
			this.UpdatePositionInfo(fire.PositionID,fire.EM_ID,"fireInNumberOwner","fireOwner");
			this.UpdateRecordStatus(this.ID,"Wf_Biz_FireInfo");
			// Removes the scheduled FireHandler jobs whose Args contain this record's ID. This
			// path deletes those jobs rather than salary sync jobs.
			string strSql = @"DELETE FROM HRMS_JobSchedulers
                    WHERE TaskName = 'Kingdee.ERP.HRMS.Base.Workflow.FireHandler,WorkflowBF'
                    AND Args Like '%{0}%'";
			DbUtils.RunCommand(string.Format(strSql,this.ID.ToString()));
			//记录撤销日志
			this.RecordWithdrawLog();
		}

		/// <summary>
		/// Returns at most one row: the employee's latest fire record with status 0 or 1, ordered
		/// by FireDate and then ApproveDate, both descending. CONVERT style 21 cut to char(10)
		/// yields yyyy-mm-dd strings. Status is turned into localized text. An employee with no
		/// such record gets an empty table.
		/// </summary>
		public override DataTable GetEmpLastRecord(Guid em_id)
		{
			string strSql = "";
			DataTable dt;
			//分开会出现错误，这里只能用strSql拼接写
			//此处添加了辞退时间
			strSql = @"SELECT TOP 1 
				fi.ID,fi.EM_ID,fi.EmployeeName,fi.IsValidStatus,he.Code,fi.Position,fi.Unit,
				Convert(char(10),fi.FireDate,21) as FireDate,
				hr.Name,fi.JobName,fi.JobLevelName,fi.JobTitle,
				fi.JobTitleClass,fi.FireType,
				CONVERT(char(10),fi.NoticeDate,21) as NoticeDate,
				CONVERT(char(10),fi.ApplicationDate,21) as ApplicateDate,
				CONVERT(char(10),fi.ApproveDate,21) as ApproveDate,
				'Status'= Case When fi.IsValidStatus=1 Then '" + HRResource.GetResource("已生效","009004025549") +@"' When fi.IsValidStatus=0 Then '" + HRResource.GetResource("未生效","009004025550") +@"'
				END, 
				fi.Description,
				ou.FullName as OutOfPositionManageUnit,
				Convert(char(10),hw.EnterDate,21) as EnterDate,
				CONVERT(char(10),hw.InPositionDate,21) as InPositionDate
				FROM Wf_Biz_FireInfo fi
				LEFT JOIN HM_Employees he ON fi.EM_ID=he.EM_ID
				LEFT JOIN HM_EM_WorkInfo hw ON fi.EM_ID=hw.EM_ID 
				LEFT JOIN Org_Unit ou on fi.OutOfPositionManageUnitID=ou.ID
				LEFT JOIN HM_EM_Code_DimmissionReason hr On fi.FireReason=hr.ID 
				Where fi.EM_ID=? AND (fi.IsValidStatus=0 OR fi.IsValidStatus=1)
				ORDER BY fi.FireDate desc,fi.Approvedate desc";

            // The single ? placeholder is bound to em_id through a GUID input parameter.
            DbUtils.RunSelectCommand(strSql, out  dt, DbUtils.MakeGuidInParam("", em_id));
			return dt;
		}

		/// <summary>
		/// Unions the pending (status 0) records from nine workflow tables for one employee. The
		/// Type column tells the source table apart: 1, 3, 4, 5, 6, 7, 8, 9 or 10, and 2 is not
		/// produced. An empty table means no other workflow is pending. UNION also merges identical
		/// rows.
		/// </summary>
		public override System.Data.DataTable GetOtherStatusOfWorkflowByEmpId(Guid em_id)
		{
			string sql = @"select IsValidStatus,'1' As Type,EmployeeName
								from Wf_biz_DimissionInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus ,'4' As Type,EmployeeName
								from Wf_biz_RedployInfo where EM_ID = ? And IsValidStatus = 0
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
			// Every ? is replaced by the quoted GUID text, so the query runs with no parameters;
			// all nine placeholders receive the same employee.
			sql = sql.Replace("?","'" + em_id.ToString() + "'");
            DataTable dt;
            DbUtils.RunSelectCommand(sql, out  dt);
			return dt;
		}
		#endregion
        /// <summary>
        /// 事务方式处理数据的方法
        /// </summary>
        public void SaveWithTrans()
        {
            // Picks the withdraw method by ValidStatus and runs it as one delegate, so all of its
            // steps share one transaction.
            RunInTransaction transaction = new RunInTransaction();
            RunInTransactionDelegate dele;
            if (this.ValidStatus == 1)
            {
                dele = new RunInTransactionDelegate(this.WithdrawEfficentRecord);
            }
            else
            {
                dele = new RunInTransactionDelegate(this.WithdrawUnEfficentRecord);
            }
            transaction.Run(dele);
            transaction.Dispose();
        }

		#region 私有方法
		/// <summary>
		/// 删除工作流实例信息
		/// </summary>
		private void DeletedWFInfo(string processId)
        {
            // Any failure from the workflow client, including failure to create it, is ignored.
            try
            {
                WfClientManager mgr = new WfClientManager();
                mgr.Client.DeleteProcessInstance(processId);
            }
            catch
            {
            }

		}
		/// <summary>
		/// 记录撤销日志方法
		/// </summary>
		private void RecordWithdrawLog()
		{

			// Stores the withdrawal against this record ID with the fixed OperatorType and the
			// Reason text supplied by the caller.
			Guid oper = this.CurrentUser.Owner.ID;//获取操作者
			HistoryControl hisCon = new HistoryControl();
			hisCon.RecordWithdrawLog(this.ID ,this.OperatorType , this.Reason , oper );
		}
		#endregion
	}
}
