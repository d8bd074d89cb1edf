/*
 * Withdraws a redeployment record, taking one of two paths chosen in SaveWithTrans by ValidStatus.
 * The effective path writes the record's B_ job level, title, position and date to the employee.
 * It also removes or queues a salary sync job and records personal history. The non-effective path
 * instead updates the A_ and B_ positions through UpdatePositionInfo and clears scheduled
 * RedeployHandler tasks. Both paths delete the workflow process instance, update the record status
 * in Wf_Biz_RedployInfo, delete personnel items tied to the affair ID and write a withdraw log
 * using operatorId.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.K3.HR.Common.Log;
using Kingdee.K3.HR.Common.Exceptions;

namespace Kingdee.ERP.HRMS.Base.Workflow 
{
    public class RedeployWithdraw : WithdrawBase
    {
        #region Member Field

        /// <summary>
        /// Record ID. It loads the Redeploy and also serves as the affair ID for the status update,
        /// the personnel-item delete and the matching of scheduled jobs by their Args text.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// SaveWithTrans runs WithdrawEfficentRecord only when this is 1; any other value,
        /// including the default 0, runs WithdrawUnEfficentRecord.
        /// </summary>
        private int _validStatus;
        private string _reason;
        /// <summary>
        /// Filled from CurrentUser.Owner.ID at the start of each withdraw method and read later by
        /// RecordWithdrawLog and the history record, so it stays Guid.Empty until one of those
        /// methods runs.
        /// </summary>
        private Guid operatorId;

        #endregion

        #region Property

        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int ValidStatus
        {
            get { return _validStatus; }
            set { _validStatus = value; }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        /// <summary>
        /// A fixed identifier passed to HistoryControl.RecordWithdrawLog as the operation type;
        /// each read builds a new Guid from the same literal.
        /// </summary>
        protected Guid OperatorType
        {
            get
            {
                return new Guid("2300B850-CBBB-453C-B0AE-891AA0AA41D8");
            }
        }

        #endregion

        public RedeployWithdraw() { }

        public RedeployWithdraw(Guid id, int status, string reason)
        {
            this._id = id;
            this._validStatus = status;
            this._reason = reason;
        }

        /// <summary>
        /// Undoes an effective redeployment. The workflow is deleted first, then employee data is
        /// written, the record status is updated, items are deleted, salary sync is adjusted, and
        /// logs and history are written last.
        /// </summary>
        public override void WithdrawEfficentRecord()
        {
            // 取得异动单信息
            Redeploy redeploy;

            redeploy = new Redeploy(this.ID);

            // Must be set before RecordWithdrawLog and RecordEmp further down, both of which pass
            // it on.
            this.operatorId = CurrentUser.Owner.ID;

            // 更改员工信息表
            string jobLevelID = "";
            string titleID = "";

            #region 删除工作流
            // DeletedWFInfo swallows every exception, so a missing or failing process instance
            // does not stop the withdrawal.
            DeletedWFInfo(redeploy.ProcessInsID.ToString());
            #endregion

            // Only a changed level is passed. If A_JobLevelID equals B_JobLevelID, jobLevelID
            // stays "" and UpdateEmployeeInfo gets an empty string instead of the B value; title
            // follows the same rule below.
            if (redeploy.A_JobLevelID != redeploy.B_JobLevelID)
            {
                jobLevelID = redeploy.B_JobLevelID.ToString();
            }

            if (redeploy.A_TitleID != redeploy.B_TitleID)
            {
                titleID = redeploy.B_TitleID.ToString();
            }

            Kingdee.Erp.Base.Workflow.RedeployWithdrawDB db = new Kingdee.Erp.Base.Workflow.RedeployWithdrawDB();

            // Position ID and redeploy date are passed unconditionally, unlike job level and
            // title.
            db.UpdateEmployeeInfo(jobLevelID, redeploy.B_PositionID, redeploy.RedeployDate, titleID, redeploy.EM_ID);

            // 修改异动单状态
            UpdateRecordStatus(this.ID, "Wf_Biz_RedployInfo");

            #region 删除人事信息项
            //根据业务id删除信息项
            DeletePaItemDatabyAffairID(this.ID);
            #endregion

            // If a salary sync task for this affair is already scheduled, it is deleted by
            // matching the record ID inside Args. Otherwise a full sync job for the employee is
            // queued, starting now.
            if (IsExistJobSchedulers(this.ID.ToString(), "Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade"))
            {
                string sql = @"DELETE FROM HRMS_JobSchedulers
                    WHERE TaskName = 'Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade'
                    AND Args Like '%" + this.ID.ToString() + "%'";
                DbUtils.RunCommand(sql);
            }
            else
            {
                SalarySyncJob job = new SalarySyncJob();
                job.AffairID = this.ID;
                job.SynObjID = redeploy.EM_ID;
                job.Language = this.CurrentLanguage;
                job.OpType = AffairOperationType.Redepl;
                job.StartTime = DateTime.Now;
                job.SyncType = SalarySyncType.AllSync;

                SynchronizeSalaryAffair salarySync = new SynchronizeSalaryAffair();
                salarySync.AddSalaryJobAfterAffair(job);
            }

            // 记录撤消日志
            this.RecordWithdrawLog();

            //记录个人历史
            Guid USER_ID = redeploy.EM_ID;
            // The history entry is keyed by the employee's ID card number, read from a freshly
            // loaded Employee.
            Employee emp = new Employee(USER_ID);
            string IDCardID = emp.IDCardID;
            HistoryControl history = new HistoryControl();
            history.RecordEmp(USER_ID, IDCardID, new Guid("BEBD7B2D-66FB-485E-B0E2-DC977523E356"), this.operatorId);

            // A second lookup via Employee.GetEmployee supplies the name and code for the log
            // message.
            Employee employee = Employee.GetEmployee(redeploy.EM_ID);
            LogProxy.Info("HRC00029", string.Format(HRResource.GetResource("异动撤销：{0}({1})", "009004054765"), employee.Name, employee.Code));
        }

        /// <summary>
        /// Undoes a record that never took effect, so no employee fields are rewritten. The info
        /// log is written before any change is made.
        /// </summary>
        public override void WithdrawUnEfficentRecord()
        {
            //取异动单据
            Redeploy redeploy;
            redeploy = new Redeploy(this.ID);
            this.operatorId = CurrentUser.Owner.ID;
            Employee emp = Employee.GetEmployee(redeploy.EM_ID);
            LogProxy.Info("HRC00029", string.Format(HRResource.GetResource("异动撤销：{0}({1})", "009004054765"), emp.Name, emp.Code));


            #region 删除工作流
            DeletedWFInfo(redeploy.ProcessInsID.ToString());
            #endregion

            //更改新旧职位历史信息
            UpdatePositionInfo(redeploy.A_PositionID, redeploy.EM_ID, "redployInInNumberOwner", "redployInOwner");
            // A_PositionID is paired with the redployIn keys and B_PositionID with the redployOut
            // keys; the same EM_ID is passed for both.
            UpdatePositionInfo(redeploy.B_PositionID, redeploy.EM_ID, "redployOutInNumberOwner", "redployOutOwner");

            //更改异动单状态
            UpdateRecordStatus(this.ID, "Wf_Biz_RedployInfo");

            // Unlike the effective path, this delete runs without first checking whether a
            // matching job exists.
            string strSql = @"DELETE FROM HRMS_JobSchedulers
                    WHERE TaskName = 'Kingdee.ERP.HRMS.Base.Workflow.RedeployHandler,WorkflowBF'
                    AND Args Like '%{0}%'";
            DbUtils.RunCommand(string.Format(strSql, this.ID.ToString()));

            #region 删除人事信息项
            //根据业务id删除信息项
            DeletePaItemDatabyAffairID(this.ID);
            #endregion


            //记录撤消日志
            this.RecordWithdrawLog();
        }

        /// <summary>
        /// Returns at most one row: the employee's latest redeployment by RedployDate, then
        /// ApproveDate, with status 0 or 1 and two excluded types. Dates use CONVERT style 21 cut
        /// to char(10), giving yyyy-mm-dd. Because rt.ID &lt;&gt; ... is not true for NULL, records
        /// with no matching type row are dropped despite the LEFT JOIN.
        /// </summary>
        public override DataTable GetEmpLastRecord(Guid em_id)
        {
            string strSql = "";

            //获取职员最后一条异动记录信息
            strSql = @"SELECT TOP 1 ri.ID,ri.IsValidStatus,ri.EM_ID,hm.Code,ri.EmployeeName,ri.B_OrgUnitName,
				ri.B_PositionName,ri.B_JobLevelName,ri.B_TitleName,
				ri.B_JobGradeName,ri.B_JobName,ri.FB_PositionPropertyName,
				ri.B_Salary,ri.A_OrgUnitName,ri.A_PositionName,ri.A_JobLevelName,
				ri.A_JobGradeName,ri.A_TitleName,ri.A_Salary,ri.RedployType as RedeployType,
				ri.FA_PositionPropertyName,ri.A_JobName,
				CONVERT(char(10),ri.RedployDate,21) as RedeployDate,
				CONVERT(char(10),ri.ApplicationDate,21) as ApplicateDate,
				CONVERT(char(10),ri.ApproveDate,21) as ApproveDate,ri.Reason,
				'Status'= Case When ri.IsValidStatus=1 Then '" + HRResource.GetResource("已生效", "009004025549") + @"' When ri.IsValidStatus=0 Then '" + HRResource.GetResource("未生效", "009004025550") + @"'
				END,
				CONVERT(char(10),ri.A_EnterCompanyDate,21) as EnterCompDate,
				CONVERT(char(10),ri.A_EnterDepartmentDate,21) as EnterDeptDate
				FROM Wf_Biz_RedployInfo ri
				LEFT JOIN HM_Employees hm on ri.EM_ID=hm.EM_ID
				LEFT JOIN HM_EM_WorkInfo hw ON ri.EM_ID=hw.EM_ID
				LEFT JOIN WF_Biz_RedeployType rt ON ri.RedeployID=rt.ID  
				Where ri.EM_ID=? AND (ri.IsValidStatus=0 OR ri.IsValidStatus=1) AND
				rt.ID <>'F0C37EF2-52E8-43F8-91D9-6628F3BD05EC'/*职位移动*/ AND rt.ID <>'A4CBE662-16B9-4137-9FB5-55A24D63BCC0'/*组织单元移动*/
				ORDER BY ri.RedployDate desc,ri.ApproveDate desc
				";

            DataTable data;

            // The single positional ? is bound to em_id.
            DbUtils.RunSelectCommand(strSql, out data, DbUtils.MakeGuidInParam("", em_id));

            return data;
        }

        /// <summary>
        /// Lists the employee's pending records (status 0) across nine affair tables. The Type
        /// column marks the source table; there is no code 4. UNION removes duplicate rows, so two
        /// pending records in one table with the same name collapse into one.
        /// </summary>
        public override DataTable GetOtherStatusOfWorkflowByEmpId(Guid em_id)
        {
            string strSql =
                @"select IsValidStatus,'1' As Type,EmployeeName
								from Wf_biz_DimissionInfo where EM_ID = ? And IsValidStatus = 0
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

            // OleDb binds parameters by position, so this count must equal the nine ? placeholders
            // in the query.
            IDbDataParameter[] parameters = new IDbDataParameter[9];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = DbUtils.MakeGuidInParam("", em_id);
            }

            DataTable data;

            DbUtils.RunSelectCommand(strSql, out data, parameters);

            return data;
        }

        #region Public Method

        #region 事务处理

        /// <summary>
        /// Runs the chosen withdraw method through RunInTransaction, so its database steps share
        /// one transaction.
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransaction run = new RunInTransaction();
            RunInTransactionDelegate de;
            if (this.ValidStatus == 1)  //生效记录撤消
            {
                de = new RunInTransactionDelegate(this.WithdrawEfficentRecord);
            }
            else //未生效记录撤消
            {
                de = new RunInTransactionDelegate(this.WithdrawUnEfficentRecord);
            }
            run.Run(de);
            run.Dispose();
        }

        #endregion

        #endregion

        #region Private Method

        /// <summary>
        /// Any exception from creating the client or deleting the instance is discarded silently.
        /// </summary>
        private void DeletedWFInfo(string processId)
        {
            try
            {
                WfClientManager wf = new WfClientManager();
                wf.Client.DeleteProcessInstance(processId);
            }
            catch { }

        }

        /// <summary>
        /// 记录撤消日志
        /// </summary>
        private void RecordWithdrawLog()
        {
            // Uses the Reason given by the caller and the operatorId set by the withdraw method
            // that calls this.
            HistoryControl history = new HistoryControl();
            history.RecordWithdrawLog(this.ID, this.OperatorType, this.Reason, operatorId);
        }

        #endregion

    }
}
