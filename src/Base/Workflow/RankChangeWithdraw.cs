/*
 * Reverses a rank-change request. The Guid constructor loads the request row, and SaveWithTrans
 * picks the effective or non-effective path from the row's status and runs that path in one
 * transaction. Both paths delete the workflow process instance, undo the change through
 * RankChangeWithdrawDB, and write a withdraw log with ID, OperatorType, Reason and the operator.
 * The effective path also records employee history. Every step reads row 0 of the loaded table, so
 * the Guid constructor must be used and the request must exist before any withdraw call.
 */
using System;
using System.Web;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using  Kingdee.K3.HR.Common.Log;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class RankChangeWithdraw : WithdrawBase
	{
		/// <summary>
		/// Filled only by the Guid constructor. After the parameterless constructor it stays null,
		/// and every withdraw path then fails on Rows[0].
		/// </summary>
		private DataTable _dtRankChangeInfo = null;
		private Guid _id;
		private Guid _operatorId;
		private string _reason;

		/// <summary>
		/// 删除任务
		/// </summary>
		/// <param name="processId">任务ID</param>
		private void DeletedWFInfo(string processId)
		{
			// Any exception from the workflow client is swallowed, so the withdraw continues even
			// when the process instance could not be deleted.
			try
			{
				Kingdee.Erp.Base.Workflow.Client.WfClientManager Wfc = new Kingdee.Erp.Base.Workflow.Client.WfClientManager();

				Wfc.Client.DeleteProcessInstance(processId);
			}
			catch
			{ 
			}
		}

		/// <summary>
		/// 单据ID
		/// </summary>
		public Guid ID
		{
			set { _id = value; }
			get { return _id; }
		}
		

		/// <summary>
		/// 操作原因
		/// </summary>
		public string Reason
		{
			set { _reason = value; }
			get { return _reason; }
		}

		/// <summary>
		/// 操作类型
		/// </summary>
		public Guid OperatorType
		{
			get
			{
				return new Guid("C0E2F389-CEE2-4A9D-808C-39DE37F1DD08");
			}
		}

		public RankChangeWithdraw()
		{

		}

		public RankChangeWithdraw(Guid id)
		{
			this.ID = id;
			_dtRankChangeInfo = RankChangeHandler.GetRankChangeInfo(id);
		}

		/// <summary>
		/// 撤销已生效记录
		/// </summary>
		public override void WithdrawEfficentRecord()
		{
			// Set here before RecordWithdrawLog and RecordEmp below, because both of them read it.
			_operatorId = CurrentUser.Owner.ID;
			DeletedWFInfo(_dtRankChangeInfo.Rows[0]["FProcessInsID"].ToString());
			RankChangeWithdrawDB rankChangeWithdraw = new RankChangeWithdrawDB();
			Guid empId = (Guid)_dtRankChangeInfo.Rows[0]["EM_ID"];
			Guid id = Guid.Empty;
			// A DBNull or empty old level leaves id as Guid.Empty, and that is the value
			// UndoRankChange receives when no previous level was stored.
			if (_dtRankChangeInfo.Rows[0]["FOldJobLevelID"] != System.DBNull.Value && _dtRankChangeInfo.Rows[0]["FOldJobLevelID"].ToString() != "")
			{
				id = (Guid)_dtRankChangeInfo.Rows[0]["FOldJobLevelID"];
			}
			rankChangeWithdraw.UndoRankChange((Guid)_dtRankChangeInfo.Rows[0]["ID"], empId, id);
			RecordWithdrawLog();
			Employee emp = new Employee(empId);
			string empid = emp.IDCardID;
			HistoryControl historyControl = new HistoryControl();
			historyControl.RecordEmp(empId, empid, new Guid("BEBD7B2D-66FB-485E-B0E2-DC977523E356"), _operatorId);
			Employee empWithdraw = Employee.GetEmployee(empId);
			LogProxy.Info("HRC00033", string.Format(HRResource.GetResource("职级变动撤销：{0}({1})", "009004054767"), empWithdraw.Name, empWithdraw.Code));
		}

		/// <summary>
		/// 撤销未生效记录
		/// </summary>
		public override void WithdrawUnEfficentRecord()
		{
			_operatorId = CurrentUser.Owner.ID;
			Employee empWithdraw = Employee.GetEmployee((Guid)_dtRankChangeInfo.Rows[0]["EM_ID"]);
			LogProxy.Info("HRC00033", string.Format(HRResource.GetResource("职级变动撤销：{0}({1})", "009004054767"), empWithdraw.Name, empWithdraw.Code));
			DeletedWFInfo(_dtRankChangeInfo.Rows[0]["FProcessInsID"].ToString());
			RankChangeWithdrawDB rankChangeWithdraw = new RankChangeWithdrawDB();
			rankChangeWithdraw.UndoRankChange((Guid)_dtRankChangeInfo.Rows[0]["ID"]);
			// FvalidDate is cast directly, so a DBNull valid date throws InvalidCastException at
			// this step.
			rankChangeWithdraw.DeleteJob((Guid)_dtRankChangeInfo.Rows[0]["EM_ID"], (DateTime)_dtRankChangeInfo.Rows[0]["FvalidDate"]);
			RecordWithdrawLog();
		}

		/// <summary>
		/// 查找员工在各类流程单据中未生效的状态
		/// </summary>
		/// <param name="em_id">员工ID</param>
		/// <returns></returns>
		public override DataTable GetOtherStatusOfWorkflowByEmpId(Guid em_id)
		{
			// Each branch tags its source table with a Type code from '1' to '10', with no '8',
			// and keeps only rows whose IsValidStatus is 0.
			string sql = @"select IsValidStatus,'1' As Type,EmployeeName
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
							select IsValidStatus,'9' As Type,EmployeeName
								from Wf_biz_InActiveServiceInfo	where EM_ID=? And IsValidStatus=0					
							union
							select IsValidStatus,'10' As Type,EmployeeName
								from Wf_biz_ReEngageInfo Where EM_ID=? And IsValidStatus=0
						";
			// Every ? placeholder becomes the quoted employee Guid, so all nine branches filter on
			// the same employee. UNION then drops duplicate rows.
			sql = sql.Replace("?", "'" + em_id.ToString() + "'");
			DataTable dt;
			DbUtils.RunSelectCommand(sql, out dt);
			return dt;
		}

		/// <summary>
		/// 在事务处理中保存
		/// </summary>
		public void SaveWithTrans()
		{
			RunInTransaction tran = new RunInTransaction();
			RunInTransactionDelegate transDelegate;
			// Status 1 selects the effective-record path, and DBNull or any other value selects
			// the non-effective one. The cast requires the column to hold an int.
			if (_dtRankChangeInfo.Rows[0]["Fisvalidstatus"] != System.DBNull.Value && (int)_dtRankChangeInfo.Rows[0]["Fisvalidstatus"] == 1)
			{
				transDelegate = new RunInTransactionDelegate(this.WithdrawEfficentRecord);
			}
			else
			{
				transDelegate = new RunInTransactionDelegate(this.WithdrawUnEfficentRecord);
			}
			tran.Run(transDelegate);
			tran.Dispose();
			tran = null;
		}

		public override DataTable GetEmpLastRecord(Guid em_id)
		{
			// Always returns a table with no columns and no rows.
			return new System.Data.DataTable();
		}

		private void RecordWithdrawLog()
		{
			HistoryControl historyControl = new HistoryControl();
			historyControl.RecordWithdrawLog(ID, OperatorType, Reason, _operatorId);
		}
	}
}
