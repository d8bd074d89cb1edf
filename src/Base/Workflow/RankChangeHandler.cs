/*
 * Handles an employee's rank-change workflow. It checks the form, saves each submission as a row
 * in HR_Wf_biz_RankChangeInfo, sends task and result messages at each workflow event, and
 * schedules a job for the effective date. Every Handle overload first adds the scheduled job, then
 * clears and rewrites the business row for the instance. MakeJobEntryArgs packs the job arguments
 * into one comma-separated string, and GetStringFromArgs reads them back by fixed position, so the
 * two must change together. When the job runs, Execute applies the new rank inside a transaction
 * and queues a salary synchronization.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.K3.HR.Common.Log;
using System.Text;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
    /// 职级变动业务处理类
	/// </summary>
	public class RankChangeHandler:DefaultHandler, IScheduledJob
	{
        /// <summary>
        /// Constant returned by Index as this handler's business-type number.
        /// </summary>
        private static readonly int INDEX = 14;
		public RankChangeHandler()
		{			
		}

		#region 实现IBizInfoHandler的成员
        /// <summary>
        /// 返回当前类
        /// </summary>
		public override IBizInfoHandler NewInstance
        {
            // Returns a fresh handler on each call, so instances do not share the employee name
            // fields that SaveDataFromProcessData fills.
            get { return new RankChangeHandler(); }
        }
        /// <summary>
        /// 业务类型序号
        /// </summary>
        public override int Index
		{
			get 
			{
				return INDEX; 
			}
		}
 		/// <summary>
 		/// 业务名称
 		/// </summary>
 		public override string Name
		{
			get 
			{
                return HRResource.GetResource("职级变动业务处理", "009004025706");
			}
		}

		/// <summary>
		/// 业务信息表的名称
		/// </summary>
		public override string TableName
		{
            // SaveDataFromProcessData and GetRankChangeInfo name this table directly in their SQL
            // rather than reading this property.
            get { return "HR_Wf_biz_RankChangeInfo"; }
		}
		#endregion

		/// <summary>
		/// 暂时保存表单数据,会覆盖原来已保存的数据
		/// </summary>
		public override void TempSaveData(ProcessInstance processIns,IProcessData data,Guid pId)
		{
			// Deletion is keyed on the instance ID, but the inserted row's ID is pId; when pId is
			// empty, SaveDataFromProcessData generates a new ID.
			DeleteBusinissData(processIns.Id);
			this.SaveDataFromProcessData(processIns,data,pId);
			// User-defined form fields are stored under the same pId as the business row.
			this.SaveUserField(pId,processIns.ProcessId,data);
		}
		
		/// <summary>
		/// 从表单实体数据部分保存数据到业务表
		/// </summary>
		/// <param name="processIns"></param>
		/// <param name="data"></param>
		private void SaveDataFromProcessData(ProcessInstance processIns, IProcessData data, Guid id)
		{
            // 简洁SQL语句
            string SQLString =
                @"
							INSERT INTO HR_Wf_biz_RankChangeInfo
							(
								ID,EM_ID,FEmployeeName,FOrgUnitID,FOrgUnitName,FOrgUnitFullName,FPositionID,FPositionName,
								FJobID,FJobName,FRankChangeType,FRankChangeTypeName,FOldJobLevelID,FOldJobLevelName,
								FNewJobLevelID,FNewJobLevelName,FApplicationDate,FValidDate,FProcessInsID,
								FIsValidStatus,FDisposeState,FReason,FPAEffectiveDate
							) 
							VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)
						";
            // Each key is looked up by its form field name on this process. GetID then reads the
            // stored ID and GetString reads the display text.
            ProcessFormKeyData empKey = GetKeyData(processIns.ProcessId, "职员");
            ProcessFormKeyData posKey = GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData unitKey = GetKeyData(processIns.ProcessId, "组织单元");
            ProcessFormKeyData jobKey = GetKeyData(processIns.ProcessId, "职务");
            ProcessFormKeyData oldJobLevelKey = GetKeyData(processIns.ProcessId, "变动前职级");
            ProcessFormKeyData newJobLevelKey = GetKeyData(processIns.ProcessId, "变动后职级");
            ProcessFormKeyData RanChaType = GetKeyData(processIns.ProcessId, "变动类型");
			             
            Guid organizationID = data.GetID(unitKey);
            // The full unit name comes from the organization unit, not from the form; if
            // GetOrganizationalUnit returns null, reading FullName throws.
            string organizationFullName = OrganizationalUnit.GetOrganizationalUnit(organizationID).FullName;
            
			// The two-argument and userAccount Handle overloads pass the instance ID here, so
			// their rows use the instance's ID as primary key.
			if(id==Guid.Empty)
			{
				id = Guid.NewGuid();
			}
            
            // 把人员名称, 组织名称, 职位名称保存起来，在流程实例化成功之后发信息用
          
            this.m_employeeName = data.GetString(empKey);
            this.m_employeeUnitName = data.GetString(unitKey);
            this.m_employeePositionName = data.GetString(posKey);
            
            // Values must be given in the same order as the 23 listed columns, one per '?' marker.
            // Both dates go through DateTime.Parse, which throws on an empty or malformed form
            // value. Both status flags start at 0, and the scheduled job later sets FIsValidStatus
            // to 1.
            DbHelper.RunCommand(CommandType.Text, SQLString,
				DbUtils.MakeGuidInParam("Id",id),
                DbUtils.MakeGuidInParam("EM_ID",   data.GetID(empKey)),
                DbUtils.MakeNVarCharInParam("FEmployeeName", data.GetString(empKey), 50),
                DbUtils.MakeGuidInParam("FOrgUnitID", organizationID),
                DbUtils.MakeNVarCharInParam("FOrgUnitName", data.GetString(unitKey), 50),
                DbUtils.MakeNVarCharInParam("FOrgUnitFullName", organizationFullName,800),
                DbUtils.MakeGuidInParam("FPositionID",data.GetID(posKey)),
                DbUtils.MakeNVarCharInParam("FPositionName",data.GetString(posKey), 50),
                DbUtils.MakeGuidInParam("FJobID",data.GetID(jobKey)),
                DbUtils.MakeNVarCharInParam("FJobName",data.GetString(jobKey), 50),
                DbUtils.MakeGuidInParam("FRankChangeType", data.GetID(RanChaType)),
                DbUtils.MakeNVarCharInParam("FRankChangeTypeName", data.GetString(RanChaType), 50),
                DbUtils.MakeGuidInParam("FOldJobLevelID",data.GetID(oldJobLevelKey)),
                DbUtils.MakeNVarCharInParam("FOldJobLevelName", data.GetString(oldJobLevelKey), 100),
                DbUtils.MakeGuidInParam("FNewJobLevelID",data.GetID(newJobLevelKey)),
                DbUtils.MakeNVarCharInParam("FNewJobLevelName", data.GetString(newJobLevelKey), 100),
                DbUtils.MakeDateTimeInParam("FApplicationDate", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "申请日期")))),
                DbUtils.MakeDateTimeInParam("FValidDate", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "生效日期")))),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeInt32InParam("FIsValidStatus", 0),
                DbUtils.MakeInt32InParam("FDisposeState", 0),
                DbUtils.MakeNVarCharInParam("FReason", data.GetString(GetKeyData(processIns.ProcessId, "原因")), 2000),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId,data,"生效日期"))
				);
		}
		/// <summary>
		/// 根据表单数据提交职级变动业务信息（提交了但流程未结束）
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data)
		{
            //新增调度
            Guid workInfoID = processIns.Id;
            // The job is scheduled before the row is rewritten. Its run time is the form's
            // effective date, and its arguments carry the instance ID as the work ID.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, workInfoID));

            // Clears the instance's earlier business data before the fresh insert, so calling
            // Handle again for the same instance does not add a second row.
            this.DeleteBusinissData(workInfoID);
            SaveDataFromProcessData(processIns,data, workInfoID);
            ProcessFormKeyData empKey = GetKeyData(processIns.ProcessId, "职员");
            Guid empID = data.GetID(empKey);
            // The employee is fetched only for the log entry's name and code; a null result would
            // make emp.Name throw. DoCheckData rejects forms whose employee cannot be found.
            Employee emp = Employee.GetEmployee(empID);
            //申请职级变动,K0001(姓名),C00001(工号)
            LogProxy.Info("HRC00017",string.Format(HRResource.GetResource("申请职级变动：{0}({1})","009004054766"),emp.Name,emp.Code));
        }
        /// <summary>
        ///  根据表单数据提交职级变动业务信息（提交了但流程未结束） 无异动相关同步时对信息的回写会调用此方法
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            //新增调度
            Guid workInfoID = processIns.Id;
            // Unlike the other overloads, this one passes pId as the work ID. The salary sync
            // affair ID and the row ID both come from pId, while deletion still uses the instance
            // ID.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

            this.DeleteBusinissData(workInfoID);
            SaveDataFromProcessData(processIns, data, pId);
            // This overload also stores the user-defined fields and the referenced employee info
            // under pId; the other two overloads skip both steps.
            this.SaveUserField(pId, processIns.ProcessId, data);
            Guid employeeId = data.GetID(GetKeyData(processIns.ProcessId, "职员"));
            SaveRefEmpInfo(employeeId, processIns.ProcessId, processIns.Id, data);
            // The employee key is looked up again here; employeeId and empID hold the same value.
            ProcessFormKeyData empKey = GetKeyData(processIns.ProcessId, "职员");
            Guid empID = data.GetID(empKey);
            Employee emp = Employee.GetEmployee(empID);
            //申请职级变动,K0001(姓名),C00001(工号)
            LogProxy.Info("HRC00017", string.Format(HRResource.GetResource("申请职级变动：{0}({1})", "009004054766"), emp.Name, emp.Code));
        }
        /// <summary>
        /// 根据表单数据提交职级变动业务信息（提交了但流程未结束），用于流程管理新增待发信息
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            //新增调度
            Guid workInfoID = processIns.Id;
            // Same steps as the two-argument overload; userAccount is not read in the body.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, workInfoID));

            this.DeleteBusinissData(workInfoID);
            SaveDataFromProcessData(processIns, data, workInfoID);
            ProcessFormKeyData empKey = GetKeyData(processIns.ProcessId, "职员");
            Guid empID = data.GetID(empKey);
            Employee emp = Employee.GetEmployee(empID);
            //申请职级变动,K0001(姓名),C00001(工号)
            LogProxy.Info("HRC00017", string.Format(HRResource.GetResource("申请职级变动：{0}({1})", "009004054766"), emp.Name, emp.Code));
        }
		
		/// <summary>
		/// 获取业务对象（申请人信息）
		/// </summary>
		/// <param name="processIns">流程</param>
		/// <returns></returns>
		public override User GetBizObject(ProcessInstance processIns)
		{
            // The business object is the employee chosen in the form, not the user who started the
            // process.
            return GetBizObject(processIns, "职员");
		}
		
		/// <summary>
		/// 流程节点默认参与者加准备完成后，发出信息
		/// </summary>
		/// <param name="processIns">流程实例</param>
		public override  void DoAfterProcessInsCreated(ProcessInstance processIns)
		{   
			// The {0} placeholder takes the employee name from GetBizObjectName.
			string taskToDo = HRResource.GetResource("请审批[{0}]的职级变动申请！","009004025708");
			taskToDo = String.Format(taskToDo,GetBizObjectName(processIns));
            SendTask(processIns,taskToDo, HRResource.GetResource("职级变动申请","009004025707"), HRResource.GetResource("查看审批","009004025644"));
			// The base implementation runs only after the task has been sent.
			base.DoAfterProcessInsCreated(processIns);
		}
		
		/// <summary>
		/// 当流程被重启（申批不通过）后发信息
		/// </summary>
		/// <param name="processIns">流程实例</param>
		public override void DoAfterProcessInsRestarted(ProcessInstance processIns,ActivityInstance from)
		{
			string content = HRResource.GetResource("答复：请审批[{0}]的职级变动申请","009004025709");
			content = String.Format(content,GetBizObjectName(processIns));
			string messageBody = HRResource.GetResource("[{0}]的职级变动申请被打回！","009004025710");
			messageBody = String.Format(messageBody,GetBizObjectName(processIns));
			// The message frame takes three values: the body text, the restart link and the link
			// caption.
			messageBody = String.Format(GetMessageFrame(),messageBody,GetRestartUrl(processIns), HRResource.GetResource("查看原因","009004025647"));
			// Sent with Conditions.NoAgree, the rejection path, when the process is sent back.
			SendMessage(processIns, content, messageBody, Conditions.NoAgree, default(Conditions));
		}
		
		/// <summary>
		/// 当流程完成时发信息
		/// </summary>
		/// <param name="processIns"></param>
		public override  void DoAfterProcessComplate(ProcessInstance processIns)
		{
			string content = HRResource.GetResource("[{0}]的职级变动申请已经被批准！","009004025711");
			content = String.Format(content,GetBizObjectName(processIns));
			string messageBody = HRResource.GetResource("[{0}]的职级变动申请被批准！","009004025712");
			messageBody = String.Format(messageBody,GetBizObjectName(processIns));
			// The result link in the approval message points at the process's start activity.
			messageBody = MakeMessageBody(processIns.StartActivityInstance , messageBody, HRResource.GetResource("查看结果","009004025651"));
			// After this message, the two-argument Handle runs with the final form data. It
			// schedules the effective-date job again and rewrites the business row.
			SendMessage(processIns, content, messageBody, Conditions.Agree, default(Conditions));
			
			//非申请人网上申请，被批准后保存到业务表
            Handle(processIns, processIns.ProcessData);
		}
		
        /// <summary>
        /// 当步骤转向时发信息
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
		{
			// Sent on every step transition so the next approver gets the same task as at
			// creation; unlike creation, no base method is called here.
			string taskToDo = HRResource.GetResource("请审批[{0}]的职级变动申请！","009004025708");
			taskToDo = String.Format(taskToDo,GetBizObjectName(processIns));
            SendTask(processIns, taskToDo, HRResource.GetResource("职级变动申请", "009004025707"), HRResource.GetResource("查看审批", "009004025644"));
		}
		#region GetHandleEmpInfo 获取职员变动信息
        /// <summary>
        /// 获取职员变动信息
        /// </summary>
        /// <param name="data">流程数据</param>
        /// <param name="empName">职员姓名</param>
        /// <param name="empUnitName">部门名称</param>
        /// <param name="empPosition">职位</param>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            // All outputs start empty, and the empty catch swallows any lookup error. Fields read
            // before a failure keep their values, and later ones stay empty strings.
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "职员"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "组织单元"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "职位"));
            }
            catch { }
        }
		#endregion
        /// <summary>
        /// 检查表单数据
        /// </summary>
        ///<param name="processId">流程ID</param>
        ///<param name="data">表单数据</param>
        /// <param name="message">返回的错误信息</param>
        /// <returns>检查通过</returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // A form whose employee ID matches no employee fails first, before the workflow and
            // date checks.
            Employee employee = Employee.GetEmployee(data.GetID(GetKeyData(processId, "职员")));
            if (employee == null)
            {
                message = HRResource.GetResource("需职级变动的不存在！","009004025713");
                return false;
            }
            Guid empID = data.GetID(GetKeyData(processId, "职员"));
            // The employee and the current instance ID, or Guid.Empty when the form has no
            // instance yet, go to GetEmpInWorkflow. Any non-empty message it returns fails the
            // check.
            Guid instanceID = Guid.Empty;
            if (data.ProcessInstance != null)
            {
                instanceID = data.ProcessInstance.Id;
            }
            message = GetEmpInWorkflow(empID, instanceID);
            if ( message != String.Empty)
            {
                return false;
            }
            //同步工资生效日期检查
            ProcessFormKeyData synJobLevelDate = GetKeyData(processId, "同步工资生效日期");
            // The effective date is parsed unconditionally, so an empty or malformed value throws
            // instead of returning a message.
            DateTime applyDate = DateTime.Parse(data.GetString(GetKeyData(processId, "生效日期")));
            // The salary sync date is optional; when its key is missing or its value is blank, the
            // check passes. Example: a sync date one day before the effective date fails, and the
            // same day passes.
            if (synJobLevelDate != null)
            {
                string synJobLevelDateStr = data.GetString(synJobLevelDate);
                if (!string.IsNullOrEmpty(synJobLevelDateStr))
                {
                    DateTime synJobLevelDateTime = DateTime.Parse(synJobLevelDateStr);
                    if(synJobLevelDateTime<applyDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于职级变动日期！", "009004052964");
                        return false;
                    }
                }
            }
            message = null;
            return true;
        }
        /// <summary>
        /// 获得业务数据中的职员ID
        /// </summary>
        /// <param name="processID">流程Id</param>
        /// <param name="data">表单数据</param>
        /// <returns></returns>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // Reads the same employee key used throughout this class and returns the ID stored in
            // the form.
            return data.GetID(GetKeyData(processID, "职员"));
        }

		#region IJob 成员

        /// <summary>
        /// 执行职级变动的相关操作
        /// </summary>
        /// <param name="job"></param>
        public void Execute(JobEntry job)
        {
            //如果不处于事务中则启动事务
            RunInTransaction run = new RunInTransaction();
            // SaveWithTrans receives the job as its only parameter and reads it back as
            // paramsList[0].
            RunInTransactionWithParamsDelegate transaction = new RunInTransactionWithParamsDelegate(this.SaveWithTrans);
            run.Run(transaction, job);

            run.Dispose();
        }

        private void SaveWithTrans(params object[] paramsList)
        {
            JobEntry job = (JobEntry)paramsList[0];
            // ArgsString is the string built by MakeJobEntryArgs; every value below is read by
            // position through GetStringFromArgs.
            string args = job.ArgsString;
            
            string empID = GetStringFromArgs(args, "职员");
            #region 参数检查
            // A job with an empty or missing employee slot returns at once and changes no table.
            if (empID == null || empID == "")
            {
                return;
            }

            #endregion
            string cmdInfo = "";

			DateTime applyDate;			
			
            string jobLevelID;
			string reason;
            string jobid = "";
			string jobName="";
            string categoryname = "";
            string positionid = "";
          
          
            string strApplyDate = "";
			
			#region 更新职级信息
            
            jobLevelID = GetStringFromArgs(args, "变动后职级");
            positionid = GetStringFromArgs(args, "职位");
            jobid = GetStringFromArgs(args, "职务");
            strApplyDate = GetStringFromArgs(args, "生效日期");
            reason = GetStringFromArgs(args, "具体原因");
            string subjectID = GetStringFromArgs(args, "事务ID");
            // gradeid gets the new rank's ID string and FInJobLevelDate gets the effective date
            // text; both are bound as NVarChar.
            cmdInfo = @"update hm_em_workinfo set gradeid=?,FInJobLevelDate=? where em_id=?";
            DbUtils.RunCommand(cmdInfo,
                DbUtils.MakeNVarCharInParam("gradeid", jobLevelID, 50),
                DbUtils.MakeNVarCharInParam("FInJobLevelDate", strApplyDate, 50),
                DbUtils.MakeNVarCharInParam("em_id", empID, 50));
			#endregion
			
			#region 设置无效或有效状态
			//将该人员之前的审批未通过的职级变动信息设为无效（1）
			cmdInfo = "UPDATE HR_Wf_biz_RankChangeInfo set FIsValidStatus=1 WHERE em_id= ? and FIsValidStatus = 0";
			// Every row of this employee still at status 0 is set to 1, including the row of the
			// process that scheduled this job. GetRankChangeInfo shows status 1 with the
			// FIsValidStatus_Str text.
			DbUtils.RunCommand(cmdInfo,DbUtils.MakeGuidInParam("",new Guid(empID)));
            #endregion
            // Slot 0 holds the user who was current when the job was scheduled. That user is
            // recorded as operator on both rank records and on the history entry.
            Guid userID = new Guid(GetStringFromArgs(args, "操作人"));
            //实例化申请时间
            applyDate = System.DateTime.Parse(strApplyDate);
            //实例化申请人
            Employee emp = new Employee(new Guid(empID));
            //职级终止记录
            JobLevelRecorder stopJobLevel = new JobLevelRecorder();
            stopJobLevel.OperatorID = userID;
            // The stop record for the current rank is written before the start record for the new
            // rank, both at the same effective date.
            stopJobLevel.StopJobLevel(emp, reason, applyDate);
            stopJobLevel.Record();
          

            //职级起始记录
            JobLevelRecorder startJobLevel = new JobLevelRecorder();
            // The job system name comes from the position. The category name stays empty when the
            // job has no category.
            string jobSystem = Position.GetJobSystemName(new Guid(positionid));
            Job job1 = new Job(new Guid(jobid));
            if (job1 != null)
            {
                jobName = job1.Name;
                if (job1.Category != null)
                {
                    categoryname = job1.Category.Name;
                }



            }
            // The new level's ID is resolved to its name because StartJobLevel takes names rather
            // than IDs.
            JobLevel jobLevel = new JobLevel(new Guid(jobLevelID));
            string jobLevelName = jobLevel.Name;
            startJobLevel.OperatorID = userID;
            startJobLevel.StartJobLevel(emp, jobName, jobLevelName, applyDate, categoryname, jobSystem, reason);
            startJobLevel.Record();
          
            string cardID = emp.IDCardID;
            // The passport number is used when the ID card number is null or empty.
            if (cardID == null || cardID.Length == 0)
            {
                cardID = emp.Passport;
            }
            HistoryControl hc = new HistoryControl();
            // The employee's history entry is recorded after both rank records, tagged with the
            // rank-change type and the operator.
            hc.RecordEmp(emp.ID, cardID, HistoryControl.RankChangeType, userID);
            #region 调用工资同步服务
            // "#" gives the language packed near the end of the arguments, or "zh-chs" when none
            // is found.
            string language = GetStringFromArgs(job.ArgsString, "#");
            string synJobLevelDate = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
            DateTime synStartTime = job.StartAtTime;
            // Salary synchronization starts on the separate sync date when one was given;
            // otherwise it uses the job's StartAtTime.
            if (!string.IsNullOrEmpty(synJobLevelDate))
            {
                synStartTime = DateTime.Parse(synJobLevelDate);
            }
            SalarySyncJob sSyncjob = new SalarySyncJob();
            // 事务ID is the work ID slot. When that slot is absent, GetStringFromArgs returns an
            // empty string and Guid.Empty is used.
            sSyncjob.AffairID = (subjectID.Length > 0) ? new Guid(subjectID) : System.Guid.Empty;
            sSyncjob.SynObjID = new Guid(empID);
            sSyncjob.Language = language;            
            sSyncjob.OpType = AffairOperationType.Synchronization;
            sSyncjob.StartTime = synStartTime;
            sSyncjob.SyncType = SalarySyncType.RankChange;
            SynchronizeSalaryAffair salarySync = new SynchronizeSalaryAffair();
            // The salary job is added for the rank-change sync type, inside the same transaction
            // call as the updates above.
            salarySync.AddSalaryJobAfterAffair(sSyncjob);
            #endregion
        }
        #endregion
        /// <summary>
        /// 是否为需要的流程键值数据，同步工资生效日期不需要
        /// </summary>
        /// <param name="process">流程</param>
        /// <param name="keyData">流程键数据</param>
        /// <returns>
        /// 需要返回true
        /// 不需要或者无此值返回false
        /// </returns>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            // Only the salary sync date key is reported as not needed; every other name, including
            // unknown ones, returns true.
            string keyName = keyData.Name;
            switch (keyName)
            {
                case "同步工资生效日期":
                    return false;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 是否为需要的流程键值数据，同步工资生效日期不需要
        /// </summary>
        /// <param name="keyData">流程键数据</param>
        /// <returns>
        /// 需要返回true
        /// 不需要或者无此值返回false
        /// </returns>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            // Same rule as the overload that takes a Process, without the process argument.
            string keyName = keyData.Name;
            switch (keyName)
            {
                case "同步工资生效日期":
                    return false;
                default:
                    break;
            }
            return true;
        }
		
        /// <summary>
        /// 根据职员id得到变动信息
        /// </summary>
        /// <param name="employeeId">职员id</param>
        /// <returns>变动信息</returns>
        public static DataTable GetRankChangeInfo(string[] employeeId)
		{
			StringBuilder sb = new StringBuilder();	
			int k = 0;
			// Builds a quoted SQL list, doubling single quotes and skipping empty strings. For
			// example, {"a", "", "o'b"} becomes 'a','o''b'.
			foreach (string s in employeeId)
			{
				if(s.Length==0) continue;
				if(k>0) sb.Append(",");
				sb.Append("'");
				sb.Append(s.Replace("'", "''"));
				sb.Append("'");
				k++;
			}   
            
			// An all-empty input still gives the IN clause one value, so the statement remains
			// valid SQL.
			if (sb.ToString().Length == 0)
                    sb.Append("'" + Guid.Empty.ToString() + "'");

            // The two localized labels go into the CASE as literals: {0} (status 0) takes
            // FIsValidStatus_0_Str and {1} (status 1) takes FIsValidStatus_Str.
            string FIsValidStatus_Str = HRResource.GetResource("已生效", "009004025549");
            string FIsValidStatus_0_Str = HRResource.GetResource("未生效", "009004025550");
            
			// Only employees with a primary position appear, one row per rank-change record,
			// sorted by unit, position and employee code. UndoReason is always returned as an
			// empty column.
			string sql = @"SELECT A.ID,A.EM_ID,FISVALIDSTATUS AS FISVALIDSTATUS_NUM,Case A.FISVALIDSTATUS WHEN 0 THEN '{0}' WHEN 1 THEN '{1}' END AS FISVALIDSTATUS,
							B.Code,B.Name,E.Name AS unitName,D.Name AS positionName,A.FOldJobLevelName,A.FNewJobLevelName,A.FApplicationDate,A.FValidDate,A.FRankChangeTypeName,'' AS UndoReason
								FROM HR_Wf_biz_RankChangeInfo A
									INNER JOIN hm_employees B ON A.EM_ID=B.EM_ID AND (Fisvalidstatus=1 OR Fisvalidstatus=0)
									INNER JOIN ORG_Position_Employee C ON B.EM_ID=C.emid AND IsPrimary=1
									INNER JOIN ORG_Position D ON C.PositionID=D.ID
									INNER JOIN Org_unit E ON D.UnitID = E.ID
										WHERE A.EM_ID IN({2})
										ORDER BY E.Name,D.Name,B.Code";
			sql = string.Format(sql,FIsValidStatus_0_Str,FIsValidStatus_Str,sb.ToString());

			DataTable dt;
			DbUtils.RunSelectCommand(sql, out dt);
			return dt;
        }
        /// <summary>
        /// 根据Id取得职级变动信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static DataTable GetRankChangeInfo(Guid Id)
        {
            DataTable dt;
            string sql = "SELECT * FROM HR_Wf_biz_RankChangeInfo WHERE ID=?";

            // Returns every column of the row whose primary key is Id.
            DbUtils.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ID", Id));
            return dt;
        }

        /// <summary>
        /// 获得任务调度的job的入口
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="workid">必须传入流程的实例Id</param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid workid)
        {
            IProcessData data = processIns.ProcessData;
            // Parse throws if the form's effective date is empty or malformed. This stops the
            // calling Handle before the business row is written.
            DateTime runTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "生效日期")));
            // The handler's own type is stored with the entry, and Execute later reads the
            // argument string built here.
            return new JobEntry(runTime, this.GetType(), MakeJobEntryArgs(data, processIns.ProcessId, workid));
        }
        
         /// <summary>
        /// 生成参数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="processId"></param>
        /// <param name="workid">必须传入流程的实例Id</param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processId,Guid workid)
        {
            StringBuilder sb = new StringBuilder();
            // After splitting on commas, the slots are: 0 operator, 1 employee, 2 change type, 3
            // old level, 4 new level, 5 position, 6 job, 7 unit, 8 empty, 9 Base64 reason, 10
            // application date, 11 effective date, 12 salary sync date, 13 work ID, 14 language,
            // and 15 empty after the trailing comma. That makes 16 elements, the count
            // GetStringFromArgs checks.
            sb.Append(CurrentUser.ID.ToString());
            sb.Append(',');
            
            AddArgs(sb, data, processId,"职员");

            AddArgs(sb, data, processId, "变动类型");
            AddArgs(sb, data, processId, "变动前职级");
            AddArgs(sb, data, processId, "变动后职级");
            AddArgs(sb, data, processId, "职位");
            AddArgs(sb, data, processId, "职务");
            AddArgs(sb, data, processId, "组织单元");
            // This bare comma leaves slot 8 empty; GetStringFromArgs maps that slot to the unit
            // full name.
            sb.Append(',');
            // Base64 output contains no commas, so reason text with commas cannot shift later
            // slots. The two dates that follow are appended as plain form text.
            AddArgs(sb, data, processId,"原因", true);
			AddArgs(sb, data, processId,"申请日期",false);
			AddArgs(sb, data, processId,"生效日期",false);
            // The salary sync date is written as yyyy-MM-dd from GetSynPaDate, the same source as
            // FPAEffectiveDate.
            sb.Append(GetSynPaDate(processId, data, "生效日期").ToString("yyyy-MM-dd"));
            sb.Append(",");
            sb.Append(workid.ToString());
            sb.Append(",");
            // The language sits second to last, which is where the "#" case reads it.
            sb.Append(CurrentLanguage);
            sb.Append(',');
           
            return sb.ToString();
        }
        /// <summary>
        /// 从参数串中提取信息
        /// </summary>
        /// <param name="args"></param>
        /// <param name="argName"></param>
        /// <returns></returns>
        private string GetStringFromArgs(string argsString, string argName)
        {
            // Split keeps empty elements, so empty slots still count toward positions. A name not
            // listed below returns null.
            string[] args = argsString.Split(',');
            switch (argName)
            {
                case "操作人":
                    return args[0];
                case "职员":
                    return args[1];
                case "变动类型":
                    return args[2];
                case "变动前职级":
                    return args[3];
                case "变动后职级":
                    return args[4];
                case "职位":
                    return args[5];
                case "职务":
                    return args[6];
                case "组织单元":
                    return args[7];
                case "组织单元全称":
                    return args[8];
                case "具体原因":
                    // The reason is decoded from Base64 as UTF-8, reversing the encoding done in
                    // AddArgs; an empty slot gives an empty string.
                    if (args[9] == null || args[9] == string.Empty)
                        return string.Empty;
                    else
                        return new System.Text.UTF8Encoding().GetString(Convert.FromBase64String(args[9]));
                case "申请日期":
                    return args[10];
                case "生效日期":
                    return args[11];
                case "同步工资生效日期":
                    // Only the full 16-element layout has slots 12 and 13; any other length
                    // returns an empty string.
                    if (args.Length != 16)
                    {
                        return "";
                    }
                    else
                    {
                        return args[12];
                    }
                case "事务ID":
                    if (args.Length != 16)
                    {
                        return "";
                    }
                    else
                    {
                        return args[13];
                    }
                case "#":
                    // Accepts 16 or 14 elements and takes the second-to-last one, so with 16
                    // elements it reads slot 14. Other lengths or an empty value fall back to
                    // "zh-chs".
                    if (args.Length == 16 || args.Length == 14)
                    {
                        if (!string.IsNullOrEmpty(args[args.Length - 2]))
                        {
                            return args[args.Length - 2];
                        }
                    }
                    return "zh-chs";
            }
            return null;
        }
        private void AddArgs(StringBuilder args, IProcessData data, Guid process, string name)
        {
            // Appends the field's ID string, not its display text, followed by a comma, so each
            // call fills exactly one slot.
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(process, name)));
            args.Append(',');
        }
        private void AddArgs(StringBuilder args, IProcessData data, Process process, string name)
        {
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(process, name)));
            args.Append(',');
        }
        /// <summary>
        /// With base64 set, the display text is UTF-8 encoded and Base64-wrapped, and null becomes
        /// an empty string first. Otherwise the raw display text is appended.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Process process, string name, bool base64)
        {
            string param;
            if (base64)
            {
                string v = data.GetString(ProcessFormKeyData.GetInstance(process, name));
                if (v == null)
                    v = string.Empty;
                param = Convert.ToBase64String(new System.Text.UTF8Encoding().GetBytes(v));
            }
            else
            {
                param = data.GetString(ProcessFormKeyData.GetInstance(process, name));
            }
            args.Append(param);
            args.Append(',');
        }
        /// <summary>
        /// Same as the Process overload but resolves the key by process ID; MakeJobEntryArgs uses
        /// this form.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name, bool base64)
        {
            string param;
            if (base64)
            {
                string v = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
                if (v == null)
                    v = string.Empty;
                param = Convert.ToBase64String(new System.Text.UTF8Encoding().GetBytes(v));
            }
            else
            {
                param = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
            }
            args.Append(param);
            args.Append(',');
        }
	}
}
