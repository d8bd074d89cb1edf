/*
 * Undoes a probation-confirmation case identified by its ID. The constructor loads the case row
 * once. SaveWithTrans picks the efficient or non-efficient undo path from the row's Type_ value
 * and runs it through a transaction wrapper. Both paths delete the workflow instance, reverse the
 * records through IndueWithdrawDB, and write the withdraw log and an audit log entry. Reason is
 * read by RecordWithdrawLog, so it should be set before saving.
 */
using System;
using System.Data;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.OrganizationSystem;
using Kingdee.ERP.HRMS.BusinessFacade.RankAndPaySystem;
using Kingdee.ERP.HRMS.Common;
using Hireing.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow ///concrete component 
{
    /// <summary>
    /// 转正撤销
    /// </summary>
    public class IndueWithdraw : WithdrawBase
    {
        /// <summary>
        /// Row 0 of this table is the case. The undo steps read its ID, EM_ID, ProcessInsID, Type_,
        /// JobLevelID and indueDate columns.
        /// </summary>
        private DataTable _dtIndueInfo;
        /// <summary>
        /// _operatorId is filled from the current user in both withdraw paths and passed to the
        /// history and withdraw logs.
        /// </summary>
        private Guid _id, _operatorId;
        private string _reason;

        /// <summary>
        /// Any exception from the workflow client is swallowed, so the record rollback still runs
        /// when deleting the instance fails.
        /// </summary>
        private void DeletedWFInfo(string processId)
        {
            try
            {
                //人事发送的任何异步工作流都加有处理代号,当从人事中调用撤销工作流时必须撤销:
                //1.异步发送的工作流通知
                //2.成功发送的工作流办理信息
                //3.失败发送的工作流办理信息
                WfClientManager clientManager = new WfClientManager();
                clientManager.Client.DeleteProcessInstance(processId);
            }
            catch
            {
            }
        }

        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        /// <summary>
        /// 获取操作类型
        /// </summary>
        public Guid OperatorType
        {
            get
            {
                return new Guid("4F74982F-5D93-4E74-A5C2-140348F0FEAD");
            }
        }

        public IndueWithdraw()
        {
            // Constructor
        }

        public IndueWithdraw(Guid id)
        {
            ID = id;
            // Only this constructor loads the case row that the withdraw methods and SaveWithTrans
            // read.
            _dtIndueInfo = Kingdee.ERP.HRMS.Base.Workflow.EmployInDueHandler.GetIndueInfo(id);
        }

        /// <summary>
        /// 撤销有效记录业务
        /// </summary>
        public override void WithdrawEfficentRecord()
        {
            // Set first so the withdraw log and history entry below both carry the acting user's
            // owner ID. A request with no current user fails here, before anything changes.
            _operatorId = CurrentUser.Owner.ID;

            DeletedWFInfo(_dtIndueInfo.Rows[0]["ProcessInsID"].ToString());


            //1.只删除转正记录，
            //2.把职员表中的状态改为“试用”，
            //3.职务职级不用改（职务和职级根据任职信息来更新的）
            //4任职记录表的计数信息修改
            //5.转正撤销时把序列撤销到转正之前的那个序列
            //6.若有序列对应的序列，则把序列撤销到和序列对应的序列的转正之前的那个序列
            IndueWithdrawDB indueWithdrawDB = new IndueWithdrawDB();
            Guid jobLevelID = Guid.Empty;
            Guid EmID = (Guid)_dtIndueInfo.Rows[0]["EM_ID"];
            // A missing job level is passed on as Guid.Empty.
            if (_dtIndueInfo.Rows[0]["JobLevelID"] != DBNull.Value)
            {
                jobLevelID = (Guid)_dtIndueInfo.Rows[0]["JobLevelID"];
            }
            indueWithdrawDB.UndoIndue((Guid)_dtIndueInfo.Rows[0]["ID"], EmID, jobLevelID);

            //转正撤销成功
            RecordWithdrawLog();

            //在组织单元管理员日历上记录
            Employee emp = new Employee((Guid)_dtIndueInfo.Rows[0]["EM_ID"]);
            //000002-为转正撤消         
            string resource = emp.IDCardID;
            HistoryControl control = new HistoryControl();
            control.RecordEmp(EmID
                , resource
                , new Guid("BEBD7B2D-66FB-485E-B0E2-DC977523E356"), _operatorId);

            //写入写日志
            Employee emp1 = Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetEmployee((Guid)_dtIndueInfo.Rows[0]["EM_ID"]);
            // The audit text names the employee by Name and Code under log code HRC00032, the same
            // code the other undo path uses.
            LogProxy.Info("HRC00032", string.Format(HRResource.GetResource("转正撤销：{0}({1})", "009004054763"), emp1.Name, emp1.Code));
        }

        /// <summary>
        /// 撤销无效记录业务
        /// </summary>
        public override void WithdrawUnEfficentRecord()
        {
            _operatorId = CurrentUser.Owner.ID;
            DeletedWFInfo(_dtIndueInfo.Rows[0]["ProcessInsID"].ToString());

            //删除试用记录
            //删除转正记录
            //删除对应任职记录
            IndueWithdrawDB indueWithdrawDB = new IndueWithdrawDB();
            // Here UndoIndue gets only the case ID, and DeleteJob is called with the employee and
            // the case's indueDate value.
            indueWithdrawDB.UndoIndue((Guid)_dtIndueInfo.Rows[0]["ID"]);
            indueWithdrawDB.DeleteJob((Guid)_dtIndueInfo.Rows[0]["EM_ID"], (DateTime)_dtIndueInfo.Rows[0]["indueDate"]);

            //转正撤销成功
            RecordWithdrawLog();

            //写入写日志
            Employee emp = Employee.GetEmployee((Guid)_dtIndueInfo.Rows[0]["EM_ID"]);
            LogProxy.Info("HRC00032", string.Format(HRResource.GetResource("转正撤销：{0}({1})", "009004054763"), emp.Name, emp.Code));

        }

        /// <summary>
        /// 返回该职员流程的除状态外的所有流程，以便出现提示
        /// </summary>
        public override DataTable GetOtherStatusOfWorkflowByEmpId(Guid em_id)
        {
            string strSql = "";
            // Lists pending cases (status 0) from the same ten tables, with the same Type codes
            // '1' to '10' as GetEmpOperationAfterTime, so a caller can warn about open workflows
            // for the employee.
            strSql = @"select IsValidStatus,'1' As Type,EmployeeName
								from Wf_biz_DimissionInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus ,'2' As Type,EmployeeName
								from Wf_biz_FireInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus,'3' As Type,EmployeeName
								from Wf_biz_InUnActivatedServiceInfo where EM_ID = ? And IsValidStatus = 0
							union
							select IsValidStatus,'4' As Type,EmployeeName
								from Wf_biz_RedployInfo where EM_ID = ? And IsValidStatus = 0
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
            // Every ? is replaced by the quoted employee GUID, so the statement runs without bound
            // parameters.
            strSql = strSql.Replace("?", "'" + em_id.ToString() + "'");
            DataTable dtSource;
            DbUtils.RunSelectCommand(strSql, out dtSource);
            return dtSource;
        }

        /// <summary>
        /// 保存并调用
        /// </summary>
        public void SaveWithTrans()
        {
            RunInTransactionDelegate theRunInTransaction;
            RunInTransaction transactionRun = new RunInTransaction();
            // Type_ is read as a byte. A NULL or any value other than InDueType.Efficient takes
            // the non-efficient path.
            if (_dtIndueInfo.Rows[0]["Type_"] != DBNull.Value && (byte)_dtIndueInfo.Rows[0]["Type_"] == (int)InDueType.Efficient)
            {
                theRunInTransaction = new RunInTransactionDelegate(WithdrawEfficentRecord);
            }
            else
            {
                theRunInTransaction = new RunInTransactionDelegate(WithdrawUnEfficentRecord);
            }
            // Run executes the chosen undo method through the delegate so its database steps share
            // one transaction; the wrapper is disposed afterwards.
            transactionRun.Run(theRunInTransaction);
            transactionRun.Dispose();
            transactionRun = null;
        }

        public override DataTable GetEmpLastRecord(Guid em_id)
        {
            // Always returns an empty table with no columns for this case type.
            return new DataTable();
        }

        #region function
        /// <summary>
        /// 写转正撤销日志
        /// </summary>
        private void RecordWithdrawLog()
        {
            HistoryControl hc = new HistoryControl();
            // Logs against this case ID with the fixed OperatorType, the caller-set Reason and
            // _operatorId.
            hc.RecordWithdrawLog(ID, OperatorType, Reason, _operatorId);
        }
        #endregion



    }
}
