/*
 * Runs the retirement approval workflow. On submit or final approval, a handler queues a scheduled
 * job that starts on the form's retirement date. It then deletes the employee's pending rows in
 * four workflow tables and writes the form into Wf_biz_RetireInfo with IsValidStatus 0. The job's
 * parameters travel as one comma-separated string: MakeJobEntryArgs builds it and
 * GetStringFromArgs reads it back by slot position, so the two must keep the same order. When the
 * job runs, SaveWithTrans marks the pending row valid, applies the retirement, writes history and
 * queues a salary sync. Steps tied to position, rights, job level, headcount, part-time posts and
 * approval history run only when the stored source type is 0.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WorkflowExtention;
using Kingdee.K3.HR.Common.Log;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Serves both as the workflow handler and as the scheduled job type, because GetJobEntry
    /// passes GetType() of this handler to the scheduler, whose Execute call then lands back here.
    /// </summary>
    public class RetireHandler : DefaultHandler, IScheduledJob
    {
        private static readonly int INDEX = 6;
        /// <summary>
        /// Returns a new handler on every call, so instance fields such as those set in
        /// TempSaveData start fresh for each use.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new RetireHandler(); }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        public override string Name
        {
            get { return HRResource.GetResource("离退休审批", "009004025806"); }
        }
        public override string TableName
        {
            // Same table that TempSaveData and the two-argument Handle insert into and that
            // SaveWithTrans flips from IsValidStatus 0 to 1.
            get { return "Wf_biz_RetireInfo"; }
        }
        #region 作业调度接口

        #region IScheduledJob Members
        /// <summary>
        /// 作业调度接口调度方法。
        /// </summary>
        /// <param name="job"></param>
        public void Execute(JobEntry job)
        {
            // SaveWithTrans is handed to RunInTransaction with the job as its only argument, which
            // is why SaveWithTrans reads paramsList[0] as a JobEntry.
            RunInTransaction trans = new RunInTransaction();
            trans.Run(new RunInTransactionWithParamsDelegate(SaveWithTrans), job);
            trans.Dispose();
        }

        /// <summary>
        /// Applies an approved retirement when the scheduled time arrives; every input except the
        /// job start time comes from the job's argument string or from the Retire record it names.
        /// </summary>
        private void SaveWithTrans(params object[] paramsList)
        {
            JobEntry job = (JobEntry)paramsList[0];

            #region 从作业调度传来的字符串任务参数解析出原来的参数

            // 待离退休人员ID
            string[] retiredID = { GetStringFromArgs(job.ArgsString, "ToDEleted") };
            // 操作人员ID
            Guid operatorID = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));

            // Slot 5 or 6 of the argument string, falling back to "zh-chs" when absent or empty;
            // it localises the history text written below and is read again as langstr for the
            // salary job.
            var currentLanguage =GetStringFromArgs(job.ArgsString, "#");

            var employeeRecorder = new EmployeeRecorder { CurrentLanguage = currentLanguage, OperatorID = operatorID };

            #endregion

            #region 离退休后操作

            // Slot 0 of the argument string is the employee ID, the same value placed in retiredID
            // above.
            var employee = Employee.GetEmployee(new Guid(GetStringFromArgs(job.ArgsString, "ToDEleted")));


            //离退休申请业务数据
            var retire = new Retire(new Guid(GetStringFromArgs(job.ArgsString, "id"))); //当前的处理单据
            //人才来源类型
            var FSourceType = retire.SourceType;
            // The job was created with the form's retirement date as its start time, so that start
            // time doubles as the retirement date for every step here.
            DateTime dt = job.StartAtTime;
            DateTime RetireDate = dt; //离退日期

            //如果是机构内申请（FSourceType==0),需要去更新职位信息
            if (FSourceType == 0)
            {
                // The position leave is captured before SetRetirement changes the employee, and
                // employeeRecorder only writes it out when Record is called later in the second
                // source-type-0 block.
                var position = Position.GetPosition(retire.PositionID);
                //0.离岗离职之前需要对离岗信息进行记录
                employeeRecorder.OuterCompany(employee, position, RetireDate, HRResource.GetResource("离退休", "009004025816", currentLanguage));

            }

            // Runs for every source type; the job-level comment below shows that SetRetirement
            // also records other qualifications.
            Employee.SetRetirement(retiredID, dt);

            // 更新离退休申请表中记录的状态
            string updateRetireStatus = @" Update Wf_biz_RetireInfo set IsValidStatus = 1 where EM_ID =? and IsValidStatus = 0";

            // Flips the employee's pending request rows to valid; Handle deleted older pending
            // rows before inserting, so this normally touches the one row for this request.
            DbUtils.RunCommand(updateRetireStatus, DbUtils.MakeGuidInParam(string.Empty, employee.ID));

            // 在职位变动历史信息表中添加记录
            string spName_Add = "SP_HR_InPositionhistoryInfo";
            // The stored procedure takes an operation code, the employee, the retirement date and
            // an empty entry type.
            IDbDataParameter[] paramsAdd = new IDbDataParameter[]
				{
                    DbUtils.MakeInt32InParam("@OptType", 21),
					DbUtils.MakeGuidInParam("@EmpID", employee.ID), 
                    DbUtils.MakeDateTimeInParam("@AppDate", RetireDate), 
                    DbUtils.MakeGuidInParam("@EnterType", Guid.Empty)
			};

            // Position history is written for both internal and external sources.
            DbUtils.RunStoredProcedure(spName_Add, paramsAdd);

            //内部申请走原流程
            if (FSourceType == 0)
            {

                // Writes what OuterCompany captured earlier in this same run; both calls sit under
                // the same source-type-0 check.
                employeeRecorder.Record();

                //删除职位权限
                TableRight.DeleteTableRightOfEmployee(employee.ID);
                // 删除个人数据权限
                FieldRight.DeleteFieldRightOfEmployee(employee.ID);

                //记录退出职级（其他任职资格已经在 SetRetirement 中记录。）
                var jobRecorder = new JobLevelRecorder();
                // The operator comes from slot 1 of the argument string, which is CurrentUser or
                // the account passed to the three-argument Handle.
                jobRecorder.OperatorID = operatorID;

                string SourceTypeDesrciption = HRResource.GetResource("离退休", "009004025816", currentLanguage);


                // StopJobLevel queues the exit and Record persists it, so both calls are needed in
                // this order.
                jobRecorder.StopJobLevel(employee, SourceTypeDesrciption, RetireDate);
                jobRecorder.Record();

            }
            //劳动合同变更记录
            EmployeeWorkInfo.SetIndueDateToNullWhenIsProbation(employee.ID);
            // The managing unit comes from the stored Retire record, not from slot 2 of the
            // argument string, and this call runs for every source type.
            SetOutOfPositionManageUnit(employee.ID, retire.OutOfPositionManageUnitID, OutOfPositionType.Retire, retire.ID);

            //内部申请才加编制
            if (FSourceType == 0)
            {
                //更新容编信息
                UpdateEmpContInfo(retire.PositionID, employee.ID, true, "retireInNumberOwner", "retireOwner");

                //离退休结束兼职
                var positionPartTime = new PositionParttime();
                // Headcount is updated with true here at execution, while the Handle overloads
                // call UpdateEmpContInfo with false at submission, using the same two owner keys.
                positionPartTime.EndPartTimeInfo(employee.ID, RetireDate, HRResource.GetResource("离退休", "009004025816", currentLanguage), operatorID);
            }

            //记录审批单据，控制提交审批次数
            if (FSourceType == 0)
            {
                // The employee ID is passed twice to the constructor; Save stores the approval
                // entry before RecordEmp adds the identity code.
                var recorder = new HistoryControl(HistoryControl.RetireType, employee.ID, employee.ID);
                recorder.Save();
                string code = employee.IDCardID;
                // A null or empty ID card number falls back to the passport number, which may
                // itself be empty.
                if (code == null || code.Length == 0)
                {
                    code = employee.Passport;
                }

                recorder.RecordEmp(employee.ID, code, HistoryControl.RetireType, operatorID);
            }

            #endregion
            //离职薪资同步
            var langstr = GetStringFromArgs(job.ArgsString, "#");

            // Slot 5 holds the yyyy-MM-dd date from GetSynPaDate, but only when the string has at
            // least seven parts; otherwise this is empty.
            var syncSalaryDate = GetStringFromArgs(job.ArgsString, "同步工资生效日期");

            // Default effective date is the retirement date; for example, with a six-part argument
            // string the salary sync starts at the job start time.
            DateTime effectiveTime = job.StartAtTime;

            // With seven parts, slot 5 is always filled by MakeJobEntryArgs, so the parsed date
            // normally replaces the default.
            if (!string.IsNullOrEmpty(syncSalaryDate))
            {
                effectiveTime = DateTime.Parse(syncSalaryDate);
            }

            // The salary job is keyed by the request ID from slot 3, the same ID used to load the
            // Retire record above.
            SalarySyncJob salaryjob = new SalarySyncJob();
            salaryjob.AffairID = new Guid(GetStringFromArgs(job.ArgsString, "id"));
            salaryjob.SynObjID = employee.ID;
            salaryjob.Language = langstr;
            salaryjob.OpType = AffairOperationType.Retire;
            salaryjob.StartTime = effectiveTime;
            salaryjob.SyncType = SalarySyncType.Retire;
            var salaryJob = new SynchronizeSalaryAffair();
            salaryJob.AddSalaryJobAfterAffair(salaryjob);
        }


        #endregion
        #endregion


        /// <summary>
        /// 事务性暂存动作处理
        /// </summary>
        /// <returns></returns>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data,Guid pId)
        { 
            // Clears business data already stored for this process instance, so repeated temp
            // saves replace the row instead of adding one per save.
            DeleteBusinissData(processIns.Id);

            #region 保存自定义显示内容

            #region 离退休申请基本信息

            // The form key for the retiring employee gives both the employee ID and, via
            // GetString, the displayed name stored below.
            ProcessFormKeyData dataKey = GetKeyData(processIns.ProcessId, "离退休人员");

            // Retirement date must parse from the form text; an unparsable value throws before
            // anything is written.
            Employee empBind = Employee.GetEmployee(data.GetID(dataKey));
            //离退日期
            DateTime retiredate = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "离退日期")));
            // The source type is stored in FSourceType and later read back by SaveWithTrans
            // through the Retire record to choose the internal-only steps.
            int FSourceType = GetSourceType(data);


            // 数据库保存字符串
            string strSql = @"
                        INSERT INTO Wf_biz_RetireInfo
                            (ID, EM_ID, EmployeeName,UnitID,Unit,PositionID,Position,
		                        JobID,JobName,JobLevelID,JobLevelName,JobTitleID,JobTitle,JobTitleClassID,JobTitleClass, 		
                            RetireType,RetireDate,RetireReason,ApplicationDate,ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ? ,0 ,?,?,?,?,?)
				                        ";

            //职位
            ProcessFormKeyData key = GetKeyData(processIns.ProcessId, "职位"); 
            ProcessFormKeyData unitkey = GetKeyData(processIns.ProcessId, "部门"); 
            ProcessFormKeyData outKey = GetKeyData(processIns.ProcessId, "离退休后管理部门");
            // A form without the post-retirement managing unit key is rejected here, before the
            // insert.
            if (outKey == null)
            {
                throw new Exception(HRResource.GetResource("离退休后管理部门没有设置，请查实！", "009004025815"));
            }

            // Job comes from the position chosen on the form, while job level and speciality below
            // come from the employee's current records.
            Position PositionBind = Position.GetPosition(data.GetID(key));//root
            Job jobBind = PositionBind.Job;//职务
            JobLevel joblevelBind = empBind.WorkInfo.JobLevel;//职级
            Speciality.EmployeeSpeciality employeeSpecialityBind = Speciality.GetEmployeeSpeciality(empBind);
            // Each missing link in employee speciality, title and category yields a null here, and
            // the insert then stores Guid.Empty and a null name for it.
            Speciality special = employeeSpecialityBind == null ? null : employeeSpecialityBind.Title;
            SpecialCategory specialcategy = special == null ? null : special.Category;
            string remarkString = "";
            remarkString = data.GetString(GetKeyData(processIns.ProcessId, "备注"));
            ProcessFormKeyData retireKey = GetKeyData(processIns.ProcessId, "离退类别");

            // Names kept in inherited fields for the base class; they repeat the values written to
            // the EmployeeName, Unit and Position columns.
            m_employeeName = data.GetString(dataKey);
            m_employeeUnitName = data.GetString(unitkey);
            m_employeePositionName = data.GetString(key);

            // @add 2009年5月25日 开始记录 离退申请审批通过时间的参数的赋值
            DateTime retiredDate = base.GetSynPaDate(processIns.ProcessId, data, "离退日期");


            // The ? placeholders are positional, so the parameter order must match the column
            // list: 20 values, the literal 0 for IsValidStatus, then five more.
            DbUtils.RunCommand(strSql,
              //ID
              DbUtils.MakeGuidInParam("Id", pId),

                //EmpID
              DbUtils.MakeGuidInParam("EM_ID", empBind.ID),

              //EmployeeName
              DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(dataKey),50), 

              //UnitID
              DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitkey)),
              //Unit
              DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitkey),50),
              //px
              DbUtils.MakeGuidInParam("PositionID", data.GetID(key)),

              //Position
              DbUtils.MakeNVarCharInParam("PositionName", data.GetString(key),50), 

              //JobID
              DbUtils.MakeGuidInParam("JobID", jobBind == null ? Guid.Empty : jobBind.ID),

                //Job
              DbUtils.MakeNVarCharInParam("JobName", jobBind == null ? null : jobBind.Name,50),
             
                //RankID
              DbUtils.MakeGuidInParam("JobLevelID", joblevelBind == null ? Guid.Empty : joblevelBind.ID),

             //Rank
              DbUtils.MakeNVarCharInParam("JobLevelName", joblevelBind == null ? null : joblevelBind.Name,50), 


                //QualificationID
              DbUtils.MakeGuidInParam("JobTitleID", special == null ? Guid.Empty : special.ID),

              //Qualification
              DbUtils.MakeNVarCharInParam("JobTitle", special == null ? null : special.Name, 50), 

              //QualificationCateID
              DbUtils.MakeGuidInParam("JobTitleClassID", specialcategy==null?Guid.Empty:specialcategy.ID),
              //QualificationCateID
              DbUtils.MakeNVarCharInParam("JobTitleClass", specialcategy == null ? null : specialcategy.Name,50), 

              //RetireType
              DbUtils.MakeNVarCharInParam("RetireType", data.GetString(retireKey), 50), 

              //RetireDate
              DbUtils.MakeDateTimeInParam("RetireDate", retiredate), 

              //RetireReason
              DbUtils.MakeGuidInParam("RetireReason", data.GetID(GetKeyData(processIns.ProcessId, "离退原因"))), 
                
               //ApplicationDate
              DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime),
              //ApproveDate
              DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now), 

              //Description
              DbUtils.MakeNVarCharInParam("Description", remarkString, 2000),

            //离退休人员离退休后管理部门id
            DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outKey)),
                //离退类别id
            DbUtils.MakeGuidInParam("TypeID", data.GetID(retireKey)),
            DbUtils.MakeInt32InParam("", FSourceType),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", retiredDate)

              );

            #endregion

            #region 保存自定义显示内容

            // Custom form fields are stored under the same ID as the request row.
            SaveUserField(pId, processIns.ProcessId, data);

            #endregion

            #endregion
        }
        #region 流程过程

        /// <summary>
        /// 提交处理动作
        /// </summary>
        /// <returns></returns>
        public override void Handle(ProcessInstance processIns, IProcessData data,Guid pId)
        {

            #region 开始调度

            // The job is queued before any row is written; its start time is the form's retirement
            // date and its arguments name pId as the request ID.
            JobEntry entry = GetJobEntry(processIns, pId);
            SimpleSchedulerService.Instance.AddJob(entry);

            #endregion

            #region 保存自定义显示内容

            #region 离退休申请基本信息

            //获取离退休人员
            ProcessFormKeyData dataKey = GetKeyData(processIns.ProcessId, "离退休人员");

            Employee empBind = Employee.GetEmployee(data.GetID(dataKey));
            int FSourceType = GetSourceType(data);

            #region 将过去由于意外终止而没有删除的本实例相关的业务数据删除

            // Removes the employee's still-pending rows in the dimission, fire, retire and
            // inactive-service tables, leaving at most one pending request of these kinds once
            // this one is saved.
            string sqlDeleteDimissionInfoData = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            sqlDeleteDimissionInfoData = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            #endregion

            // TempSaveData clears data for processIns.Id but inserts the row under pId, which is
            // the ID the queued job will later load.
            TempSaveData(processIns, data, pId);

            //记录操作日志
            SaveRefEmpInfo(empBind.ID, processIns.ProcessId, processIns.Id, data);

            #region 更新编制信息

            //外部申请不加编制
            if (FSourceType == 0)
            {
                //离职时更新编制信息
                UpdateEmpContInfo(data.GetID(GetKeyData(processIns.ProcessId, "职位")), empBind.ID, false, "retireInNumberOwner", "retireOwner");
            }

            #endregion

            #endregion

            #endregion

            // The employee is loaded again only to log the name and code.
            var getEmp1 = Employee.GetEmployee(data.GetID(dataKey));
            LogProxy.Info("HRC00026", string.Format(HRResource.GetResource("申请离退休：{0}({1})", "009004054772"), getEmp1.Name, getEmp1.Code));
        }

        /// <summary>
        /// 提交审批处理动作
        /// </summary>
        /// <returns></returns>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            #region 保存自定义显示内容

            #region 离退休申请

            // This overload uses the process instance ID both for the scheduled job and for the
            // inserted row.
            Guid id = processIns.Id;

            // Clears data already stored for this instance, since DoAfterProcessComplate calls
            // this overload after temp saves may have written a row with the same ID.
            DeleteBusinissData(id);

            #region 开始调度

            // The job arguments use CurrentUser as the operator, unlike the overload that takes a
            // user account.
            var entry = GetJobEntry(processIns, id);
            SimpleSchedulerService.Instance.AddJob(entry);

            #endregion

            // Form keys here are resolved from the process definition object rather than the
            // process ID.
            Process currPro = processIns.Definition;

            //获取离退休人员
            ProcessFormKeyData dataKey = GetKeyData(currPro, "离退休人员");

            Employee empBind = Employee.GetEmployee(data.GetID(dataKey));
            //离退日期
            DateTime retiredate = DateTime.Parse(data.GetString(GetKeyData(currPro, "离退日期")));
            int FSourceType = GetSourceType(data);

            #region 将过去由于意外终止而没有删除的本实例相关的业务数据删除

            string sqlDeleteDimissionInfoData = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            sqlDeleteDimissionInfoData = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            #endregion

            // 数据库保存字符串
            string strSql = @"
                        INSERT INTO Wf_biz_RetireInfo
                            (ID, EM_ID, EmployeeName, UnitID, Unit, PositionID,Position,JobID,JobName,JobLevelID,JobLevelName, 
		                        JobTitleID, JobTitle,JobTitleClassID, JobTitleClass, 		
                            RetireType, RetireDate, RetireReason, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)   
                        VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ? ,0 ,?,?,?,?,?)
				                        ";

            //职位
            ProcessFormKeyData key = GetKeyData(currPro, "职位"); 
            ProcessFormKeyData unitkey = GetKeyData(currPro, "部门"); 
            ProcessFormKeyData outKey = GetKeyData(currPro, "离退休后管理部门");

            // Same field mapping as TempSaveData; unlike the other overloads, the row is written
            // inline, so SaveUserField and SaveRefEmpInfo are not called here.
            Position PositionBind = Position.GetPosition(data.GetID(key));//root
            Job jobBind = PositionBind.Job;//职务
            JobLevel joblevelBind = empBind.WorkInfo.JobLevel;//职级
            Speciality.EmployeeSpeciality employeeSpecialityBind = Speciality.GetEmployeeSpeciality(empBind);
            Speciality special = employeeSpecialityBind == null ? null : employeeSpecialityBind.Title;
            SpecialCategory specialcategy = special == null ? null : special.Category;
            string remarkString = "";
            remarkString = data.GetString(GetKeyData(currPro, "备注"));
            ProcessFormKeyData retireKey = GetKeyData(currPro, "离退类别");

            // @add 2009年5月25日 开始记录 离退申请审批通过时间的参数的赋值
            DateTime retiredDate = base.GetSynPaDate(processIns.ProcessId, data, "离退日期");


            // Same positional order as in TempSaveData: 20 values, literal 0, then five more.
            DbUtils.RunCommand(strSql,
              //ID
              DbUtils.MakeGuidInParam("Id", id),

                //EmpID
              DbUtils.MakeGuidInParam("EM_ID", empBind.ID),


              //EmployeeName
              DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(dataKey), 50), 

              //UnitID
              DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitkey)),
              //Unit
              DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitkey), 50), 
              //px
              DbUtils.MakeGuidInParam("PositionID", data.GetID(key)),
                //Position
              DbUtils.MakeNVarCharInParam("PositionName", data.GetString(key), 50), 

              //JobID
              DbUtils.MakeGuidInParam("JobID", jobBind == null ? Guid.Empty : jobBind.ID),

                //Job
              DbUtils.MakeNVarCharInParam("JobName", jobBind == null ? null : jobBind.Name,50), 

             
                //RankID
              DbUtils.MakeGuidInParam("JobLevelID", joblevelBind == null ? Guid.Empty : joblevelBind.ID),

             //Rank
              DbUtils.MakeNVarCharInParam("JobLevelName", joblevelBind == null ? null : joblevelBind.Name,50),


                //QualificationID
              DbUtils.MakeGuidInParam("JobTitleID", special == null ? Guid.Empty : special.ID),

              //Qualification
              DbUtils.MakeNVarCharInParam("JobTitle", special == null ? null : special.Name, 50),

              //QualificationCateID
              DbUtils.MakeGuidInParam("JobTitleClassID", specialcategy==null?Guid.Empty:specialcategy.ID),

              //QualificationCateID
              DbUtils.MakeNVarCharInParam("JobTitleClass", specialcategy == null ? null : specialcategy.Name, 50), 

              //RetireType
              DbUtils.MakeNVarCharInParam("RetireType", data.GetString(retireKey), 50), 


                //RetireDate
              DbUtils.MakeDateTimeInParam("RetireDate", retiredate), 

                //RetireReason
              DbUtils.MakeGuidInParam("RetireReason", data.GetID(GetKeyData(currPro, "离退原因"))), 
                
               //ApplicationDate
              DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime),
              //ApproveDate
              DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now), 

              //Description
              DbUtils.MakeNVarCharInParam("Description", remarkString, 2000),

            //离退休人员离退休后管理部门id
            DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outKey)),

                //离退类别id
            DbUtils.MakeGuidInParam("TypeID", data.GetID(retireKey)),
            DbUtils.MakeInt32InParam("", FSourceType),
            DbUtils.MakeDateTimeInParam("FPAEffectiveDate", retiredDate));

            #region 更新编制信息

            //内部申请才加编制
            if (FSourceType == 0)
            {
                //离职时更新编制信息
                UpdateEmpContInfo(data.GetID(GetKeyData(processIns.ProcessId, "职位")), empBind.ID, false, "retireInNumberOwner", "retireOwner");
            }

            #endregion

            #endregion

            #endregion

            // Logs the same application message as the other overloads.
            var getEmp = Employee.GetEmployee(data.GetID(dataKey));
            LogProxy.Info("HRC00026", string.Format(HRResource.GetResource("申请离退休：{0}({1})", "009004054772"), getEmp.Name, getEmp.Code));
        }
        /// <summary>
        /// Same flow as the pId overload, but the operator written into the job arguments is
        /// resolved from userAccount, and the process instance ID serves as the request ID.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {

            #region 保存自定义显示内容

            #region 离退休申请

            Guid id = processIns.Id;

            #region 开始调度

            // Passing userAccount selects the MakeJobEntryArgs variant that resolves the operator
            // through GUIUser.
            var entry = GetJobEntry(processIns, userAccount, id);

            SimpleSchedulerService.Instance.AddJob(entry);

            #endregion

            //获取离退休人员
            ProcessFormKeyData dataKey = GetKeyData(processIns.ProcessId, "离退休人员");

            Employee empBind = Employee.GetEmployee(data.GetID(dataKey));
           
            int FSourceType = GetSourceType(data);

            #region 将过去由于意外终止而没有删除的本实例相关的业务数据删除

            string sqlDeleteDimissionInfoData = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            sqlDeleteDimissionInfoData = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));


            sqlDeleteDimissionInfoData = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sqlDeleteDimissionInfoData, DbUtils.MakeGuidInParam(string.Empty, empBind.ID));

            #endregion

            // Writes the row under the process instance ID, which matches the ID placed in slot 3
            // of the job arguments.
            TempSaveData(processIns, data, id);

            //记录操作日志
            SaveRefEmpInfo(empBind.ID, processIns.ProcessId, processIns.Id, data);


            #region 更新编制信息

            //外部申请不加编制
            if (FSourceType == 0)
            {

                //离职时更新编制信息
                UpdateEmpContInfo(data.GetID(GetKeyData(processIns.ProcessId, "职位")), empBind.ID, false, "retireInNumberOwner", "retireOwner");
            }
            #endregion
            #endregion

            #endregion

            var getEmp2 = Employee.GetEmployee(data.GetID(dataKey));
            LogProxy.Info("HRC00026", string.Format(HRResource.GetResource("申请离退休：{0}({1})", "009004054772"), getEmp2.Name, getEmp2.Code));
        }

        /// <summary>
        /// 获取业务对象民称动作
        /// </summary>
        /// <returns></returns>
        public override User GetBizObject(ProcessInstance processIns)
        {
            // The business object is the user bound to the retiring-employee form key.
            return base.GetBizObject(processIns, "离退休人员");
        }

        /// <summary>
        /// 做数据合法性检查
        /// </summary>
        /// <returns></returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // Defaults to valid with no message; only one case below sets false.
            bool isOk = true;
            message = null;

            ProcessFormKeyData payrollSyncDateKey = GetKeyData(processId, "同步工资生效日期");//离岗薪资同步日期
            ProcessFormKeyData leaveKey = GetKeyData(processId, "离退日期"); //离岗日期


            // A process whose form has no salary-sync date key passes this check.
            if (payrollSyncDateKey == null)
            {
                isOk = true;
            }
            else
            {
                // An empty sync date also passes, and SaveWithTrans then falls back to the job
                // start time.
                if (string.IsNullOrEmpty(data.GetString(payrollSyncDateKey)))
                {
                    isOk = true;
                }
                else if (DateTime.Parse(data.GetString(payrollSyncDateKey)) < DateTime.Parse(data.GetString(leaveKey)))
                {
                    // Rejects a sync date earlier than the retirement date; for example, a sync
                    // date one day before retirement returns false with this message, while the
                    // same day passes.
                    message = HRResource.GetResource("同步工资生效日期必须大于等于离退日期！", "009004052706");
                    isOk = false;
                }
                else
                {
                    isOk = true;
                }
            }

            return isOk;
        }

        /// <summary>
        /// 由表单处理动作中获取要处理的人员ID
        /// </summary>
        /// <returns></returns>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // Returns the ID bound to the retiring-employee key.
            return data.GetID(GetKeyData(processID, "离退休人员"));
        }
        #endregion

        #region IAfterActivity 成员

        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            #region 发送任务到工作列表

            // Sends the first approver a task whose subject joins the localised prefix, the
            // employee name and the suffix.
            SendTask(processIns,
                HRResource.GetResource("请审批 ", "009004025369")
                + GetBizObjectName(processIns) + HRResource.GetResource(" 的离退休申请！", "009004025810"),
             HRResource.GetResource("离退休申请!", "009004025811"),
             HRResource.GetResource("查看", "009004025669"));

            #endregion

            // The base hook runs after the task is sent.
            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns
            , ActivityInstance from)
        {
            #region 发送消息

            string subject = HRResource.GetResource("回复: 请审批 ", "009004025678")
                + GetBizObjectName(processIns) + HRResource.GetResource(" 的离退休申请！", "009004025810");

            // The message frame is filled with the rejection text, the restart link and the link
            // caption, in that order.
            string msgFrame = string.Format(base.GetMessageFrame(),
                HRResource.GetResource("你的离退休申请被打回", "009004025812"),
                GetRestartUrl(processIns),
                HRResource.GetResource("查看结果", "009004025651"));

            // Sent under the NoAgree condition, since this hook runs when a request is sent back.
            SendMessage(processIns, subject, msgFrame, new Conditions[] { Conditions.NoAgree, default(Conditions) });

            #endregion
        }

        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            #region 发送消息

            string subject = GetBizObjectName(processIns)
                + HRResource.GetResource("的离退休申请已经被批准！", "009004025813");

            string body = MakeMessageBody(processIns.StartActivityInstance,
                GetBizObjectName(processIns) + HRResource.GetResource("的离退休申请已经被批准！", "009004025813"),
                HRResource.GetResource("查看结果", "009004025651"));

            // Approval notice is sent under the Agree condition before the business data is
            // written.
            SendMessage(processIns, subject, body, new Conditions[] { Conditions.Agree, default(Conditions) });

            #endregion

            #region 时期业务信息

            // Final approval runs the two-argument Handle, which rewrites the request row and
            // queues the retirement job.
            Handle(processIns, processIns.ProcessData);

            #endregion
        }

        public override void DoAfterActivityInsTrans(ProcessInstance processIns
            , ActivityInstance from)
        {
            #region 发送任务到工作列表

            // Each transfer to a later activity sends the same task text as process creation.
            SendTask(processIns,
                HRResource.GetResource("请审批 ", "009004025369")
                + GetBizObjectName(processIns) + HRResource.GetResource(" 的离退休申请！", "009004025810"),
             HRResource.GetResource("离退休申请!", "009004025811"),
             HRResource.GetResource("查看", "009004025669"));

            #endregion
        }

        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";

            // Outputs start as empty strings; an exception in any lookup is swallowed, keeping
            // values already read, so the name can be set while unit and position stay empty.
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "离退休人员"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "部门"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "职位"));

            }
            catch
            {
            }
        }

        #endregion

        #region 辅助函数

        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            IProcessData processData = processIns.ProcessData;
            // Start time comes from the raw retirement-date text, while slot 5 of the arguments
            // uses GetSynPaDate for the same key.
            DateTime startTime = DateTime.Parse(processData.GetString(ProcessFormKeyData.GetInstance(
                            processIns.ProcessId, "离退日期")));
            // Job type is this handler, so the scheduler's Execute runs SaveWithTrans for the
            // entry.
            return new JobEntry(startTime,
                                GetType(),
                                MakeJobEntryArgs(processData, processIns.ProcessId, id));
        }
        /// <summary>
        /// 生成任务参数字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            // Seven slots joined with commas: employee, operator, managing unit, request ID, an
            // always-empty slot, the yyyy-MM-dd date and the language; GetStringFromArgs reads
            // them by these positions.
            object[] argParts = {
					data.GetID(ProcessFormKeyData.GetInstance(processId, "离退休人员")).ToString(),",", //待离退休人员ID
								CurrentUser.ID,",", //操作人员ID
                            data.GetID(ProcessFormKeyData.GetInstance(processId, "离退休后管理部门")).ToString(),",",//离退休后管理部门
                            id.ToString(),",", //离退休申请业务单据ID
                            string.Empty, ",", //备注
                            GetSynPaDate(processId, data, "离退日期").ToString("yyyy-MM-dd"),",", 
							CurrentLanguage//启动作业调度的员工当前语言
						};

            // Concatenation of the alternating values and "," gives a string that splits into
            // exactly seven parts, unless a value itself contains a comma.
            return string.Concat(argParts);
        }



        /// <summary>
        /// Same as the other GetJobEntry, but the operator is resolved from userAccount.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
        {
            IProcessData processData = processIns.ProcessData;
            DateTime startTime = DateTime.Parse(processData.GetString(ProcessFormKeyData.GetInstance(
                            processIns.ProcessId, "离退日期")));
            return new JobEntry(startTime,
                                GetType(),
                                MakeJobEntryArgs(processData, processIns.ProcessId, userAccount, id));
        }
        /// <summary>
        /// 生成任务参数字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processid, string userAccount, Guid id)
        {
            // Slot order must match the other MakeJobEntryArgs, because both are read by the same
            // GetStringFromArgs.
            object[] argParts = {
					data.GetID(ProcessFormKeyData.GetInstance(processid, "离退休人员")).ToString(),",", //待离退休人员ID
								GUIUser(userAccount).ID,",", //操作人员ID
                                data.GetID(ProcessFormKeyData.GetInstance(processid, "离退休后管理部门")).ToString(),",",//离退休后管理部门
                                id.ToString(),",", //离退休申请业务单据ID
                                string.Empty,",", //备注
                                GetSynPaDate(processid, data, "离退日期").ToString("yyyy-MM-dd"),",", 
							CurrentLanguage//启动作业调度的员工当前语言
						};

            return string.Concat(argParts);
        }

        /// <summary>
        /// Looks up a value by its fixed slot in the comma-split argument string; an unknown name
        /// returns null.
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            // Empty slots survive the split, so the empty slot 4 still counts and the language
            // lands in slot 6.
            string[] param = argsString.Split(',');
      
            // Language lookup depends on the part count: seven or more parts read slot 6, fewer
            // read slot 5; fewer than six parts, or an empty slot, gives "zh-chs".
            if (argName == "#")
                if(param.Length<7)
                {
                    // For example, a six-part string with a value in slot 5 returns that value,
                    // while a five-part string returns "zh-chs".
                    if(param.Length<6||param[5]==null||param[5]=="")
                    {
                        return "zh-chs";
                    }
                    return param[5];
                }
                else
                {
                    if(param[6]==null||param[6]=="")
                    {
                        return "zh-chs";
                    }
                    return param[6];
                }


            // Operator, employee, managing unit and request ID are read from slots 1, 0, 2 and 3
            // without a length check.
            if (argName == "操作人")
                return param[1];

            if (argName == "ToDEleted")
                return param[0];

            if (argName == "离退休后管理部门")
                return param[2];

            if (argName == "id")
                return param[3];

            // Slot 4 is returned when present; strings built by MakeJobEntryArgs always leave it
            // empty.
            if (argName == "离退原因")
            {
                if(param.Length>=5)
                {
                return param[4];
                }
                return "";
            }

            // With fewer than seven parts this returns an empty string, which makes SaveWithTrans
            // keep the job start time as the salary effective date.
            if (argName == "同步工资生效日期")
            {
                if (param.Length >= 7)
                return param[5];
                return "";
            }
            

            return null;
        }
        #endregion


        #region 使用的表单自由表单键值对象

        /// <summary>
        /// 是否是指定的流程用的数据键
        /// </summary>
        /// <param name="process">流程</param>
        /// <param name="keyData">要判断的键</param>
        /// <returns></returns>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            // The three names listed here are reported as not needed; every other key name returns
            // true.
            switch (keyData.Name)
            {
                case "职称":
                    return false;
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// 是否是指定的流程用的数据键
        /// </summary>
        /// <param name="keyData">要判断的键</param>
        /// <returns></returns>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            // Same three exclusions as the overload that takes a process, so both overloads give
            // the same answer for a given key name.
            switch (keyData.Name)
            {
                case "职称":
                    return false;
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }
        #endregion

    }
}
