/*
 * Carries a dismissal approval through the workflow engine and applies it to the employee on the
 * dismissal date. The Handle overloads and TempSaveData run when a form is approved or saved: they
 * clear the employee's pending separation rows, insert a Wf_biz_FireInfo row with IsValidStatus 0,
 * and, in the Handle overloads, schedule a JobEntry for the dismissal date. Its arguments are
 * packed into one comma-separated string by MakeJobEntryArgs. When the job runs, Execute reads
 * that string back through GetStringFromArgs inside a transaction. It then marks the employee's
 * pending rows valid, ends the employee's records and queues a salary sync. The string's field
 * order is the contract shared by the builders and the reader.
 */
using System.Transactions;
using System;
using System.Collections;
using System.Data.SqlClient;
using Kingdee.ERP.HRMS.Common;
using Kingdee.K3.HR.Common.Log;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.OrganizationSystem;
using Kingdee.ERP.HRMS.BusinessFacade.TimeAndAttendence;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 辞退流程处理类
    /// </summary>
    public class FireHandler : DefaultHandler, IScheduledJob
    {
        /// <summary>
        /// Value returned by Index for every instance of this handler.
        /// </summary>
        static readonly int INDEX = 5;

        /// <summary>
        /// 辞退处理类的构造函数
        /// </summary>
        public FireHandler()
        {

        }

        /// <summary>
        /// 新处理类建立
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            // Returns a new handler on each call, so fields assigned on one instance, such as the
            // names cached in TempSaveData, are not seen by another.
            get 
            {
                return new FireHandler();
            }
        }

        /// <summary>
        /// 处理类处理辞退信息的类型序号
        /// </summary>
        public override int Index
        {
            // Reports the INDEX constant unchanged.
            get
            {
                return INDEX;
            }
        }

        /// <summary>
        /// 类型名称
        /// </summary>
        public override string Name
        {
            // Localized display name for this approval type, looked up through HRResource with a
            // fallback text and a resource key.
            get
            {
                return HRResource.GetResource("辞退审批", "009004025672");
            }
        }

        /// <summary>
        /// 辞退信息对应的数据库表名
        /// </summary>
        public override string TableName
        {
            // The same table name is also written literally into every SQL statement below, so
            // changing it here alone does not redirect those statements.
            get
            {
                return "Wf_biz_FireInfo";
            }
        }

        /// <summary>
        /// 辞退任务上场之后执行的操作
        /// </summary>
        /// <param name="job">调度信息</param>
        public void Execute(JobEntry job)
        {
            // SaveWithTrans is run through RunInTransaction, so all the updates it makes for one
            // scheduled job belong to a single transaction; the job is passed as the only element
            // of the params array.
            RunInTransaction reInTran = new RunInTransaction();
            // SaveWithTrans casts paramsList[0] back to JobEntry, so the job must be the first and
            // only argument here.
            reInTran.Run(new RunInTransactionWithParamsDelegate(SaveWithTrans), job);
            reInTran.Dispose();
        }

        /// <summary>
        /// 在信息保存处理事务中执行的操作
        /// </summary>
        /// <param name="paramsList">参数：辞退信息数组</param>
        private void SaveWithTrans(params object[] paramsList)
        {
            // The job's ArgsString is the comma-separated text produced by one of the
            // MakeJobEntryArgs overloads; every value below is pulled from it by position through
            // GetStringFromArgs.
            JobEntry job = (JobEntry)paramsList[0];//调度信息

            // A one-element list, because Employee.SetDimission takes a list of employee ids; slot
            // 0 of the argument string holds the dismissed employee.
            ArrayList empIDList = new ArrayList(1);
            empIDList.Add(GetStringFromArgs(job.ArgsString, "ToDEleted"));

            // Slot 3 of the argument string is the business row id written by Handle, used here to
            // reload the stored Fire record and read its source type.
            Fire fire = new Fire(new Guid(GetStringFromArgs(job.ArgsString, "id")));
            // A source type of 0 switches on the extra work below: personnel history, rights
            // removal, job level, part-time and history window steps; any other value skips them.
            int sourceType = fire.SourceType;//流程来源类型
            
            EmployeeRecorder recorder = new EmployeeRecorder();
            // The language comes from the last slot; GetStringFromArgs falls back to "zh-chs" when
            // that slot is missing or empty.
            recorder.CurrentLanguage = GetStringFromArgs(job.ArgsString, "#");
            // Slot 1 holds the operator id, taken from CurrentUser or from the batch user account
            // when the job was built.
            recorder.OperatorID = new Guid(GetStringFromArgs(job.ArgsString,"操作人"));
            //职员
            Employee employee = Employee.GetEmployee(new Guid(GetStringFromArgs(job.ArgsString, "ToDEleted")));

            // The default effective date is the job's start time; it is replaced just below when
            // the argument string carries an explicit dismissal date.
            DateTime fireDate = job.StartAtTime;
            //添加了流程中"辞退计划时间",那么需要将JobEntry中DateTime(辞退日期)设置为该日期
            string date = GetStringFromArgs(job.ArgsString, "辞退日期");
            // GetStringFromArgs returns the dismissal date only when the string has at least eight
            // parts; for a shorter string it returns "" and the start time stays in effect.
            if (date != "" && date != null)
            {
                // Convert.ToDateTime throws on text it cannot parse, which aborts the surrounding
                // transaction.
                fireDate = Convert.ToDateTime(date);
            }

            // Slot 4 supplies the position, and OuterCompany stages the leave-company change for
            // the employee before SetDimission runs; the staged change is written later by
            // recorder.Record() in the same transaction.
            if (sourceType == 0)
            {
                //职位
                Position position = Position.GetPosition(new Guid(GetStringFromArgs(job.ArgsString, "职位")));
                //记录人员变动历史情况。
                recorder.OuterCompany(employee, position, fireDate, HRResource.GetResource("辞退","009004025683", GetStringFromArgs(job.ArgsString, "#")));
            }
            
            //批量辞退
            Employee.SetDimission(empIDList, fireDate);

            #region 更新入离职业务表的IsValidStatus
	        // Marks every pending fire row of this employee as taking effect, not only the row
	        // whose id is in slot 3; Handle removes earlier pending rows first, so normally one
	        // row matches.
	        string sql = " Update Wf_biz_FireInfo set IsValidStatus = 1 where EM_ID =? and IsValidStatus = 0";
	       
	        // The parameter name is empty; the value is bound to the single placeholder in the
	        // statement.
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, employee.ID));

	        // The stored procedure receives the employee, the effective fireDate, a fixed
	        // operation type and an empty enter type.
	        string procedureName = "SP_HR_InPositionhistoryInfo";
	        DbUtils.RunStoredProcedure(procedureName
	            , DbUtils.MakeInt32InParam("@OptType", 21)
	            , DbUtils.MakeGuidInParam("@EmpID", employee.ID)
	            , DbUtils.MakeDateTimeInParam("@AppDate", fireDate)
	            , DbUtils.MakeGuidInParam("@EnterType", Guid.Empty));
            #endregion

            //辞退后处理工作
            if (sourceType == 0)
            {
                // Writes the change staged by OuterCompany above; this is only reached when
                // sourceType is 0, the same condition under which OuterCompany was called.
                recorder.Record();

                #region 删除被辞退人的功能菜单、功能字段权限:删除主管自定义权限
                // Table-level and field-level rights held by the dismissed employee are both
                // removed.
                TableRight.DeleteTableRightOfEmployee(employee.ID);
                FieldRight.DeleteFieldRightOfEmployee(employee.ID);
                #endregion

                //行政级别历史信息处理
                JobLevelRecorder jobrecorder = new JobLevelRecorder();
                // The operator id is parsed again from slot 1 rather than copied from recorder.
                jobrecorder.OperatorID = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));

                // The same localized remark text used for OuterCompany, built from the job's
                // language slot.
                string remark = HRResource.GetResource("辞退","009004025683", GetStringFromArgs(job.ArgsString, "#"));
                // Job-level history is closed at fireDate and, as with the employee recorder,
                // persisted only by the following Record call.
                jobrecorder.StopJobLevel(employee, remark, fireDate);

                // Persists the job-level change staged by StopJobLevel.
                jobrecorder.Record();
            }

            // Runs for every source type, after SetDimission.
            EmployeeWorkInfo.SetIndueDateToNullWhenIsProbation(employee.ID);

            //更改被辞退人的管理部门为指定的部门。
            SetOutOfPositionManageUnit(employee.ID, new Guid(GetStringFromArgs(job.ArgsString, "辞退后管理部门")),OutOfPositionType.Fire, new Guid(GetStringFromArgs(job.ArgsString, "id")));

            // Execute passes true to UpdateEmpContInfo, while the Handle overloads pass false at
            // approval time for the same position and employee.
            if (sourceType == 0)
            {
                //删除被辞退人的兼职信息
                UpdateEmpContInfo(new Guid(GetStringFromArgs(job.ArgsString, "职位")), employee.ID, true,
                            "fireInNumberOwner", "fireOwner");
                // Closes the employee's part-time records at fireDate with the localized remark
                // and the operator taken from slot 1.
                PositionParttime ppart = new PositionParttime();
                ppart.EndPartTimeInfo(employee.ID, fireDate, HRResource.GetResource("辞退", "009004025683", GetStringFromArgs(job.ArgsString, "#"))
                                                                , recorder.OperatorID);
            }

            //历史记录窗口
            if (sourceType == 0)
            {
                // The employee id is passed for both id arguments of HistoryControl.
                HistoryControl historyControl = new HistoryControl(HistoryControl.FireType, employee.ID, employee.ID);
                historyControl.Save();

                // When the ID card number is null or empty, the passport number is recorded
                // instead.
                string idNumber = employee.IDCardID;
                if (idNumber == null || idNumber.Length == 0)
                    idNumber = employee.Passport;
                // Records the employee against the fire history type, by the operator from slot 1.
                historyControl.RecordEmp(employee.ID, idNumber, HistoryControl.FireType, recorder.OperatorID);
            }

            //修改工资(现在记录在数据库中)
            SalarySyncJob job1 = new SalarySyncJob();
            // The salary job is keyed by the same business row id as the fire row, so both can be
            // matched later.
            job1.AffairID = new Guid(GetStringFromArgs(job.ArgsString, "id"));
            job1.SynObjID = employee.ID;
            job1.Language = GetStringFromArgs(job.ArgsString, "#");
            job1.OpType = AffairOperationType.Fire;
            // Non-empty only when the argument string has nine or more parts, in which case slot 7
            // holds the yyyy-MM-dd date from GetSynPaDate.
            string syncSalaryTimer = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
            // Without a sync date the salary change takes effect at the job's start time, which is
            // not necessarily the same as fireDate above.
            DateTime dtSynPaDate = job.StartAtTime;
            if(!string.IsNullOrEmpty(syncSalaryTimer))
            {
                // DateTime.Parse throws on an unparseable value, rolling back the whole
                // transaction.
                dtSynPaDate = DateTime.Parse(syncSalaryTimer);
            }
            job1.StartTime = dtSynPaDate;
            job1.SyncType = SalarySyncType.Dimission;
            SynchronizeSalaryAffair salarySync = new SynchronizeSalaryAffair();
            // Queues the salary job; this is the last step in SaveWithTrans.
            salarySync.AddSalaryJobAfterAffair(job1);
        }

        /// <summary>
        /// 流程完成之后对信息需要做出的处理
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">经过此阶段完成后的流程数据</param>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            // The process instance id doubles as the fire row id and the id packed into slot 3 of
            // the job arguments.
            Guid id = processIns.Id;

            #region 添加调度任务
            // Scheduled before any database work here, with the start time parsed from the form's
            // dismissal date and the operator taken from CurrentUser.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, id));
            #endregion

            // Clears the business data stored under this instance id so that the insert below does
            // not duplicate an earlier save.
            DeleteBusinissData(id);
            // This overload resolves key data from the process definition, while the other
            // overloads resolve it by process id.
            Process process = processIns.Definition;
            ProcessFormKeyData fireEmpKeyData = GetKeyData(process, "辞退对象");
            ProcessFormKeyData fireEmpPositionKeyData = GetKeyData(process, "职位");
            ProcessFormKeyData unitKeyData = GetKeyData(process, "部门");
            ProcessFormKeyData outPositionUnitData = GetKeyData(process, "辞退后管理部门");

            // ExistingEmployee resolves the employee from the form; emp is then used for the log
            // line and for every EM_ID filter.
            Employee emp = ExistingEmployee(data.GetID(fireEmpKeyData));
            LogProxy.Info("HRC00024", string.Format("{0}：{1}({2})", HRResource.GetResource("辞退：", "009019029317"), emp.Name, emp.Code));
            
            // Effective date for salary sync, written to FPAEffectiveDate.
            DateTime dtSynPaDate = GetSynPaDate(processIns.ProcessId, data, "辞退日期");  

            // The remark field feeds the Description column, truncated to 2000 characters by its
            // parameter size.
            string fireReason = data.GetString(GetKeyData(process, "备注"));

            // Stored in FSourceType; Execute later reads it back from the Fire record to choose
            // which steps to run.
            int sourceType = GetSourceType(data);

            //删除可能存在同一员工的未生效离职信息
	        string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
	        // Pending rows (IsValidStatus 0) for this employee are removed from all four
	        // separation tables, so a new approval replaces any not-yet-effective dimission, fire,
	        // retire or service record.
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
	        // Also removes pending fire rows for the same employee created by other process
	        // instances.
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));

            // IsValidStatus is written as the literal 0, so there is one fewer placeholder than
            // columns; the parameters below must stay in column order with that column skipped.
            sql = @"
                        INSERT INTO Wf_biz_FireInfo
                            (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, Unit,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                FireType, FireDate, FireReason,FProcessInsID, 
		                         NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?,?, ?, ?, 0 ,?,?,?,?,?)
				                        ";  

            // The position's Job supplies the job columns, while job level, title and title class
            // come from the employee's own records; each missing value is stored as Guid.Empty
            // with a null name.
            Position position = Position.GetPosition(data.GetID(fireEmpPositionKeyData));
            Job job = position.Job;
            JobLevel jobLevel = emp.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality empSpe = Speciality.GetEmployeeSpeciality(emp);
            Speciality title = empSpe == null ? null : empSpe.Title;
            // Title class is taken only when a title exists, and the title only when a specialty
            // record exists.
            SpecialCategory category = title == null ? null : title.Category;
            ProcessFormKeyData fireTypeKeydat = GetKeyData(process, "辞退类别");
            DateTime dtPaDate = GetSynPaDate(processIns.ProcessId, data, "辞退日期");
            // FireDate and NoticeDate are parsed here with DateTime.Parse, so an invalid form date
            // throws a FormatException instead of the friendly message used in TempSaveData.
            DbUtils.RunCommand(sql
                , DbUtils.MakeGuidInParam("Id", id)
                , DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(fireEmpKeyData))
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(fireEmpKeyData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(fireEmpPositionKeyData))
                , DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fireEmpPositionKeyData), 50)
                , DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData))
                , DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50)
                , DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobID", jobLevel != null ? jobLevel.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", jobLevel != null ? jobLevel.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobID", title != null ? title.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", title != null ? title.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobID", category != null ? category.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", category != null ? category.Name : null, 50)
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(fireTypeKeydat), 50)
                , DbUtils.MakeDateTimeInParam("EndTime",
                            DateTime.Parse(data.GetString(GetKeyData(process, "辞退日期"))))
                , DbUtils.MakeGuidInParam("PositionName", data.GetID(GetKeyData(process, "辞退原因")))
                , DbUtils.MakeGuidInParam("FProcessInsID", processIns.Id)
                , DbUtils.MakeDateTimeInParam("BeginTime",
                        DateTime.Parse(data.GetString(GetKeyData(process, "辞退通知日期"))))
                        , DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime)
                        , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                        , DbUtils.MakeNVarCharInParam("Description", fireReason,2000)
                        , DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outPositionUnitData))
                        , DbUtils.MakeGuidInParam("", data.GetID(fireTypeKeydat))
                        , DbUtils.MakeInt32InParam("",sourceType)
                        , DbUtils.MakeDateTimeInParam("FPAEffectiveDate", dtSynPaDate));

            // Source type 0 triggers the part-time update with false; Execute repeats it with true
            // once the dismissal takes effect.
            if (sourceType == 0)
            {
                //处理兼职信息
                UpdateEmpContInfo(data.GetID(fireEmpPositionKeyData), emp.ID, false,
                                    "fireInNumberOwner", "fireOwner");
            }
        }

        /// <summary>
        /// Saves an in-progress form: same row layout as Handle but keyed by pId, with Description
        /// always "" and no job scheduled and no cleanup of other pending rows.
        /// </summary>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, System.Guid pId)
        {
            // Deletes by the process instance id, while the row below is inserted under pId.
            DeleteBusinissData(processIns.Id);

            // The source type is stored with the draft so Execute can read it later from the Fire
            // record.
            int sourceType = GetSourceType(data);

            string sql = @"
                        INSERT INTO Wf_biz_FireInfo
                            (ID, EM_ID, EmployeeName, PositionID, [Position],	 UnitID, Unit,		 
		                        JobID, JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,  
                                FireType, FireDate, FireReason,FProcessInsID, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?,?,?, 0 ,?,?,?,?,?)
				                        ";
            // Every key-data lookup in this method uses the process id, as in the pId overload of
            // Handle.
            ProcessFormKeyData fireEmpKeyData = GetKeyData(processIns.ProcessId, "辞退对象");
            ProcessFormKeyData fireEmpPositionKeyData = null;
            ProcessFormKeyData unitKeyData = GetKeyData(processIns.ProcessId, "部门");
            fireEmpPositionKeyData = GetKeyData(processIns.ProcessId, "职位");
            Guid emplyeeId = data.GetID(fireEmpKeyData);
            // Unlike the Handle overloads, a missing employee is reported with a localized message
            // that includes the looked-up id.
            Employee emp = Employee.GetEmployee(emplyeeId);
            if (emp == null)
            {
                throw new Exception(string.Format(HRResource.GetResource("Guid为[{0}]的职员不存在，可能已被删除！", "009004053954"), emplyeeId.ToString()));
            }
            ProcessFormKeyData outPositionUnitData = GetKeyData(processIns.ProcessId, "辞退后管理部门");
            // Checks only that the form defines the managing-unit field, not that a unit was
            // chosen; a blank choice still reaches OutOfPositionManageUnitID.
            if (outPositionUnitData == null)
            {
                throw new Exception(HRResource.GetResource("辞退后管理部门没有设置，请查实！", "009004025682"));
            }


            // The position is read without a null check before position.Job.
            Position position = Position.GetPosition(data.GetID(fireEmpPositionKeyData));
            Job job = position.Job;
            JobLevel jobLevel = emp.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality empSpe = Speciality.GetEmployeeSpeciality(emp);
            Speciality title = empSpe == null ? null : empSpe.Title;
            SpecialCategory category = title == null ? null : title.Category;
            ProcessFormKeyData fireTypeKeydat = GetKeyData(processIns.ProcessId, "辞退类别");

            //保存相关人员信息，方便以后比较人员信息如是否更改等，以免处理时重新读取
            m_employeeName = data.GetString(fireEmpKeyData);
            // These three values are set before the dates are validated, so they remain set even
            // if a date fails to parse below.
            m_employeeUnitName = data.GetString(unitKeyData);
            m_employeePositionName = data.GetString(fireEmpPositionKeyData);

            string retrieveDate = data.GetString(GetKeyData(processIns.ProcessId, "辞退日期"));
            DateTime rtDate = DateTime.MinValue;
            try
            {
                // A missing or malformed dismissal date is rethrown with a localized message and
                // the original exception is dropped.
                rtDate = DateTime.Parse(retrieveDate);
            }
            catch
            {
                throw new Exception(HRResource.GetResource("辞退日期格式不正确！", "009004025684")); 
            }

            string noticeDate = data.GetString(GetKeyData(processIns.ProcessId, "辞退通知日期"));
            DateTime ntDate = DateTime.MinValue;
            try
            {
                // The notice date gets the same treatment, with its own message.
                ntDate = DateTime.Parse(noticeDate);
            }
            catch
            {
                throw new Exception(HRResource.GetResource("辞退通知日期格式不正确！", "009004025685"));
            }
            DateTime dtPaDate = GetSynPaDate(processIns.ProcessId, data, "辞退日期");
            // Parameter order must match the column list above with IsValidStatus left out; the
            // names passed here are descriptive only.
            DbUtils.RunCommand(sql
                , DbUtils.MakeGuidInParam("ID", pId)
                , DbUtils.MakeGuidInParam("EM_ID", data.GetID(fireEmpKeyData))
                , DbUtils.MakeNVarCharInParam("EmployeeName", data.GetString(fireEmpKeyData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(fireEmpPositionKeyData))
                , DbUtils.MakeNVarCharInParam("Position", data.GetString(fireEmpPositionKeyData), 50)
                , DbUtils.MakeGuidInParam("UnitID", data.GetID(unitKeyData))
                , DbUtils.MakeNVarCharInParam("Unit", data.GetString(unitKeyData), 50)
                , DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobLevelID", jobLevel != null ? jobLevel.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobLevelName", jobLevel != null ? jobLevel.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleID", title != null ? title.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitle", title != null ? title.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleClassID", category != null ? category.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitleClass", category != null ? category.Name : null, 50)
                , DbUtils.MakeNVarCharInParam("FireType", data.GetString(fireTypeKeydat), 50)
                , DbUtils.MakeDateTimeInParam("FireDate", rtDate)
                , DbUtils.MakeGuidInParam("FireReason", data.GetID(GetKeyData(processIns.ProcessId, "辞退原因"))),
                DbUtils.MakeGuidInParam("FProcessInsID", processIns.Id)
                      , DbUtils.MakeDateTimeInParam("NoticeDate", ntDate)
                      , DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime)
                      , DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now)
                      , DbUtils.MakeNVarCharInParam("Description", "", 2000)
                      , DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outPositionUnitData))
                      , DbUtils.MakeGuidInParam("typeid", data.GetID(fireTypeKeydat))
                      , DbUtils.MakeInt32InParam("FSourceType", sourceType)
                      , DbUtils.MakeDateTimeInParam("FPAEffectiveDate", dtPaDate));

            // Custom form fields are stored under the same pId as the row.
            SaveUserField(pId, processIns.ProcessId, data);
        }

        /// <summary>
        /// Handles approval when the caller supplies the business row id: pId becomes the fire row
        /// id, the job's slot 3 and the key for user fields and related-employee data.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, System.Guid pId)
        {

            #region 添加调度任务
            // The scheduled job carries pId, so Execute will reload the Fire record by pId.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));
            #endregion

            // Clears by process instance id before inserting the row keyed by pId.
            DeleteBusinissData(processIns.Id);

            Guid processId = processIns.ProcessId;
            ProcessFormKeyData fireEmpKeyData = GetKeyData(processId, "辞退对象");
            ProcessFormKeyData fireEmpPositionKeyData = GetKeyData(processId, "职位");
            ProcessFormKeyData unitKeyData = GetKeyData(processId, "部门");
            ProcessFormKeyData outPositionUnitData = GetKeyData(processId, "辞退后管理部门");

            // Resolved before the deletes so emp.ID can filter them.
            Employee emp = ExistingEmployee(data.GetID(fireEmpKeyData));
            // Computed once and reused for the FPAEffectiveDate parameter.
            DateTime dtSynPaDate = GetSynPaDate(processIns.ProcessId, data, "辞退日期");
            LogProxy.Info("HRC00024", string.Format("{0}：{1}({2})", HRResource.GetResource("辞退：", "009019029317"), emp.Name, emp.Code));
            
            string fireReason = data.GetString(GetKeyData(processId, "备注"));

            // Read from the form data and stored in FSourceType.
            int sourceType = GetSourceType(data);

            //删除可能存在同一员工的未生效离职信息
	        string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
	        // Same four-table cleanup of pending rows as in the other Handle overloads.
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
            
            // Same column layout as the other inserts; IsValidStatus is fixed at 0 until Execute
            // marks it 1.
            sql = @"
                        INSERT INTO Wf_biz_FireInfo
                            (ID, EM_ID, EmployeeName,PositionID,Position,UnitID,Unit,JobID,JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,FireType, FireDate, FireReason,FProcessInsID, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?,?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?,?,?)
				                        ";
            // Job, level, title and class values fall back to Guid.Empty and null when absent.
            Position position = Position.GetPosition(data.GetID(fireEmpPositionKeyData));
            Job job = position.Job;
            JobLevel jobLevel = emp.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality empSpe = Speciality.GetEmployeeSpeciality(emp);
            Speciality title = empSpe == null ? null : empSpe.Title;
            SpecialCategory category = title == null ? null : title.Category;
            ProcessFormKeyData fireTypeKeydat = GetKeyData(processId, "辞退类别");
            // DateTime.Parse on the two form dates throws if either is empty or malformed.
            DbUtils.RunCommand(sql
                , DbUtils.MakeGuidInParam("Id", pId)
                , DbUtils.MakeGuidInParam("EM_ID", data.GetID(fireEmpKeyData))
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(fireEmpKeyData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(fireEmpPositionKeyData))
                , DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fireEmpPositionKeyData), 50)
                , DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData))
                , DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50)
                , DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobLevelID", jobLevel != null ? jobLevel.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobLevelName", jobLevel != null ? jobLevel.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleID", title != null ? title.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitle", title != null ? title.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleClassID", category != null ? category.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitleClass", category != null ? category.Name : null, 50)
                , DbUtils.MakeNVarCharInParam("FireType", data.GetString(fireTypeKeydat), 50)
                , DbUtils.MakeDateTimeInParam("FireDate",
                            DateTime.Parse(data.GetString(GetKeyData(processId, "辞退日期"))))
                , DbUtils.MakeGuidInParam("FireReason", data.GetID(GetKeyData(processId, "辞退原因")))
                , DbUtils.MakeGuidInParam("FProcessInsID", processIns.Id)
                , DbUtils.MakeDateTimeInParam("NoticeDate",
                    DateTime.Parse(data.GetString(GetKeyData(processId, "辞退通知日期"))))
                        , DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime)
                        , DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now)
                        , DbUtils.MakeNVarCharInParam("Description", fireReason,2000)
                        , DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outPositionUnitData))
                        , DbUtils.MakeGuidInParam("TypeID", data.GetID(fireTypeKeydat))
                        , DbUtils.MakeInt32InParam("", sourceType)
                        , DbUtils.MakeDateTimeInParam("PaDate", dtSynPaDate));
            
            // Only this overload and TempSaveData save custom form fields.
            SaveUserField(pId, processId, data);
            
            //创建关联员工
            SaveRefEmpInfo(emp.ID, processIns.ProcessId, processIns.Id, data);

            // Part-time handling at approval, with false; Execute later passes true.
            if (sourceType == 0)
            {
                //主管流程进入兼职休假状态。
                UpdateEmpContInfo(data.GetID(fireEmpPositionKeyData), emp.ID, false,
                                    "fireInNumberOwner", "fireOwner");
            }
        }
        
        /// <summary>
        /// 流程完成之后对信息需要做出的处理
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">经过此阶段完成后的流程数据</param>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            // Used as the fire row id, the cleanup key and slot 3 of the job arguments.
            Guid id = processIns.Id;


            #region 添加调度任务
            // The batch overload of GetJobEntry takes the operator from the user account rather
            // than CurrentUser.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, id));
            #endregion

            // Removes earlier business data stored under this instance id.
            DeleteBusinissData(id);

            ProcessFormKeyData fireEmpKeyData = GetKeyData(processIns.ProcessId, "辞退对象");
            ProcessFormKeyData fireEmpPositionKeyData = GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData unitKeyData = GetKeyData(processIns.ProcessId, "部门");
            ProcessFormKeyData outPositionUnitData = GetKeyData(processIns.ProcessId, "辞退后管理部门");

            // Employee lookup comes before the pending-row deletes that filter on emp.ID.
            Employee emp = ExistingEmployee(data.GetID(fireEmpKeyData));

            LogProxy.Info("HRC00024", string.Format("{0}：{1}({2})", HRResource.GetResource("辞退：", "009019029317"), emp.Name, emp.Code));
            
            string fireReason = data.GetString(GetKeyData(processIns.ProcessId, "备注"));

            // Source type as read from the form data, written to FSourceType.
            int sourceType = GetSourceType(data);

            //删除可能存在同一员工的未生效离职信息
	        string sql = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
	        // Removes the employee's pending rows from the four separation tables before the new
	        // row is written.
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
	        sql = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
	        DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, emp.ID));
            
            // Same layout as the other inserts, with IsValidStatus fixed at 0.
            sql = @"
                        INSERT INTO Wf_biz_FireInfo
                            (ID, EM_ID, EmployeeName,PositionID,Position,UnitID,Unit,JobID,JobName, JobLevelID, JobLevelName,
		                        JobTitleID, JobTitle, JobTitleClassID, JobTitleClass,FireType, FireDate, FireReason,FProcessInsID, 
		                        NoticeDate, ApplicationDate, ApproveDate,IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)  
                        VALUES (?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?,?, ?,?, ?, ?, ?, ?, ?, ?, 0 ,?,?,?,?,?)
				                        ";
            // Job comes from the form's position; level, title and class come from the employee.
            Position position = Position.GetPosition(data.GetID(fireEmpPositionKeyData));
            Job job = position.Job;
            JobLevel jobLevel = emp.WorkInfo.JobLevel;
            Speciality.EmployeeSpeciality empSpe = Speciality.GetEmployeeSpeciality(emp);
            Speciality title = empSpe == null ? null : empSpe.Title;
            SpecialCategory category = title == null ? null : title.Category;
            ProcessFormKeyData fireTypeKeydat = GetKeyData(processIns.ProcessId, "辞退类别");
            // GetSynPaDate is called inline for the last parameter; other overloads compute it
            // beforehand.
            DbUtils.RunCommand(sql
                , DbUtils.MakeGuidInParam("Id", id)
                , DbUtils.MakeGuidInParam("EM_ID", data.GetID(fireEmpKeyData))
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(fireEmpKeyData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(fireEmpPositionKeyData))
                , DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fireEmpPositionKeyData), 50)
                , DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData))
                , DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50)
                , DbUtils.MakeGuidInParam("JobID", job != null ? job.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobName", job != null ? job.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobLevelID", jobLevel != null ? jobLevel.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobLevelName", jobLevel != null ? jobLevel.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleID", title != null ? title.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitle", title != null ? title.Name : null, 50)
                , DbUtils.MakeGuidInParam("JobTitleClassID", category != null ? category.ID : Guid.Empty)
                , DbUtils.MakeNVarCharInParam("JobTitleClass", category != null ? category.Name : null, 50)
                , DbUtils.MakeNVarCharInParam("FireType", data.GetString(fireTypeKeydat), 50)
                , DbUtils.MakeDateTimeInParam("FireDate",
                            DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "辞退日期"))))
                , DbUtils.MakeGuidInParam("FireReason", data.GetID(GetKeyData(processIns.ProcessId, "辞退原因")))
                , DbUtils.MakeGuidInParam("FProcessInsID", processIns.Id)
                , DbUtils.MakeDateTimeInParam("NoticeDate",
                    DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "辞退通知日期"))))
                        , DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime)
                        , DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now)
                        , DbUtils.MakeNVarCharInParam("Description", fireReason,2000)
                        , DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outPositionUnitData))
                        , DbUtils.MakeGuidInParam("TypeID", data.GetID(fireTypeKeydat))
                        , DbUtils.MakeInt32InParam("", sourceType)
                        , DbUtils.MakeDateTimeInParam("PaDate", GetSynPaDate(processIns.ProcessId, data, "辞退日期")));

            // Part-time handling at approval, with false; Execute later passes true.
            if (sourceType == 0)
            {
                //处理兼职信息
                UpdateEmpContInfo(data.GetID(fireEmpPositionKeyData), emp.ID, false,
                                    "fireInNumberOwner", "fireOwner");
            }
        }

        /// <summary>
        /// 得到员工所对应的职位号，效验用
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        public override User GetBizObject(ProcessInstance processIns)
        {
            // The employee chosen in the dismissal-target field is the business object used for
            // checks and message titles.
            return GetBizObject(processIns, "辞退对象");
        }

        /// <summary>
        /// Returns false with a localized message when the salary sync date is earlier than the
        /// dismissal date; for example, a fire date on day 10 with a sync date on day 5 fails, and
        /// a sync date on day 10 or later passes.
        /// </summary>
        public override bool DoCheckData(Guid processId,IProcessData data,out string message)
        {
            // The sync-date field is optional in the form definition, so a null key data skips the
            // comparison.
            ProcessFormKeyData synSalaryData = GetKeyData(processId, "同步工资生效日期");
            // The dismissal date is parsed unconditionally, so an empty or malformed value throws
            // instead of returning a message.
            DateTime dtFireDate = DateTime.Parse(data.GetString(GetKeyData(processId, "辞退日期")));
            DateTime dtSynSalaryDate = dtFireDate;
            if(synSalaryData != null)
            {
                string synSalaryDate = data.GetString(synSalaryData);
                // An empty sync date also passes, leaving dtSynSalaryDate equal to the fire date.
                if(!string.IsNullOrEmpty(synSalaryDate))
                {
                    dtSynSalaryDate = DateTime.Parse(synSalaryDate);
                    if(dtSynSalaryDate<dtFireDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于辞退日期！", "009004052568");
                        return false;
                    }
                }
            }
            // message must be assigned on every path because it is an out parameter.
            message = null;
            return true;
        }

        public override Guid GetProcessEmpID(Guid processID,IProcessData data)
        {
            // Returns the employee id held in the dismissal-target field.
            return data.GetID(GetKeyData(processID, "辞退对象"));
        }

        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            // Sends the approval task titled with the employee's name, then lets the base class
            // continue its own handling.
            SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + HRResource.GetResource(" 的辞退申请！", "009004025676"),
                HRResource.GetResource("辞退申请!", "009004025677"), HRResource.GetResource("查看", "009004025669"));

            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            // Title and body for the rejection notice sent when the process is restarted.
            string title = HRResource.GetResource("回复: 请审批 ", "009004025678") + GetBizObjectName(processIns) +
                                    HRResource.GetResource(" 的辞退申请！", "009004025676");
            string body = string.Format(GetMessageFrame(), HRResource.GetResource("你的辞退申请被打回", "009004025679"),
                                    GetRestartUrl(processIns),HRResource.GetResource("查看结果", "009004025651"));
            // Sent to the recipients selected by the NoAgree condition.
            this.SendMessage(processIns, title, body, Conditions.NoAgree, default(Conditions));

        }

        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            // Approval notice built from the start activity instance.
            string title = GetBizObjectName(processIns) + HRResource.GetResource("的辞退申请已经被批准！", "009004025680");
            string body = MakeMessageBody(processIns.StartActivityInstance,
                                                        GetBizObjectName(processIns) + HRResource.GetResource(" 的辞退申请已经被批准!", "009004025681"),
                                                        HRResource.GetResource("查看结果", "009004025651"));
            // The approval message goes out before Handle, so a failure inside Handle happens
            // after recipients are notified.
            this.SendMessage(processIns, title, body, Conditions.Agree, default(Conditions));
            // Process completion is what triggers scheduling and the fire-row insert, using this
            // instance's process data.
            Handle(processIns, processIns.ProcessData);
        }

        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            // Each transition to a new activity re-sends the same approval task text.
            SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + HRResource.GetResource(" 的辞退申请！", "009004025676"),
              HRResource.GetResource("辞退申请!", "009004025677"), HRResource.GetResource("查看", "009004025669"));
        }

        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            // Defaults are set first so the out parameters are assigned even if a lookup throws.
            empUnitName = "";
            empName = "";
            empPosition = "";
            // Any exception is swallowed; values read before the failure are kept, so a failure on
            // the position leaves the name and unit filled.
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "辞退对象"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "部门"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "职位"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取用于调度任务的JobEntry
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="id">流程处理数据主键Id</param>
        /// <returns>调度任务JobEntry</returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            // The start time is the form's dismissal date parsed with DateTime.Parse; the job type
            // is this class, so the scheduler runs its Execute.
            IProcessData data = processIns.ProcessData;
            // Throws if the dismissal date field is empty or unparseable.
            DateTime fireDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "辞退日期")));
            // The argument string carries everything SaveWithTrans needs.
            return new JobEntry(fireDate, GetType(), MakeJobEntryArgs(data, processIns.ProcessId, id));
        }

        /// <summary>
        /// 创建用于调度的参数String,String将在下一次执行调度时被解析为相应对象
        /// </summary>
        /// <param name="data">流程数据</param>
        /// <param name="processId">流程Id</param>
        /// <param name="id">流程处理Id</param>
        /// <returns>用于创建Job的参数字符串</returns>
        /// <remarks>此字符串的创建方式出现在,流程多个处理代码中，如果此字符串结构发生改变， 其它处的解析代码需要相应改变</remarks>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            // Nine comma-separated parts: 0 employee, 1 operator, 2 managing unit, 3 row id, 4
            // position, 5 empty, 6 dismissal date text, 7 sync date as yyyy-MM-dd, 8 language;
            // GetStringFromArgs reads these same positions.
            DateTime paDate = GetSynPaDate(processId, data, "辞退日期");
            // Operator comes from CurrentUser in this overload; values containing commas would
            // shift every later slot, so each part must stay comma-free.
            return data.GetID(ProcessFormKeyData.GetInstance(processId, "辞退对象")).ToString() + "," + CurrentUser.ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processId, "辞退后管理部门")).ToString() + "," + id.ToString() +
                "," + data.GetID(ProcessFormKeyData.GetInstance(processId, "职位")).ToString() + "," + string.Empty + "," +
                data.GetString(ProcessFormKeyData.GetInstance(processId, "辞退日期")) + "," + paDate.ToString("yyyy-MM-dd") + "," + CurrentLanguage;
        }

        /// <summary>
        /// 批量审批处理的JobEntry
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="userAccount"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
        {
            // Same scheduling as the other overload except that the operator is derived from
            // userAccount.
            IProcessData data = processIns.ProcessData;
            DateTime fireDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "辞退日期")));
            // Passes userAccount through so slot 1 holds that user's id.
            return new JobEntry(fireDate, GetType(), MakeJobEntryArgs(data, processIns.ProcessId, userAccount, id));
        }

        /// <summary>
        /// 创建用于调度的参数string,string将在下一次执行调度时被解析为相应对象
        /// </summary>
        /// <param name="data">流程数据</param>
        /// <param name="processid">流程Id</param>
        /// <param name="id">流程处理Id</param>
        /// <returns>用于创建Job的参数字符串</returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processid, string userAccount, Guid id)
        {
            // Same nine-part layout as the other builder, with GUIUser(userAccount).ID in slot 1.
            return data.GetID(ProcessFormKeyData.GetInstance(processid, "辞退对象")).ToString() + "," + GUIUser(userAccount).ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processid, "辞退后管理部门")).ToString() + "," + id.ToString()+
                "," + data.GetID(ProcessFormKeyData.GetInstance(processid, "职位")).ToString() + "," + string.Empty + "," +
                data.GetString(ProcessFormKeyData.GetInstance(processid, "辞退日期")) + "," +
                GetSynPaDate(processid, data, "辞退日期").ToString("yyyy-MM-dd") + "," + CurrentLanguage;
        }

        /// <summary>
        /// Splits on every call and maps a fixed set of names to positions; any name not listed
        /// returns "".
        /// </summary>
        private String GetStringFromArgs(String argsString, String argName)
        {
            // No trimming is done, so each part is returned exactly as written by
            // MakeJobEntryArgs.
            string[] args = argsString.Split(',');
 
            // The language name "#" falls back across layouts: with nine or more parts args[8];
            // with eight args[7]; with seven args[6]; with fewer, or an empty slot, "zh-chs".
            if ("#".Equals(argName))
            {
                if (args.Length < 9)
                {
                    // For example, eight parts with an empty args[7] yield "zh-chs"; six parts
                    // also yield "zh-chs".
                    return args.Length >= 8 ? (String.IsNullOrEmpty(args[7]) ? "zh-chs" : args[7]) :( args.Length >= 7 ?(String.IsNullOrEmpty(args[6])? "zh-chs" : args[6]) :"zh-chs" );

                }
                else
                {
                    // The nine-part layout written by both MakeJobEntryArgs overloads always takes
                    // this branch.
                    return String.IsNullOrEmpty(args[8]) ? "zh-chs" : args[8];
                }
            }

            if ("操作人".Equals(argName))
            {
                // These four fixed slots are indexed without a length check, so a string with
                // fewer than five parts throws IndexOutOfRangeException for the position lookup.
                return args[1];
            }
            if ("ToDEleted".Equals(argName))
            {
                return args[0];
            }
            if ("辞退后管理部门".Equals(argName))
            {
                return args[2];
            }
            if ("id".Equals(argName))
            {
                return args[3];
            }
            if ("职位".Equals(argName))
            {
                return args[4];
            }
            if ("辞退日期".Equals(argName))
            {
                //新增辞退计划日期
                return args.Length >= 8 ? args[6] : "";
            }
            if ("辞退原因".Equals(argName))
            {
                // Slot 5 is written as string.Empty by both builders, so this returns "" for their
                // strings.
                return args.Length >= 6 ? args[5] : "";
            }
            if (argName == "同步工资生效日期")
            {
                // Requires nine parts; an eight-part string returns "" even though it has an
                // args[7].
                return args.Length < 9 ? "" : args[7];
            }
            // An unknown name returns an empty string rather than throwing.
            return "";
        }

        /// <summary>
        /// 判断指定的流程主表关键数据是否需要
        /// </summary>
        /// <param name="process">流程</param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            // The title, remark and salary-sync-date fields are reported as not required; every
            // other key data name is required.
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

        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            // Same three exclusions as the overload above; the two lists must be kept in step.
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
