/*
 * Runs an approval workflow that takes an employee out of active service, in two stages. When a
 * request is approved or submitted, a Handle overload clears the employee's other pending rows
 * (IsValidStatus 0) in four workflow tables. It then inserts one pending row into
 * wf_biz_inunactivatedserviceinfo and schedules a JobEntry for the 不在职开始日期 date. When the
 * scheduler fires, Execute runs SaveWithTrans in a transaction, which flags that row valid and
 * rewrites the employee's status, position link, rights, history and salary sync. The two stages
 * share only the row ID and a comma-joined argument string. MakeJobEntryArgs builds that string
 * and GetStringFromArgs parses it by position, so both must keep the same field order.
 */
using System;
using System.Collections;

using Kingdee.K3.HR.Common.Log;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.Data;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Besides the workflow callbacks from DefaultHandler, it implements IScheduledJob; the job
    /// entries it schedules carry this.GetType(), and Execute is the method that does the deferred
    /// work for them.
    /// </summary>
    public class InToUnHandler : DefaultHandler, IScheduledJob 
	{
        /// <summary>
        /// Fixed value reported through Index; it is returned unchanged and not used elsewhere in
        /// this class.
        /// </summary>
        private static readonly int INDEX = 8;
        
        public InToUnHandler() { }

        /// <summary>
        /// Hands back a new handler each time, so fields set during one call (such as the m_ name
        /// fields written in TempSaveData) are not shared with other instances.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new InToUnHandler(); }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        public override string Name
        {
            // Display name is looked up through HRResource by resource code, with the Chinese text
            // given as the default.
            get { return HRResource.GetResource("在职转不在职审批", "009004025689"); }
        }

        public override string TableName
        {
            // The table that every Handle overload and TempSaveData insert into, and whose pending
            // rows SaveWithTrans later marks valid.
            get { return "wf_biz_inunactivatedserviceinfo"; }
        }


        #region 异步处理入离职
        /// <summary>
        /// 执行周期任务
        /// </summary>
        public void Execute(JobEntry job)
        {
            // Creates the transaction wrapper that SaveWithTrans runs inside.
            RunInTransaction trans = new RunInTransaction();

            // The job travels as the only element of the params array; SaveWithTrans casts element
            // 0 back to JobEntry, so the array order must stay as is.
            trans.Run(new RunInTransactionWithParamsDelegate(SaveWithTrans), new object[] { job });

            // Dispose is only reached after Run returns normally.
            trans.Dispose();
        }

        /// <summary>
        /// 带事务处理的保存执行
        /// </summary>
        /// <param name="paramsList"></param>
        private void SaveWithTrans(params object[] paramsList)
        {
            // The precondition is that paramsList[0] is the JobEntry passed by Execute; anything
            // else throws on the cast.
            JobEntry job = (JobEntry)paramsList[0];

            // Field 4 of the argument string is the row ID that Handle inserted into
            // wf_biz_inunactivatedserviceinfo (the process instance ID or pId). InToUn loads that
            // pending row, and employee, position, employee type and manage unit below come from
            // it.
            Guid id = new Guid(this.GetStringFromArgs(job.ArgsString, "id"));
            InToUn e = new InToUn(id);
            if (e == null)
            {
                return;
            }

            ArrayList ids = new ArrayList(1);
            ids.Add(e.EM_ID.ToString());
            EmployeeRecorder recorder = new EmployeeRecorder();

            // Field 1 is the operator: CurrentUser.ID or the user resolved from userAccount,
            // depending on which MakeJobEntryArgs built the string.
            Guid opID = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));
            // The "#" lookup returns the language token, falling back to "zh-chs" when it is
            // absent or empty; it also drives the resource text used for reasons below.
            recorder.CurrentLanguage = GetStringFromArgs(job.ArgsString, "#");
            recorder.OperatorID = opID;
            // The employee is loaded once here, and newEm.ID keys every later update in this
            // method.
            Employee newEm = Employee.GetEmployee(e.EM_ID);
            //在职转不在职的特殊性，due日期记录入库的日期，如果延期操作后，
            //intodate和due日期就会不一致，无法自动增加工龄。
            DateTime dt = job.StartAtTime;
            // Field 2 of the argument string is the position ID taken from the form when the job
            // was scheduled.
            Position position = Position.GetPosition(new Guid(GetStringFromArgs(job.ArgsString, "职位")));
            // Records the leave with the scheduled start time as its date and a localized reason
            // in the job's language.
            recorder.OuterCompany(newEm, position, dt, HRResource.GetResource("在职转不在职", "009004025700", GetStringFromArgs(job.ArgsString, "#")));
            string[] emIds = new string[] { e.EM_ID.ToString() };
            // Applies the "intoun" change to this single employee as of the same date dt used
            // throughout the method.
            Employee.ChangeEmpInfo(emIds, dt, "intoun");

            //更新备注中不在职记录
            string sql = @" Update wf_biz_inunactivatedserviceinfo set IsValidStatus = 1 where EM_ID =? and IsValidStatus = 0";
            // Turns this employee's pending rows (IsValidStatus 0) into valid ones (1). Because
            // each Handle deletes status-0 rows before inserting, valid rows accumulate as history
            // and at most one pending row remains per employee.
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, newEm.ID));
            //解除试用期管理
            EmployeeWorkInfo.SetIndueDateToNullWhenIsProbation(newEm.ID);
            //插入职员履历
            string historysql = "SP_HR_InPositionhistoryInfo";
            // Adds a position history entry through the stored procedure, passing OptType 23 as
            // given, the employee, dt as the date and an empty EnterType.
            DbUtils.RunStoredProcedure(historysql,
                DbUtils.MakeInt32InParam("@OptType", 23)
                , DbUtils.MakeGuidInParam("@EmpID", newEm.ID)
                , DbUtils.MakeDateTimeInParam("@AppDate", dt)
                , DbUtils.MakeGuidInParam("@EnterType", Guid.Empty)
                );

            // Called after OuterCompany, once the operator and language were set on the recorder
            // at the top of the method.
            recorder.Record();

            // Table and field rights of the employee are removed; nothing in this method restores
            // them.
            TableRight.DeleteTableRightOfEmployee(newEm.ID);
            FieldRight.DeleteFieldRightOfEmployee(newEm.ID);
            //更新始职位人数

            Guid positionId = e.PositionID;
            // Uses the position stored on the pending row; the flag is true here, while the pId
            // Handle overload calls the same method with false when the request is filed.
            UpdateEmpContInfo(positionId, e.EM_ID, true, "inToUnActInNumberOwner", "inToUnActOwner");



            //更新职员类型
            int empTypeId = e.EmpType;

            // Reads whether the stored employee type counts toward position headcount; the id is
            // converted to tinyint on the database side.
            sql = "select inpositionnumber from hm_em_worktype where id=convert(tinyint,?)";

            // The scalar result is turned into text before comparing, so the flag check depends on
            // its string form.
            string isIn = DbUtils.RunScalarCommand(sql,
                                 Isolation.ReadCommitted,
                                 DbUtils.MakeInt32InParam("", empTypeId)).ToString();
            int isInPositionNumber = 0;
            // Case-insensitive match: a boolean true read back as "True" becomes 1, and any other
            // text leaves 0.
            if (isIn.ToLower() == "true")
            {
                isInPositionNumber = 1;
            }

            // Writes the employee type from the pending row into the employee's work info.
            sql = "update hm_em_workinfo set type_=? where em_id=?";
            DbUtils.RunCommand(sql,
                DbUtils.MakeInt32InParam("", empTypeId),
                DbUtils.MakeGuidInParam("", newEm.ID));

            // All position links of the employee are removed first, so that after the insert below
            // the employee has exactly one link.
            sql = "delete from org_position_employee where emid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", newEm.ID));

            //添加职位员工关系数据
            sql = @"insert into org_position_employee(positionid,emid,isprimary,index_,isinludedinpositionsetting,isinludedinunitcount,temptransfertype)
						values(?,?,1,-1,?,0,null)";
            // The new link is primary, index_ -1, headcount flag from the employee type, unit
            // count 0 and no temporary transfer type. It therefore matches the isPrimary=1 and
            // tempTransfertype-is-null filter that GetConditionValue queries.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("", positionId),
                DbUtils.MakeGuidInParam("", newEm.ID),
                DbUtils.MakeInt16InParam("", (Int16)isInPositionNumber));

            //更新员工所在部门所负责的职员
            SetOutOfPositionManageUnit(e.EM_ID, e.OutOfPositionManageUnitID, OutOfPositionType.InToUn, e.ID);



            //结束兼职记录
            Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.PositionParttime parttime = new Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.PositionParttime();
            // Part-time assignments are closed as of dt with the same localized reason and
            // operator as the main change.
            parttime.EndPartTimeInfo(newEm.ID, dt, HRResource.GetResource("在职转不在职", "009004025700", GetStringFromArgs(job.ArgsString, "#")), opID);

            //记录历史记录
            HistoryControl recoder = new HistoryControl(HistoryControl.InToUnType, newEm.ID, newEm.ID);
            recoder.Save();
            string idcode = newEm.IDCardID;
            // Falls back to the passport number when the ID card number is null or empty, so
            // RecordEmp always gets one of the two.
            if (idcode == null || idcode.Length == 0)
            {
                idcode = newEm.Passport;
            }
            recoder.RecordEmp(newEm.ID, idcode, HistoryControl.InToUnType, opID);

            #region 异步同步工资
            // 同步工资
            string hisDate = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
            // Default effective date is the job's start time, which GetJobEntry set from 不在职开始日期.
            DateTime asyncStartDate = job.StartAtTime;
            if (!string.IsNullOrEmpty(hisDate))
            {
                // Example: a 7-field string whose field 5 is a yyyy-MM-dd date makes that date the
                // sync start; an empty value keeps StartAtTime.
                asyncStartDate = DateTime.Parse(hisDate);
            }
            string lan = GetStringFromArgs(job.ArgsString, "#");

            // Salary sync is queued as a confirm operation for the same row ID and employee, after
            // all the HR changes above have run.
            SalarySyncJob syncJob = new SalarySyncJob();
            syncJob.AffairID = id;
            syncJob.SynObjID = e.EM_ID;
            syncJob.Language = lan;
            syncJob.OpType = AffairOperationType.Confirm;
            syncJob.StartTime = asyncStartDate;
            syncJob.SyncType = SalarySyncType.可维护信息;

            SynchronizeSalaryAffair syncManager = new SynchronizeSalaryAffair();
            syncManager.AddSalaryJobAfterAffair(syncJob);
            #endregion

        }
        #endregion
        /// <summary>
        /// Reached from DoAfterProcessComplate after final approval. The job is scheduled before
        /// any data is written, using the process instance ID as the row ID, so the row inserted
        /// below and the scheduled job share that ID.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            Guid id = processIns.Id;
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, id));
            // Removes business data already stored under this instance ID before the fresh insert.
            this.DeleteBusinissData(id);
            Process process = processIns.Definition;
            ProcessFormKeyData empKeyData = this.GetKeyData(process, "不在职对象");
            ProcessFormKeyData positionKeyData = this.GetKeyData(process, "职位");
            ProcessFormKeyData unitKeyData = this.GetKeyData(process, "部门");

            // The employee from the form keys the clean-up deletes and the job and title lookups
            // below.
            Employee emp2 = Employee.GetEmployee(data.GetID(empKeyData));

            ProcessFormKeyData manageUnitKeyData = this.GetKeyData(process, "在职转不在职后管理部门");

            ProcessFormKeyData empTypeKeyData = this.GetKeyData(process, "职员类型");


            // Stored as InUnActivatedServiceDate; an empty or unparsable form value makes
            // DateTime.Parse throw before anything is inserted.
            DateTime endTime = DateTime.Parse(data.GetString(this.GetKeyData(processIns.ProcessId, "不在职开始日期")));

            //生效日期
            DateTime synDate = GetSynPaDate(processIns.ProcessId, data, "不在职开始日期");

           string  memo;

            memo = data.GetString(this.GetKeyData(process, "备注"));
            // Clears this employee's still-pending (IsValidStatus 0) rows in the dimission, fire,
            // retire and this workflow's tables. After this step only the application being saved
            // is pending; rows already marked 1 are kept.
            string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";

            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            // 26 columns but 25 placeholders, because IsValidStatus is written as the literal 0.
            // Placeholders bind by position, so the argument order below is what maps values to
            // columns, not the names given to DbUtils.
            sql = @"
                        INSERT INTO wf_biz_inunactivatedserviceinfo
                            (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, UnitName,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                InUnActivatedServiceType, InUnActivatedServiceDate, InUnActivatedServiceReason, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,empType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?,?)
				                        ";
            // Job comes from the form's position, while job level and title come from the
            // employee's current records. Each missing one is stored as Guid.Empty and a null name
            // instead of failing.
            Position pos = Position.GetPosition(data.GetID(positionKeyData));
            Job job = pos.Job;
            JobLevel joblevel = emp2.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality speciality = Speciality.GetEmployeeSpeciality(emp2);
            Speciality title = speciality == null ? null : speciality.Title;
            SpecialCategory category = title == null ? null : title.Category;

            // Argument order: identity and org fields, four ID/name pairs, type, start date,
            // reason, notice date, instance creation time as ApplicationDate, the current time as
            // ApproveDate, memo (up to 2000), manage unit, employee type and sync date.
            DbUtils.RunCommand(sql,
                            DbUtils.MakeGuidInParam("Id", id),
                            DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empKeyData)),
                            DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empKeyData), 50),
                            DbUtils.MakeGuidInParam("PositionID", data.GetID(positionKeyData)),
                            DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionKeyData), 50),
                            DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
                            DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50),
                            DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                            DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", joblevel == null ? Guid.Empty : joblevel.ID),
                            DbUtils.MakeNVarCharInParam("JobName", joblevel == null ? null : joblevel.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", title == null ? Guid.Empty : title.ID),
                            DbUtils.MakeNVarCharInParam("JobName", title == null ? null : title.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", category == null ? Guid.Empty : category.ID),
                            DbUtils.MakeNVarCharInParam("JobName", category == null ? null : category.Name, 50),
                            DbUtils.MakeInt32InParam("EmplyeeName", Convert.ToInt32(data.GetStringID(this.GetKeyData(process, "不在职类别")))),
                            DbUtils.MakeDateTimeInParam("EndTime", endTime),
                            DbUtils.MakeGuidInParam("PositionName", data.GetID(this.GetKeyData(process, "不在职原因"))),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(this.GetKeyData(process, "不在职通知日期")))),
                            DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
                            DbUtils.MakeNVarCharInParam("Description", memo, 2000),
                            DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(manageUnitKeyData)),
                            DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(empTypeKeyData))),
                            DbUtils.MakeDateTimeInParam("PaDate", synDate)
                            );

            // The employee is reloaded by ID only to write its name and code into the log entry.
            Guid empId = data.GetID(empKeyData);
            Employee emp = Employee.GetEmployee(empId);
            LogProxy.Info("HRC00027", string.Format(HRResource.GetResource("申请在职转不在职：{0}({1})", "009004054773"), emp.Name, emp.Code));
        }

        /// <summary>
        /// 保存临时数据
        /// </summary>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Clears business data under the instance ID but inserts under pId. Unlike the Handle
            // overloads, it does not delete pending rows in the other three tables and schedules
            // no job.
            DeleteBusinissData(processIns.Id);
            // Same 26-column insert with the literal 0 status as Handle, so a temporary save also
            // appears as a pending row for the employee.
            string strSql = @"
                        INSERT INTO wf_biz_inunactivatedserviceinfo
                            (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, UnitName,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                InUnActivatedServiceType, InUnActivatedServiceDate, InUnActivatedServiceReason, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,empType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?,?) 
				                        ";

            ProcessFormKeyData keyData_Emp = GetKeyData(processIns.ProcessId, "不在职对象");
            ProcessFormKeyData keyData_OrgUnit = GetKeyData(processIns.ProcessId, "部门");
            ProcessFormKeyData keyData_Position = GetKeyData(processIns.ProcessId, "职位");

            ProcessFormKeyData keyData_MPOrgUnit = GetKeyData(processIns.ProcessId, "在职转不在职后管理部门");

            ProcessFormKeyData keyData_EmpType = GetKeyData(processIns.ProcessId, "职员类型");

            Employee emp = Employee.GetEmployee(data.GetID(keyData_Emp));

            // Parsed before the insert, so an empty start date on a draft throws here.
            DateTime endTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "不在职开始日期")));

            //生效日期
            DateTime synDate = GetSynPaDate(processIns.ProcessId, data, "不在职开始日期");
            

            Position pos = Position.GetPosition(data.GetID(keyData_Position));
            Job job = pos.Job;
            JobLevel joblevel = emp.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality speciality = Speciality.GetEmployeeSpeciality(emp);
            Speciality title = speciality == null ? null : speciality.Title;
            SpecialCategory category = title == null ? null : title.Category;

            // The names are kept on the handler instance after the save; NewInstance gives each
            // caller its own copy.
            m_employeeName = data.GetString(keyData_Emp);
            m_employeeUnitName = data.GetString(keyData_OrgUnit);
            m_employeePositionName = data.GetString(keyData_Position);

            // Description is always an empty string here, so any memo on the form is not stored by
            // a temporary save.
            DbUtils.RunCommand(strSql,
                            DbUtils.MakeGuidInParam("Id", pId),
                            DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData_Emp)),
                            DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData_Emp), 50),
                            DbUtils.MakeGuidInParam("PositionID", data.GetID(keyData_Position)),
                            DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyData_Position), 50),
                            DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(keyData_OrgUnit)),
                            DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(keyData_OrgUnit), 50),
                            DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                            DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", joblevel == null ? Guid.Empty : joblevel.ID),
                            DbUtils.MakeNVarCharInParam("JobName", joblevel == null ? null : joblevel.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", title == null ? Guid.Empty : title.ID),
                            DbUtils.MakeNVarCharInParam("JobName", title == null ? null : title.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", category == null ? Guid.Empty : category.ID),
                            DbUtils.MakeNVarCharInParam("JobName", category == null ? null : category.Name, 50),
                            DbUtils.MakeInt32InParam("EmplyeeName", Convert.ToInt32(data.GetStringID(GetKeyData(processIns.ProcessId, "不在职类别")))),
                            DbUtils.MakeDateTimeInParam("EndTime", endTime),
                            DbUtils.MakeGuidInParam("PositionName", data.GetID(GetKeyData(processIns.ProcessId, "不在职原因"))),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "不在职通知日期")))),
                            DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
                            DbUtils.MakeNVarCharInParam("Description", "", 2000),
                            DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(keyData_MPOrgUnit)),
                            DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(keyData_EmpType))),
                            DbUtils.MakeDateTimeInParam("PaDate", synDate)
                            );

            // User-defined fields are saved under pId, matching the row ID just inserted.
            SaveUserField(pId, processIns.ProcessId, data);
        }

        /// <summary>
        /// Variant keyed by a caller-supplied pId: the job, the inserted row and the saved user
        /// fields all use pId. The business-data delete still uses the instance ID.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));
            this.DeleteBusinissData(processIns.Id);
            ProcessFormKeyData empKeyData = this.GetKeyData(processIns.ProcessId, "不在职对象");
            ProcessFormKeyData positionKeyData = this.GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData unitKeyData = this.GetKeyData(processIns.ProcessId, "部门");
            Employee emp2 = Employee.GetEmployee(data.GetID(empKeyData));
            ProcessFormKeyData manageUnitKeyData = this.GetKeyData(processIns.ProcessId, "在职转不在职后管理部门");

            ProcessFormKeyData empTypeKeyData = this.GetKeyData(processIns.ProcessId, "职员类型");

            // Despite the local name, this is the 不在职开始日期 value and is stored as
            // InUnActivatedServiceDate, as endTime is in the other overload.
            DateTime beginTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "不在职开始日期")));


            //生效日期
            DateTime synDate = GetSynPaDate(processIns.ProcessId, data, "不在职开始日期");
            string memo = "";
            memo = data.GetString(this.GetKeyData(processIns.ProcessId, "备注"));
            // Same four pending-row deletes as the other Handle, run before the insert so only
            // this request stays pending for the employee.
            string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = @"
                        INSERT INTO wf_biz_inunactivatedserviceinfo
                            (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, UnitName,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                InUnActivatedServiceType, InUnActivatedServiceDate, InUnActivatedServiceReason, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,emptype,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?,?)
				                        ";


            Position pos = Position.GetPosition(data.GetID(positionKeyData));
            Job job = pos.Job;
            JobLevel joblevel = emp2.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality speciality = Speciality.GetEmployeeSpeciality(emp2);
            Speciality title = speciality == null ? null : speciality.Title;
            SpecialCategory category = title == null ? null : title.Category;

            // Binding order matches the 26-column insert in the first Handle overload, including
            // the sync date last.
            DbUtils.RunCommand(sql,
                            DbUtils.MakeGuidInParam("Id", pId),
                            DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empKeyData)),
                            DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empKeyData), 50),
                            DbUtils.MakeGuidInParam("PositionID", data.GetID(positionKeyData)),
                            DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionKeyData), 50),
                            DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
                            DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50)
                            , DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID)
                            , DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50)
                            , DbUtils.MakeGuidInParam("JobID", joblevel == null ? Guid.Empty : joblevel.ID)
                            , DbUtils.MakeNVarCharInParam("JobName", joblevel == null ? null : joblevel.Name, 50)
                            , DbUtils.MakeGuidInParam("JobID", title == null ? Guid.Empty : title.ID)
                            , DbUtils.MakeNVarCharInParam("JobName", title == null ? null : title.Name, 50)
                            , DbUtils.MakeGuidInParam("JobID", category == null ? Guid.Empty : category.ID)
                            , DbUtils.MakeNVarCharInParam("JobName", category == null ? null : category.Name, 50)
                            , DbUtils.MakeInt32InParam("EmplyeeName", Convert.ToInt32(data.GetStringID(this.GetKeyData(processIns.ProcessId, "不在职类别"))))
                            , DbUtils.MakeDateTimeInParam("EndTime", beginTime)
                            , DbUtils.MakeGuidInParam("PositionName", data.GetID(this.GetKeyData(processIns.ProcessId, "不在职原因")))
                            , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(this.GetKeyData(processIns.ProcessId, "不在职通知日期"))))
                            , DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime)
                            , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                            , DbUtils.MakeNVarCharInParam("Description", memo, 2000)
                            , DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(manageUnitKeyData))
                            , DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(empTypeKeyData)))
                            , DbUtils.MakeDateTimeInParam("PaDate", synDate)
                            );

            // After the insert come user fields, referenced employee info and contract counts.
            // UpdateEmpContInfo is passed false here, while SaveWithTrans later calls it with true
            // for the same position and employee.
            SaveUserField(pId, processIns.ProcessId, data);
            SaveRefEmpInfo(emp2.ID, processIns.ProcessId, processIns.Id, data);
            UpdateEmpContInfo(data.GetID(positionKeyData), data.GetID(empKeyData), false, "inToUnActInNumberOwner", "inToUnActOwner");

            Guid empId = data.GetID(empKeyData);
            Employee emp = Employee.GetEmployee(empId);
            LogProxy.Info("HRC00027", string.Format(HRResource.GetResource("申请在职转不在职：{0}({1})", "009004054773"), emp.Name, emp.Code));
        }

        /// <summary>
        /// Variant for a named user account: the job's operator is resolved from userAccount, and
        /// its argument string has 6 fields with no salary sync date.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            Guid id = processIns.Id;
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, id));
            this.DeleteBusinissData(id);
            Process process = processIns.Definition;
            ProcessFormKeyData empKeyData = this.GetKeyData(process, "不在职对象");
            ProcessFormKeyData positionKeyData = this.GetKeyData(process, "职位");
            ProcessFormKeyData unitKeyData = this.GetKeyData(process, "部门");

            Employee emp2 = Employee.GetEmployee(data.GetID(empKeyData));

            ProcessFormKeyData manageUnitKeyData = this.GetKeyData(process, "在职转不在职后管理部门");

            ProcessFormKeyData empTypeKeyData = this.GetKeyData(process, "职员类型");

            string memo = "";
            memo = data.GetString(this.GetKeyData(process, "备注"));
            string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp2.ID));
            // This insert has 25 columns and no FPAEffectiveDate, so it binds 24 parameters;
            // SaveWithTrans then falls back to the job start time for salary sync.
            sql = @"
                    INSERT INTO wf_biz_inunactivatedserviceinfo
                        (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, UnitName,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                InUnActivatedServiceType, InUnActivatedServiceDate, InUnActivatedServiceReason, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,emptype)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?)
				    ";
            Position pos = Position.GetPosition(data.GetID(positionKeyData));
            Job job = pos.Job;
            JobLevel joblevel = emp2.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality speciality = Speciality.GetEmployeeSpeciality(emp2);
            Speciality title = speciality == null ? null : speciality.Title;
            SpecialCategory category = title == null ? null : title.Category;

            DbUtils.RunCommand(sql,
                            DbUtils.MakeGuidInParam("Id", id),
                            DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empKeyData)),
                            DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empKeyData), 50),
                            DbUtils.MakeGuidInParam("PositionID", data.GetID(positionKeyData)),
                            DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionKeyData), 50),
                            DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
                            DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50),
                            //Job Id\Name\等信息
                            DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                            DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", joblevel == null ? Guid.Empty : joblevel.ID),
                            DbUtils.MakeNVarCharInParam("JobName", joblevel == null ? null : joblevel.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", title == null ? Guid.Empty : title.ID),
                            DbUtils.MakeNVarCharInParam("JobName", title == null ? null : title.Name, 50),
                            DbUtils.MakeGuidInParam("JobID", category == null ? Guid.Empty : category.ID),
                            DbUtils.MakeNVarCharInParam("JobName", category == null ? null : category.Name, 50),
                            DbUtils.MakeInt32InParam("EmplyeeName", Convert.ToInt32(data.GetStringID(this.GetKeyData(process, "不在职类别")))),
                            DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(this.GetKeyData(process, "不在职开始日期")))),
                            DbUtils.MakeGuidInParam("PositionName", data.GetID(this.GetKeyData(process, "不在职原因"))),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(this.GetKeyData(process, "不在职通知日期")))),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(((ProcessVariantData)data).GetStringByName(GetTmpKeyData(process, "申请日期")))),
                            DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(((ProcessVariantData)data).GetStringByName(GetTmpKeyData(process, "审批日期")))),
                            DbUtils.MakeNVarCharInParam("Description", memo, 2000),
                            DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(manageUnitKeyData)),
                            DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(empTypeKeyData)))
                            );

            Guid empId = data.GetID(empKeyData);
            Employee emp = Employee.GetEmployee(empId);
            LogProxy.Info("HRC00027", string.Format(HRResource.GetResource("申请在职转不在职：{0}({1})", "009004054773"), emp.Name, emp.Code));
        }

        /// <summary>
        /// The business object is whoever is selected in the 不在职对象 field.
        /// </summary>
        public override User GetBizObject(ProcessInstance processIns)
        {
            return this.GetBizObject(processIns, "不在职对象");
        }

        /// <summary>
        /// Rejects the request when the employee is already in another running workflow. For a new
        /// request the instance ID stays Guid.Empty, so no instance is excluded from that check.
        /// </summary>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            Guid processedEmpID = data.GetID(GetKeyData(processId, "不在职对象"));
            Guid processInstanceID = Guid.Empty;

            ProcessInstance process = data.ProcessInstance;
            if (process != null)
            {
                processInstanceID = process.Id;
            }

            message = this.GetEmpInWorkflow(processedEmpID, processInstanceID);
            // GetEmpInWorkflow signals "no conflict" with string.Empty; any other text, including
            // null, fails the check.
            if (message != string.Empty)
            {
                return false;
            }

            //检查生效日期，必须大于等于不在职日期
            ProcessFormKeyData keydata = GetKeyData(processId, "同步工资生效日期");
            DateTime applicationDate = DateTime.Parse(
                                            data.GetString(this.GetKeyData(processId, "不在职开始日期")));
            DateTime takeEffectDate = applicationDate;
            if (keydata != null)
            {
                string strDate = data.GetString(keydata);
                if (!string.IsNullOrEmpty(strDate))
                {
                    takeEffectDate = DateTime.Parse(strDate);

                    // Example: a start date of day 10 with a sync date of day 9 fails; a sync date
                    // of day 10 or later passes. An empty sync date is never compared.
                    if (takeEffectDate < applicationDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于不在职开始日期！", "009004052344");
                        return false;
                    }
                }
            }



            // On success the message is null, not string.Empty.
            message = null;
            return true;
        }


        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            return data.GetID(GetKeyData(processID, "不在职对象"));
        }

        /// <summary>
        /// On creation the approval task goes to the next handler first, then base processing runs.
        /// </summary>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            this.SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + this.GetBizObjectName(processIns) + HRResource.GetResource(" 的在职转不在职申请！", "009004025695"), HRResource.GetResource("在职转不在职申请!", "009004025696"), HRResource.GetResource("查看", "009004025686"));
            base.DoAfterProcessInsCreated(processIns);
        }

        /// <summary>
        /// The "sent back" notice goes to recipients matched by Conditions.NoAgree and links to the
        /// restart URL.
        /// </summary>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            string title = HRResource.GetResource("回复: 请审批 ", "009004025678") + this.GetBizObjectName(processIns) + HRResource.GetResource(" 的在职转不在职申请！", "009004025695");
            string body = string.Format(GetMessageFrame(), HRResource.GetResource("你的在职转不在职申请被打回", "009004025697"), GetRestartUrl(processIns), HRResource.GetResource("查看结果", "009004025651"));
            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.NoAgree;
            this.SendMessage(processIns, title, body, conditions);
        }

        /// <summary>
        /// Sends the approval notice and then calls the two-argument Handle. In this path,
        /// scheduling the job and writing the pending row happen only after final approval.
        /// </summary>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string title = this.GetBizObjectName(processIns) + HRResource.GetResource("的在职转不在职申请已经被批准！", "009004025698");
            string body = this.MakeMessageBody(processIns.StartActivityInstance, this.GetBizObjectName(processIns) + HRResource.GetResource("的在职转不在职申请已经被批准!", "009004025699"), HRResource.GetResource("查看结果", "009004025651"));
            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.Agree;
            this.SendMessage(processIns, title, body, conditions);
            this.Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// Each transition to a new activity raises a fresh approval task with the same wording as
        /// on creation.
        /// </summary>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            this.SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + this.GetBizObjectName(processIns) + HRResource.GetResource(" 的在职转不在职申请！", "009004025695"), HRResource.GetResource("在职转不在职申请!", "009004025696"), HRResource.GetResource("查看", "009004025686"));
        }

        /// <summary>
        /// Outputs start as empty strings. Because any exception is swallowed, a failed lookup
        /// leaves that output and the ones after it empty: if 部门 throws, empName is already filled
        /// and the other two stay "".
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                empName = data.GetString(this.GetKeyData(processIns.ProcessId, "不在职对象"));
                empUnitName = data.GetString(this.GetKeyData(processIns.ProcessId, "部门"));
                empPosition = data.GetString(this.GetKeyData(processIns.ProcessId, "职位"));
            }
            catch { }

        }

        /// <summary>
        /// The job's run time is the 不在职开始日期 date, which SaveWithTrans reads back as StartAtTime
        /// and uses as the effective date of every change.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            IProcessData data = processIns.ProcessData;
            DateTime executeDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "不在职开始日期")));
            return new JobEntry(executeDate, this.GetType(), this.MakeJobEntryArgs(data, processIns.ProcessId, id));
        }

        /// <summary>
        /// Builds 7 comma-separated fields: [0] employee, [1] current user, [2] position, [3]
        /// employee type, [4] row ID, [5] sync date as yyyy-MM-dd, [6] language. No value may
        /// contain a comma, or later fields shift when parsed.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            DateTime synDate = GetSynPaDate(processId, data, "不在职开始日期");
            return data.GetID(ProcessFormKeyData.GetInstance(processId, "不在职对象")).ToString() + "," +
                this.CurrentUser.ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processId, "职位")) + "," +
                data.GetStringID(ProcessFormKeyData.GetInstance(processId, "职员类型")) + "," +
                id.ToString() + "," + synDate.ToString("yyyy-MM-dd") + "," + CurrentLanguage;
        }

        /// <summary>
        /// Same schedule date as the other overload, but it reads the form through the process
        /// definition and builds the 6-field argument string.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
        {
            Process process = processIns.Definition;
            IProcessData data = processIns.ProcessData;
            DateTime executeDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(process, "不在职开始日期")));
            return new JobEntry(executeDate, this.GetType(), this.MakeJobEntryArgs(data, process, userAccount, id));
        }

        /// <summary>
        /// Builds 6 fields: [0] employee, [1] user for userAccount, [2] position, [3] employee
        /// type, [4] row ID, [5] language. There is no sync date, which is why GetStringFromArgs
        /// treats a count below 7 as having the language at index 5.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, string userAccount, Guid id)
        {
            return data.GetID(ProcessFormKeyData.GetInstance(process, "不在职对象")).ToString() + "," +
                this.GUIUser(userAccount).ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(process, "职位")) + "," +
                data.GetStringID(ProcessFormKeyData.GetInstance(process, "职员类型")) + "," +
                id.ToString() + "," + this.CurrentLanguage;
        }

        /// <summary>
        /// Parses the argument string by position, and the field count tells the two layouts apart.
        /// Fixed names map to indexes 0 to 4; "#" and 同步工资生效日期 depend on the count. Any other name
        /// throws ArgumentNullException.
        /// </summary>
        private String GetStringFromArgs(String argsString, String argName)
        {
            String[] args = argsString.Split(',');
            if (argName == "#")
            {
                // Example: "a,b,c,d,e,en-us" has 6 fields, so "#" returns args[5] = "en-us". With
                // 5 fields, or an empty args[5], it returns "zh-chs".
                if (args.Length < 7)
                {
                    if (args.Length < 6 || args[5] == null || args[5] == "")
                    {
                        return "zh-chs";
                    }
                    else
                    {
                        return args[5];
                    }

                }

                // In a 7-field string the language is at index 6, and an empty value there also
                // becomes "zh-chs".
                if (args[6] == null || args[6] == "")
                {
                    return "zh-chs";
                }
                else
                {
                    return args[6];
                }
            }

            if (argName == "操作人")
            {
                return args[1];
            }

            // The name ToDEleted is matched literally and returns field 0, the employee ID.
            if (argName == "ToDEleted")
            {
                return args[0];
            }

            if (argName == "职位")
            {
                return args[2];
            }

            if (argName == "职员类型")
            {
                return args[3];
            }

            if (argName == "id")
            {
                return args[4];
            }
            //******开始日期
            if (argName == "同步工资生效日期")
            {
                // A 6-field string has no date field, so this returns "" and the caller falls back
                // to the job start time; with 7 fields it returns index 5.
                if (args.Length < 7)
                {
                    return "";
                }

                return args[5];
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// positionSetting is 1 only when the employee's primary, non-temporary link to the
        /// position has isInludedInPositionSetting equal to 1. A missing row or any other value
        /// gives 0, and unitCount is 1 in every case.
        /// </summary>
        protected override void GetConditionValue(Guid positionid, Guid emid, out Int32 positionSetting, out Int32 unitCount)
        {
            String sql = "select isInludedInPositionSetting from org_position_employee where positionid=? and emid=? and isPrimary=1 and tempTransfertype is null";

            Object obj = DbUtils.RunScalarCommand(sql,
                Isolation.ReadCommitted,
                DbUtils.MakeGuidInParam("", positionid),
                DbUtils.MakeGuidInParam("", emid));

            Int32 posSetting = 0;
            Int32 unitcount = 0;

            if (obj != null && Convert.ToInt32(obj) == 1)
            {
                posSetting = 1;
            }

            unitcount = 1;

            positionSetting = posSetting;
            unitCount = unitcount;
        }

        /// <summary>
        /// 是否需要该字段(是否有该字段的控件上传数据)
        /// </summary>
        /// <returns></returns>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            // 职称, 备注 and 同步工资生效日期 are reported as not needed and every other key as needed;
            // DoCheckData copes with a missing 同步工资生效日期.
            switch (keyData.Name)
            {
                case "职称":
                    return false;
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 是否需要该字段(是否有该字段的控件上传数据)
        /// </summary>
        /// <returns></returns>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            // Overload without the process keeps the same three exclusions; the two lists have to
            // be changed together to stay consistent.
            switch (keyData.Name)
            {
                case "职称":
                    return false;
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
            }

            return true;
        }
	}

}
