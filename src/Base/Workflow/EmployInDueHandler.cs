/*
 * Runs the workflow that confirms a probationary employee as regular staff. DoCheckData validates
 * a submission. The Handle overloads and TempSaveData each delete and then re-insert the
 * Wf_biz_EmployeeIndueInfo row for the process instance, and the Handle overloads also write the
 * employee's IndueDate and schedule a JobEntry for the form's confirmation date. When that job
 * runs, Execute wraps SaveWithTrans in a transaction: it reads back the comma-separated argument
 * string from MakeJobEntryArgs, calls Employee.InDue, may change the job level, flags the stored
 * row, and queues a salary sync and a history record. Argument positions written by
 * MakeJobEntryArgs must stay in step with the indexes read by GetStringFromArgs.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.Org;
using Kingdee.ERP.HRMS.BusinessFacade.SysUserManageSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.DataUtils;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Exceptions;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// Handler registered under index 2 whose workflow callbacks drive submission checks,
	/// notifications and persistence. As an IScheduledJob the same type also receives the deferred
	/// confirmation job, because GetJobEntry passes this.GetType() to the JobEntry it builds.
	/// </summary>
	public class EmployInDueHandler : DefaultHandler, IScheduledJob
	{
		private static readonly int INDEX = 2;

		public EmployInDueHandler()
			: base()
		{
		}

		#region 追加自定义的方法和成员变量...
		public override IBizInfoHandler NewInstance
		{
			get { return new EmployInDueHandler(); }
		}

		public override int Index
		{
			get { return INDEX; }
		}

		public override string Name
		{
			get { return HRResource.GetResource("转正业务处理", "009004025654"); }

		}

		public override string TableName
		{
			get
			{
				return "Wf_biz_EmployeeIndueInfo";
			}
		}

		/// <summary>
		/// The three listed items (level after confirmation, level change type, salary sync date)
		/// are optional on the form, so they are reported as not needed. Every other key data name
		/// is treated as required, and the single-argument overload below applies the same list.
		/// </summary>
		public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
		{
			switch (keyData.Name)
			{
				case "转正后职级":
					return false;
				case "职级变动类型":
					return false;
				case "同步工资生效日期":
					return false;
			}
			return true;
		}

		/// <summary>
		/// 判断关键数据项是否为业务所需
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		public override bool IsNeededKeyData(ProcessFormKeyData keyData)
		{
			switch (keyData.Name)
			{
				case "转正后职级":
					return false;
				case "职级变动类型":
					return false;
				case "同步工资生效日期":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Called from DoAfterProcessComplate once the process is approved. The job is scheduled
		/// first, so an exception while building its arguments stops the method before any business
		/// data is deleted. The row for the instance is then replaced, and the employee's IndueDate
		/// is written.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data)
		{
			Guid id = processIns.Id;
			SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, id));
			//删除业务数据
			DeleteBusinissData(id);
			// The 21 values passed below fill these ? placeholders in order, so the parameter list
			// must follow this exact column order.
			string sql = @"
		INSERT INTO Wf_biz_EmployeeIndueInfo
      (ID, EM_ID, EmployeeName,  PositionID, PositionName,DepartmentID, DeptName, 
		EntryDate, IndueDate, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
		ApplicationDate, ApproveDate,FJobLevelIDAfterIndue,FJobLevelNameAfterIndue,
		FJobLevelChangeCategoryID,FJobLevelChangeCategoryName,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)
				";
			Process workflowProcessIns = processIns.Definition;
			ProcessFormKeyData empname = GetKeyData(workflowProcessIns, "员工姓名");
			ProcessFormKeyData positionname = GetKeyData(workflowProcessIns, "职位");
			ProcessFormKeyData departname = GetKeyData(workflowProcessIns, "试用部门");
			ProcessFormKeyData jobLevelForRegular = GetKeyData(workflowProcessIns, "转正后职级");
			ProcessFormKeyData updateChangeType = GetKeyData(workflowProcessIns, "职级变动类型");
			Position position = Position.GetPosition(data.GetID(positionname));
			// A position without a job stores Guid.Empty and a null name in JobID/JobName. The
			// employee's current job level gets the same fallback for JobLevelID/JobLevelName.
			Job job = position.Job;

            Employee employee = Employee.GetEmployee(data.GetID(empname));
			// JobLevelID/JobLevelName keep the level held before confirmation, while the form's
			// 转正后职级 goes into the FJobLevel...AfterIndue columns.
			JobLevel joblevel = employee.WorkInfo.JobLevel;
			// Parsed once and reused for the IndueDate column and the HM_Em_WorkInfo update. A
			// missing or unparsable date throws here, after the delete but before the insert.
			DateTime indueTime = DateTime.Parse(data.GetString(GetKeyData(workflowProcessIns, "转正时间")));

            // ApplicationDate is the instance's creation time, ApproveDate is the moment this
            // runs, and the row ID equals the process instance ID.
            DbHelper.RunCommand(CommandType.Text, sql,
                  DbUtils.MakeGuidInParam("Id", id),
					DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empname)),
					DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empname), 50),
					DbUtils.MakeGuidInParam("PositionID", data.GetID(positionname)),
					DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionname), 50),
					DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(departname)),
					DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(departname), 50),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(workflowProcessIns, "试用开始时间")))),
					DbUtils.MakeDateTimeInParam("BeginTime", indueTime),
					DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
					DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50),
					DbUtils.MakeGuidInParam("JobID", joblevel != null ? joblevel.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", joblevel != null ? joblevel.Name : null, 50),
					DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
					DbUtils.MakeGuidInParam("JobLevelAfterID", data.GetID(jobLevelForRegular)),
					DbUtils.MakeNVarCharInParam("JobLevelAfterIDName", data.GetString(jobLevelForRegular), 50),
					DbUtils.MakeGuidInParam("JobLevelChangeID", data.GetID(updateChangeType)),
					DbUtils.MakeNVarCharInParam("JobLevelChangeName", data.GetString(updateChangeType), 50),
					 DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "转正时间"))
				);

			// Only the date is written on the employee's work-info row here; the type change
			// itself is left to the scheduled job through Employee.InDue.
			string updateEmpSql = "update HM_Em_WorkInfo set IndueDate = ? where EM_ID= ?";
			DbUtils.RunCommand(updateEmpSql
				, DbUtils.MakeDateTimeInParam("BeginTime", indueTime)
				, DbUtils.MakeGuidInParam("BeginTime", data.GetID(empname)));

            #region HRC00014
            Guid empID = data.GetID(empname);
            // The employee is loaded again only to supply name and code for the audit log entry.
            Employee e = Employee.GetEmployee(empID);            
            LogProxy.Info("HRC00014", string.Format(HRResource.GetResource("申请转正：{0}({1})", "009004054762"), e.Name, e.Code));
            #endregion
		}

		/// <summary>
		/// Draft save that writes the same row as Handle, but keyed by pId, with no job scheduled
		/// and no change to HM_Em_WorkInfo.
		/// </summary>
		public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
		{
			//删除业务数据
			DeleteBusinissData(processIns.Id);
			string sql = @"
		INSERT INTO Wf_biz_EmployeeIndueInfo
      (ID, EM_ID, EmployeeName,  PositionID, PositionName,DepartmentID, DeptName, 
		EntryDate, IndueDate, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
		ApplicationDate, ApproveDate,FJobLevelIDAfterIndue,FJobLevelNameAfterIndue,
		FJobLevelChangeCategoryID,FJobLevelChangeCategoryName,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)
				";
			ProcessFormKeyData empname = GetKeyData(processIns.ProcessId, "员工姓名");
			ProcessFormKeyData positionname = GetKeyData(processIns.ProcessId, "职位");
			ProcessFormKeyData departname = GetKeyData(processIns.ProcessId, "试用部门");
			ProcessFormKeyData jobLevelForRegular = GetKeyData(processIns.ProcessId, "转正后职级");
			ProcessFormKeyData updateChangeType = GetKeyData(processIns.ProcessId, "职级变动类型");
			Guid jobLevelPostForRegularID = Guid.Empty;
			String jobLevelNameAfterIndue = null;
			// The optional key data may not exist on this process. Their ID and name then stay
			// Guid.Empty and null instead of being read from data.
			if (jobLevelForRegular != null)
			{
				jobLevelPostForRegularID = data.GetID(jobLevelForRegular);
				jobLevelNameAfterIndue = data.GetString(jobLevelForRegular);
			}
			Guid jobLevelChangeType = Guid.Empty;
			String jobLevelChangeName = null;
			if (updateChangeType != null)
			{
				jobLevelChangeType = data.GetID(updateChangeType);
				jobLevelChangeName = data.GetString(updateChangeType);
			}
			Position position = Position.GetPosition(data.GetID(positionname));
			Job job = position.Job;

			Employee employee = Employee.GetEmployee(data.GetID(empname));
			JobLevel joblevel = employee.WorkInfo.JobLevel;
			// DateTime.Now is only an initial value. Any parse failure below is rethrown as a
			// localized prompt naming the 转正时间 field, so a draft cannot be saved without a
			// confirmation date.
			DateTime indueTime = DateTime.Now;
			try
			{
				indueTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "转正时间")));
			}
			catch
			{
				throw new Exception(HRResource.GetResource("请输入信息:", "009004025630") + "转正时间");
			}
			// These inherited fields are set only in TempSaveData within this class.
			m_employeeName = data.GetString(empname);
			m_employeeUnitName = data.GetString(departname);
			m_employeePositionName = data.GetString(positionname);

			DbHelper.RunCommand(CommandType.Text, sql,
				  DbUtils.MakeGuidInParam("Id", pId),
					DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empname)),
					DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empname), 50),
					DbUtils.MakeGuidInParam("PositionID", data.GetID(positionname)),
					DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionname), 50),
					DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(departname)),
					DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(departname), 50),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "试用开始时间")))),
					DbUtils.MakeDateTimeInParam("BeginTime", indueTime),
					DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
					DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50),
					DbUtils.MakeGuidInParam("JobID", joblevel != null ? joblevel.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", joblevel != null ? joblevel.Name : null, 50),
					DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
					DbUtils.MakeGuidInParam("JobLevelAfterID", jobLevelPostForRegularID),
					DbUtils.MakeNVarCharInParam("JobLevelAfterIDName", jobLevelNameAfterIndue, 50),
					DbUtils.MakeGuidInParam("JobLevelChangeID", jobLevelChangeType),
					DbUtils.MakeNVarCharInParam("JobLevelChangeName", jobLevelChangeName, 50),
					 DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "转正时间"))
					);
			// Custom field values are saved under the same pId as the business row.
			SaveUserField(pId, processIns.ProcessId, data);
		}

		/// <summary>
		/// Here the caller supplies the row ID. pId is both the inserted ID and the job's workid,
		/// so the scheduled job can later flag this exact row through its 事务ID argument. Missing
		/// optional key data fall back to Guid.Empty and an empty string.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
		{
			SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));
			//删除业务数据
			DeleteBusinissData(processIns.Id);
			string sql = @"
		INSERT INTO Wf_biz_EmployeeIndueInfo
      (ID, EM_ID, EmployeeName,  PositionID, PositionName,DepartmentID, DeptName, 
		EntryDate, IndueDate, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
		ApplicationDate, ApproveDate,FJobLevelIDAfterIndue,FJobLevelNameAfterIndue,
		FJobLevelChangeCategoryID,FJobLevelChangeCategoryName,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)
				";
			ProcessFormKeyData empname = GetKeyData(processIns.ProcessId, "员工姓名");
			ProcessFormKeyData positionname = GetKeyData(processIns.ProcessId, "职位");
			ProcessFormKeyData departname = GetKeyData(processIns.ProcessId, "试用部门");
			ProcessFormKeyData jobLevelForRegular = GetKeyData(processIns.ProcessId, "转正后职级");
			ProcessFormKeyData updateChangeType = GetKeyData(processIns.ProcessId, "职级变动类型");

			Position position = Position.GetPosition(data.GetID(positionname));
			Job job = position.Job;

			Employee employee = Employee.GetEmployee(data.GetID(empname));
			JobLevel joblevel = employee.WorkInfo.JobLevel;
			DateTime indueTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "转正时间")));
            DbHelper.RunCommand(CommandType.Text, sql,
                  DbUtils.MakeGuidInParam("Id", pId),
					DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empname)),
					DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empname), 50),
					DbUtils.MakeGuidInParam("PositionID", data.GetID(positionname)),
					DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionname), 50),
					DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(departname)),
					DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(departname), 50),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "试用开始时间")))),
					DbUtils.MakeDateTimeInParam("BeginTime", indueTime),
					DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
					DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50),
					DbUtils.MakeGuidInParam("JobID", joblevel != null ? joblevel.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", joblevel != null ? joblevel.Name : null, 50),
					DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
					DbUtils.MakeGuidInParam("JobLevelAfterID", jobLevelForRegular != null ? data.GetID(jobLevelForRegular) : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobLevelAfterIDName", jobLevelForRegular != null ? data.GetString(jobLevelForRegular) : "", 50),
					DbUtils.MakeGuidInParam("JobLevelChangeID", updateChangeType != null ? data.GetID(updateChangeType) : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobLevelChangeName", updateChangeType != null ? data.GetString(updateChangeType) : "", 50),
					DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "转正时间"))
					);
			sql = "update HM_Em_WorkInfo set IndueDate = ? where EM_ID= ?"; 
            // Same update as in the other Handle overloads: the form's confirmation date goes onto
            // the employee's work-info row, matched by employee ID.
            DbUtils.RunCommand(sql, DbUtils.MakeDateTimeInParam("BeginTime", indueTime), DbUtils.MakeGuidInParam("BeginTime", data.GetID(empname)));
			SaveUserField(pId, processIns.ProcessId, data);
			SaveRefEmpInfo(employee.ID, processIns.ProcessId,processIns.Id, data);

            #region HRC00014
            Guid empID = data.GetID(empname);
            Employee e = Employee.GetEmployee(empID);            
            LogProxy.Info("HRC00014", string.Format(HRResource.GetResource("申请转正：{0}({1})", "009004054762"), e.Name, e.Code));
            #endregion
		}

		/// <summary>
		/// Same steps as the two-argument Handle, except that the operator written into the job
		/// arguments is resolved from userAccount instead of the current user. The row ID and the
		/// job's affair ID are both the process instance ID.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
		{
			Guid id = processIns.Id;
			SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, id));
			//删除业务数据
			DeleteBusinissData(id);
			string sql = @"
		INSERT INTO Wf_biz_EmployeeIndueInfo
      (ID, EM_ID, EmployeeName,  PositionID, PositionName,DepartmentID, DeptName, 
		EntryDate, IndueDate, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
		ApplicationDate, ApproveDate,FJobLevelIDAfterIndue,FJobLevelNameAfterIndue,
		FJobLevelChangeCategoryID,FJobLevelChangeCategoryName,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)
				";
			ProcessFormKeyData empname = GetKeyData(processIns.ProcessId, "员工姓名");
			ProcessFormKeyData positionname = GetKeyData(processIns.ProcessId, "职位");
			ProcessFormKeyData departname = GetKeyData(processIns.ProcessId, "试用部门");
			ProcessFormKeyData jobLevelForRegular = GetKeyData(processIns.ProcessId, "转正后职级");
			ProcessFormKeyData updateChangeType = GetKeyData(processIns.ProcessId, "职级变动类型");
			Position position = Position.GetPosition(data.GetID(positionname));
			Job job = position.Job;

			Employee employee = Employee.GetEmployee(data.GetID(empname));
			JobLevel joblevel = employee.WorkInfo.JobLevel;
			DateTime indueTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "转正时间")));
            DbHelper.RunCommand(CommandType.Text, sql,
                  DbUtils.MakeGuidInParam("Id", id),
					DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empname)),
					DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empname), 50),
					DbUtils.MakeGuidInParam("PositionID", data.GetID(positionname)),
					DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionname), 50),
					DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(departname)),
					DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(departname), 50),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "试用开始时间")))),
					DbUtils.MakeDateTimeInParam("BeginTime", indueTime),
					DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
					DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50),
					DbUtils.MakeGuidInParam("JobID", joblevel != null ? joblevel.ID : Guid.Empty),
					DbUtils.MakeNVarCharInParam("JobName", joblevel != null ? joblevel.Name : null, 50),
					DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
					DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
					DbUtils.MakeGuidInParam("JobLevelAfterID", data.GetID(jobLevelForRegular)),
					DbUtils.MakeNVarCharInParam("JobLevelAfterIDName", data.GetString(jobLevelForRegular), 50),
					DbUtils.MakeGuidInParam("JobLevelChangeID", data.GetID(updateChangeType)),
					DbUtils.MakeNVarCharInParam("JobLevelChangeName", data.GetString(updateChangeType), 50),
					DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "转正时间"))
					);
			sql = "update HM_Em_WorkInfo set IndueDate = ?  where EM_ID= ?";
			DbUtils.RunCommand(sql, DbUtils.MakeDateTimeInParam("BeginTime", indueTime), DbUtils.MakeGuidInParam("BeginTime", data.GetID(empname)));

            #region HRC00014
            Guid empID = data.GetID(empname);
            Employee e = Employee.GetEmployee(empID);            
            LogProxy.Info("HRC00014", string.Format(HRResource.GetResource("申请转正：{0}({1})", "009004054762"), e.Name, e.Code));
            #endregion
		}
		/// <summary>
		/// 获得流程业务对应的职员
		/// </summary>
		/// <param name="processIns"></param>
		/// <returns></returns>
		public override User GetBizObject(ProcessInstance processIns)
		{
			// The business object is the employee chosen in the 员工姓名 key data.
			return GetBizObject(processIns, "员工姓名");
		}

		#endregion

		#region IBizInfoHandler 成员
		/// <summary>
		/// 流程业务对象创建完成后发送任务
		/// </summary>
		/// <param name="processIns"></param>
		public override void DoAfterProcessInsCreated(ProcessInstance processIns)
		{
			// The approval task is sent before the base class runs its own post-creation step.
			SendTask(processIns, HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的转正申请！", "009004025659"), HRResource.GetResource("转正申请!", "009004025660"), HRResource.GetResource("查看审批", "009004025644"));
			base.DoAfterProcessInsCreated(processIns);
		}

		/// <summary>
		/// 流程实例被重启后发送任务
		/// </summary>
		/// <param name="processIns"></param>
		public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
		{
			//发送消息
			string message = HRResource.GetResource("答复: 请审批 ", "009004025645")+ GetBizObjectName(processIns) + HRResource.GetResource(" 的转正申请！", "009004025659");
			// The inherited message frame is filled with a title, the restart link and a link
			// caption. The message is sent under the NoAgree condition.
			string bodyFrame = string.Format(GetMessageFrame(), GetBizObjectName(processIns) + HRResource.GetResource("的转正申请被打回", "009004025661"), GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));
			SendMessage(processIns, message, bodyFrame, Conditions.NoAgree, default(Conditions));
		}

		/// <summary>
		/// 当流程业务对象已经定案后发送消息
		/// </summary>
		/// <param name="processIns"></param>
		public override void DoAfterProcessComplate(ProcessInstance processIns)
		{
			//发送消息

			string message = GetBizObjectName(processIns) + HRResource.GetResource(" 的转正申请已经被批准！", "009004025662");
			// The approval message goes out first. Then the two-argument Handle writes the
			// business row, sets IndueDate and schedules the confirmation job from the instance's
			// own ProcessData.
			string body = MakeMessageBody(processIns.StartActivityInstance, GetBizObjectName(processIns) + HRResource.GetResource("的转正申请已经被批准!", "009004025663"), HRResource.GetResource("查看结果", "009004025651"));
			SendMessage(processIns, message, body, Conditions.Agree, default(Conditions));
			//执行转正
			Handle(processIns, processIns.ProcessData);
		}

		/// <summary>
		/// 发送任务
		/// </summary>
		/// <param name="processIns"></param>
		public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
		{
			// Each transition to the next activity sends the same approval task as at creation.
			SendTask(processIns, HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的转正申请！", "009004025659"), HRResource.GetResource("转正申请!", "009004025660"), HRResource.GetResource("查看审批", "009004025644"));
		}
		/// <summary>
		/// 检查是否符合转正的要求
		/// </summary>
		/// <param name="processId"></param>
		/// <param name="data"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public override bool DoCheckData(Guid processId, IProcessData data, out string message)
		{
			// The checks run in order and return at the first failure with a localized message.
			// The employee must exist and must be neither Regular nor Intern, the primary position
			// must accept the change to Regular, the confirmation date must not precede the group
			// entry date, and any salary sync date must not precede the confirmation date.
			Guid empID = data.GetID(GetKeyData(processId, "员工姓名"));
			Employee employee = Employee.GetEmployee(empID);
			if (employee == null)
			{
				message = HRResource.GetResource("欲转正的不存在！", "009004025664");
				return false;
			}


			EmployeeType type = (EmployeeType)employee.WorkInfo.Type;
			if (type == EmployeeType.Regular)
			{
				message = employee.Name + HRResource.GetResource(" 已是正式职员", "009004025665");
				return false;
			}
			if (type == EmployeeType.Intern)
			{
				message = HRResource.GetResource("实习不能提转正申请!", "009004025666");
				return false;
			}


            EmployeeWorkInfo workinfo = new EmployeeWorkInfo(employee.ID);
            Position position = employee.PrimaryPosition;

            #region 判断是否引起职位超编
            // Uses the employee's primary position, not the form's 职位 item. A non-empty returned
            // string means the type change would exceed the position's headcount, and the check
            // fails.
            string checkNuminfo = Position.IsEnableToChangeEmpTypeToInPosNumType(position.ID, EmployeeType.Regular.ToString(), workinfo.Type.ToString());
            if (checkNuminfo != "")
            {
                message = HRResource.GetResource("该操作引起职员所任职位在编人数大于职位编制，操作失败！", "009004025667");
                return false;
            }
            #endregion


			// Only the first row is read. If EnterGroupDate is empty or unparsable, TryParse
			// leaves MinValue and the comparison is skipped. Example: entry on the 10th and
			// confirmation on the 5th of the same month give Compare > 0, so submission is
			// rejected.
			DataTable dt = EmployeeWorkInfo.GetWorkInfo(empID);
			
			if (dt.Rows.Count > 0)
			{//判断是否员工的转正日期在入集团日期之前

				DateTime indueTime = DateTime.Parse(data.GetString(GetKeyData(processId, "转正时间")));
				DateTime enterDate;
				DateTime.TryParse(dt.Rows[0]["EnterGroupDate"].ToString(), out enterDate);
				if (DateTime.Compare(enterDate,indueTime)>0 
					&& enterDate != DateTime.MinValue 
					&& indueTime != DateTime.MinValue)
				{
					message = string.Format(Common.HRResource.GetResource("职员[{0}]的转正日期在入集团日期:{1}之前，数据不合法，提交申请失败！", "009004025668"), employee.Name,enterDate.ToShortDateString());
					return false;
				}


			}
            // The salary sync date is optional. When the item is absent or blank the check passes;
            // when present it may equal the confirmation date but not be earlier.
            ProcessFormKeyData salaryDate = GetKeyData(processId, "同步工资生效日期");
			DateTime indueDate = DateTime.Parse(data.GetString(GetKeyData(processId, "转正时间")));
            if (salaryDate != null)
            {
                string strSalaryDateTime;
                DateTime salaryDateTime;
                strSalaryDateTime = data.GetString(salaryDate);
                if (!String.IsNullOrEmpty(strSalaryDateTime))
                {
                    salaryDateTime = DateTime.Parse(strSalaryDateTime);
					if (salaryDateTime < indueDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于转正日期！", "009004052435");
						return false;
                    }
                }
            }                      
			message = null;
			return true;
		}

		public override Guid GetProcessEmpID(Guid processID, IProcessData data)
		{
			// Returns the employee ID stored under the 员工姓名 key data.
			return data.GetID(GetKeyData(processID, "员工姓名"));
		}
		#endregion

		#region IScheduledJob 成员

		/// <summary>
		/// Entry point for the JobEntry created by GetJobEntry. All database writes in
		/// SaveWithTrans run through one RunInTransaction call, with the job as its only parameter.
		/// </summary>
		public void Execute(JobEntry job)
		{
            RunInTransaction transaction = new RunInTransaction();
            transaction.Run(new RunInTransactionWithParamsDelegate(this.SaveWithTrans), new object[] { job });
            transaction.Dispose();
		}
		#region 私有函数
		private void SaveWithTrans(params object[] paramsList)
		{
			// The argument layout is the one written by MakeJobEntryArgs: operator, employee,
			// level after, change type, salary sync date, affair ID, language, then an empty slot
			// after the trailing comma.
			JobEntry job = (JobEntry)paramsList[0];
			string empId = GetStringFromArgs(job.ArgsString, "员工姓名");
			string jobLevel = GetStringFromArgs(job.ArgsString, "转正后职级");
			string jobLevelChange = GetStringFromArgs(job.ArgsString, "职级变动类型");
			string affairID = GetStringFromArgs(job.ArgsString, "事务ID");
			// Without an employee ID the job does nothing at all, not even flagging the business
			// row.
			if (empId == null || empId == "")
			{
				return;
			}
			ArrayList empIds = new ArrayList(1);
			empIds.Add(empId);
			Employee.InDue(empIds);

			// The employee is reloaded after InDue. Its current job level and primary position are
			// captured before any level change below.
			Employee emp = Employee.GetEmployee(new Guid(empId));
			JobLevel joblevel = emp.WorkInfo.JobLevel;
			Guid positionId = emp.PrimaryPosition.ID;
            // Formatting to yyyy-MM-dd and parsing back drops the time of day, so the level entry
            // date is the job's start day at midnight.
            DateTime inDateJobLevelDate = DateTime.Parse(job.StartAtTime.ToString("yyyy-MM-dd"));

			// The in-position history entry is dated with today's date, not the scheduled start
			// date.
			DbUtils.RunStoredProcedure("SP_HR_InPositionhistoryInfo"
				, DbUtils.MakeInt32InParam("@OptType", 24)
				, DbUtils.MakeGuidInParam("@EmpID", new Guid(empId))
				, DbUtils.MakeDateTimeInParam("@AppDate", DateTime.Now.Date)
				, DbUtils.MakeGuidInParam("@EnterType", Guid.Empty));

			string language = GetStringFromArgs(job.ArgsString, "#");
            string operatorId = GetStringFromArgs(job.ArgsString, "操作人");
            Guid ta = Guid.Empty;
			// flag becomes true only when the level and change-type slots are both present, the
			// requested level differs from the current one (or there is none), is not Guid.Empty,
			// and exists in Org_JobClass.
			bool flag = false;

            //判断流程传过来的职级
			if (IsNotNull(jobLevel) && IsNotNull(jobLevelChange))
			{
				if (joblevel == null || jobLevel != joblevel.ID.ToString())
				{
					ta = new Guid(jobLevel);
					if (ta != Guid.Empty)
					{
						string sql = "SELECT count(Name)  FROM Org_JobClass WHERE (id = ?) ";
						object x = Kingdee.ERP.HRMS.Data.DbUtils.RunScalarCommand(sql, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("id", ta));
						// A count above zero means the ID names an existing job class row.
						flag = Kingdee.ERP.HRMS.Data.DbUtils.GetInt32Value(x, 0) > 0 ? true : false;
					}
				}
			}
			if (flag)//判断传过来的职级是否存在
			{
                //转正修改职级时，更新入职级日期为“转正日期”
                if (inDateJobLevelDate != DateTime.MinValue)
                {
                    string updateSql = "update hm_em_workinfo set FInJobLevelDate =? where em_id=?";
                    Kingdee.ERP.HRMS.Data.DbUtils.RunCommand(updateSql
                        , Kingdee.ERP.HRMS.Data.DbUtils.MakeDateTimeInParam("@FInJobLevelDate", inDateJobLevelDate)
                        , Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", new Guid(empId)));
                }

                // The employee's level and its history record both take the confirmation day as
                // their effective date, and the operator from the arguments is recorded.
                UpdateEmpJobLevelInfo(new Guid(empId), jobLevel);
                //更新职级历史记录
                UpdateJobLevelHistoryRecord(new Guid(empId), jobLevel, inDateJobLevelDate, positionId, inDateJobLevelDate, language, new Guid(operatorId));
            }

			//删除失效数据
			string delSql = " Update Wf_biz_EmployeeIndueInfo set IsValidStatus = 1 where ID = ? ";
			// IsValidStatus is set to 1 on the row whose ID equals the affair ID. An empty affair
			// slot falls back to Guid.Empty.
			Kingdee.ERP.HRMS.Data.DbUtils.RunCommand(delSql
				, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", 
                                affairID.Length > 0 ? 
                                new Guid(affairID) : Guid.Empty));

			//转正后触发工资同步
            //ATTENTION: 注意这里的操作时机和转正工资同步日期的操作关系
			string synSalaryDate = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
			// The sync start is the slot-4 date when it is non-empty, otherwise the job's start
			// time. For an eight-slot argument string, slot 4 is the yyyy-MM-dd value from
			// GetSynPaDate.
			DateTime synDatetime = job.StartAtTime;
			if (!String.IsNullOrEmpty(synSalaryDate))
			{
				synDatetime = DateTime.Parse(synSalaryDate);
			}
			// The sync job is not run here. It is handed to SynchronizeSalaryAffair with the
			// affair ID, employee, language and start date, typed as an in-due, regular-employee
			// sync.
			SalarySyncJob syncJob = new SalarySyncJob();
			syncJob.AffairID = (
                                    affairID.Length>0 ? 
                                    new Guid(affairID) : Guid.Empty
                                );
			syncJob.SynObjID = new Guid(empId);
			syncJob.Language = language;
			syncJob.OpType =  AffairOperationType.InDue;
			syncJob.StartTime = synDatetime;
			syncJob.SyncType = SalarySyncType.Regular;

            SynchronizeSalaryAffair oAffair = new SynchronizeSalaryAffair();
            oAffair.AddSalaryJobAfterAffair(syncJob);

			//添加历史记录
			string idCard = emp.IDCardID;
			// The history record identifies the person by ID card number, or by passport when no
			// ID card number is stored.
			if (idCard == null || idCard.Length == 0)
			{
				idCard = emp.Passport;
			}
			Guid sourcePerson;
			// A blank operator slot records Guid.Empty as the source person.
			if (operatorId == null || operatorId.Length == 0)
			{
				sourcePerson = Guid.Empty;
			}
			else
			{
				sourcePerson = new Guid(operatorId);
			}
			HistoryControl control = new HistoryControl();
            control.RecordEmp(emp.ID, idCard, HistoryControl.InDueType, sourcePerson);
		}

        #endregion

        #region 显示待办的姓名和职位名称
        /// <summary>
        /// All three outputs start as empty strings and any exception is swallowed. A failed lookup
        /// leaves the remaining outputs empty while values already read are kept.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out  string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "员工姓名"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "试用部门"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "职位"));
            }
            catch
            {

            }

        }
        #endregion

        /// <summary>
        ///返回 JobEntry 用于系统转正时的方法传值 
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid workid)
        {
            // The job's start time is the form's 转正时间. The JobEntry is given this handler's type,
            // so this class's Execute handles it.
            IProcessData data = processIns.ProcessData;
			DateTime time = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "转正时间")));
            return new JobEntry(time, this.GetType(), MakeJobEntryArgs(data, processIns.ProcessId, workid));
        }

		/// <summary>
		/// 追加关键数据项的值作为参数
		/// </summary>
		/// <param name="args"></param>
		/// <param name="data"></param>
		/// <param name="dt"></param>
		/// <param name="name"></param>
		private void AddArgs(System.Text.StringBuilder args, IProcessData data, DataTable dt, string name)
		{
			// Appends the key data's string ID, or nothing when the process lacks that item, and
			// always a comma, so later arguments keep their positions. Example: a form without
			// 职级变动类型 yields "op,emp,lvl,,date,id,lang,".
			ProcessFormKeyData keyData = GetKeyData(dt, name);
			if (keyData != null)
			{
				args.Append(data.GetStringID(keyData));
			}
			args.Append(',');
		}

        /// <summary>
        /// 返回待传入参数
        /// </summary>
		/// <param name="data"></param>
        /// <param name="processId"></param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid workid)
        {
			// Builds "operator,employee,levelAfter,changeType,syncDate,workid,language,". The
			// trailing comma makes Split return eight elements, which GetStringFromArgs relies on:
			// eight for the language lookup, and more than six for slots 4 and 5. Here the
			// operator is the current user.
			System.Text.StringBuilder strArg = new System.Text.StringBuilder();
            strArg.Append(CurrentUser.ID.ToString());
            strArg.Append(',');
            DataTable dt = ProcessFormKeyData.GetProcessVariants(processId);
            if (dt == null || dt.Rows.Count == 0)
            {
            // A process with no variants throws an exception with an empty message. This aborts
            // the calling Handle before it deletes anything.
            throw new Exception("");
            }
            this.AddArgs(strArg, data, dt, "员工姓名");
            this.AddArgs(strArg, data, dt, "转正后职级");
            this.AddArgs(strArg, data, dt, "职级变动类型");
            strArg.Append(this.GetSynPaDate(processId, data, "转正时间").ToString("yyyy-MM-dd"));
            strArg.Append(",");
            strArg.Append(workid.ToString());
            strArg.Append(",");
            strArg.Append(CurrentLanguage);
            strArg.Append(',');
            return strArg.ToString();
        }

		/// <summary>
		/// 定时任务是在转正生效之后执行（调整-> 在转正生效中执行）
		/// </summary>
		/// <param name="processIns"></param>
		/// <param name="userAccount"></param>
		/// <returns></returns>
		private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
		{
			IProcessData data = processIns.ProcessData;
			DateTime time = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "转正时间")));
			return new JobEntry(time, this.GetType(), MakeJobEntryArgs(data, processIns.ProcessId, userAccount, id));
		}

		/// <summary>
		/// 生成相应的任务需要的参数
		/// </summary>
		/// <param name="data"></param>
		/// <param name="processId"></param>
		/// <returns></returns>
		private string MakeJobEntryArgs(IProcessData data, Guid processId, string userAccount, Guid id)
		{
			System.Text.StringBuilder strArg = new System.Text.StringBuilder();
			// The operator ID comes from the account passed in rather than from CurrentUser; the
			// rest of the layout is identical.
			User user = GUIUser(userAccount);

			strArg.Append(user.ID.ToString());
			strArg.Append(',');

			DataTable dt = ProcessFormKeyData.GetProcessVariants(processId);
			if (dt == null || dt.Rows.Count == 0)
			{
				throw new Exception("");
			}

			AddArgs(strArg, data, dt, "员工姓名");
			AddArgs(strArg, data, dt, "转正后职级");
			AddArgs(strArg, data, dt, "职级变动类型");
			strArg.Append(this.GetSynPaDate(processId, data, "转正时间").ToString("yyyy-MM-dd"));
			strArg.Append(",");
			strArg.Append(id.ToString());
			strArg.Append(",");
			strArg.Append(CurrentLanguage);
			strArg.Append(',');
			return strArg.ToString();
		}
		/// <summary>
		/// 根据预设参数名获取预设值
		/// </summary>
		/// <param name="argsString">预设参数</param>
		/// <param name="argName">参数名</param>
		/// <returns>对应预设值</returns>
		private string GetStringFromArgs(string argsString, string argName)
		{
			// The element count decides between slot values and defaults. With two or fewer
			// elements, the employee is slot 0 and the operator is Guid.Empty. The level fields
			// need more than four elements, and the sync date and affair ID need more than six.
			// Example: "op,emp,lvl,chg,date,aff,zh-chs," splits into 8, so employee is slot 1 and
			// language is slot 6.
			string[] paraArray = argsString.Split(new char[] { ',' });
			int len = paraArray.Length;
			switch (argName)
			{
				case "操作人":
					if (len <= 2)
					{
						return System.Guid.Empty.ToString();
					}
					return paraArray[0];
				case "员工姓名":
					if (len <= 2)
					{
						return paraArray[0];
					}
					return paraArray[1];
				case "转正后职级":
					if (len <= 4)
					{
						return "";
					}
					return paraArray[2];
				case "职级变动类型":
					if (len <= 4)
					{
						return "";
					}
					return paraArray[3];
				case "同步工资生效日期":
					if (len <= 6)
					{
						return "";
					}
					return paraArray[4];
				case "事务ID":
					if (len <= 6)
					{
						return "";
					}
					return paraArray[5];
				case "#":
					if (len == 4 || len == 6 || len == 8)
					{  //当len等于这3个值是，原生是指倒数第二个参数;
						if (!string.IsNullOrEmpty(paraArray[len - 2]))
							return paraArray[len - 2];
					}
					// A two-element string is read as employee then language. In every other case,
					// including a blank language slot, "zh-chs" is returned.
					if (len == 2 && paraArray[1] != null && paraArray[1] != "")
					{ 
						return paraArray[1];
					}
					return "zh-chs";
				default:
					return "";
			}

		}
		/// <summary>
		/// 原来的实现： 只做兼容需要 : public static
		/// </summary>
		/// <param name="employeeId"></param>
		/// <returns></returns>
		public static DataTable GetIndueInfo(string[] employeeId)
		{
			// An entry is kept only if it is non-empty and parses as a GUID. It is written back in
			// Guid's own format, quoted and comma-separated, to form the IN list.
			StringBuilder sbEmployeeId = new StringBuilder();
			int count = 0;

			foreach (var id in employeeId)
			{
				Guid parsedId;
				if (id.Length != 0 && Guid.TryParse(id, out parsedId))
				{
					if (count > 0)
					{
						sbEmployeeId.Append(",");
					}
					sbEmployeeId.Append("'");
					sbEmployeeId.Append(parsedId.ToString());
					sbEmployeeId.Append("'");
					count++;
				}
			}

			string strIn = sbEmployeeId.ToString();
			// With no valid IDs the list falls back to the quoted Guid.Empty, so the IN clause is
			// never empty.
			if (strIn.Length == 0)
			{
				strIn = "'" + System.Guid.Empty.ToString() + "'";
			}
			string str_xx = HRResource.GetResource("已生效", "009004025549");
			string str_wx = HRResource.GetResource("未生效", "009004025550");

			// {0} and {1} are localized labels chosen by Type_ (a value of 1 gets the first), and
			// {2} is the ID list. The inner joins keep only employees with a primary position and
			// a current in-position record for that position.
			string sql = @"SELECT DISTINCT A.ID,A.EM_ID,G.Type_ AS Type_NUM,Case G.Type_ WHEN 1 THEN '{0}' ELSE '{1}' END AS Type_,B.Code,B.Name,E.Name AS unitName,D.Name AS positionName,A.JobLevelName,F.EnterGroupDate,G.ProbationTerm,G.IndueDate,A.FJobLevelNameAfterIndue,A.FJobLevelChangeCategoryName,'' AS UndoReason
							FROM Wf_biz_EmployeeIndueInfo A
								INNER JOIN hm_employees B ON A.EM_ID=B.EM_ID
								INNER JOIN ORG_Position_Employee C ON B.EM_ID=C.emid AND IsPrimary=1
								INNER JOIN ORG_Position D ON C.PositionID=D.ID
								INNER JOIN Org_unit E ON D.UnitID = E.ID
								INNER JOIN Wf_biz_InPositionInfo F ON A.EM_ID=F.EM_ID AND F.PositionID=D.ID AND IsCurStatus = 1
								INNER JOIN HM_EM_WorkInfo G ON A.EM_ID=G.EM_ID
							WHERE A.EM_ID IN({2})
							ORDER BY E.Name,D.Name,B.Code";
			sql = string.Format(sql, str_xx, str_wx, strIn);
			DataTable resultDT;
			DbUtils.RunSelectCommand(sql, out resultDT);
			return resultDT;
		}

		/// <summary>
		/// 获取转正人信息(不区分是否生效)
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public static DataTable GetIndueInfo(Guid Id)
		{
			DataTable resultDT; ;

			// Returns the stored row with this ID together with the employee's current Type_.
			// IsValidStatus is not filtered, so flagged rows are returned too.
			string sql = @"SELECT A.*,B.Type_ FROM Wf_biz_EmployeeIndueInfo A 
							INNER JOIN HM_EM_WorkInfo B ON A.EM_ID=B.EM_ID
								WHERE A.ID=?";

			DbUtils.RunSelectCommand(sql, out resultDT, DbUtils.MakeGuidInParam("ID", Id));
			return resultDT;
		}
		#endregion
	}
}
