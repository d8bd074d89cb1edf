/*
 * Carries a request to rehire a former employee from workflow approval to its effective date.
 * Workflow events send approval tasks and, on completion, call Handle. Handle schedules a JobEntry
 * for the rehire begin date, stores a pending wf_biz_reengageinfo record with IsValidStatus 0 and
 * raises the new position's rehire counters. The job's comma-joined argument string, built by
 * MakeJobEntryArgs and read back by GetStringFromArgs, carries the operator, the record id, the
 * salary-sync date and the language. When the scheduler calls Execute, SaveWithTrans applies the
 * rehire in one transaction, marks the pending record valid and lowers the counters again.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 返聘业务处理类
    /// </summary>
    public class ReEngageHandler : DefaultHandler, IScheduledJob
    {
        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReEngageHandler()
        {
        }
        /// <summary>
        /// Each access creates a new handler, so instance fields set while saving one request start
        /// unset on the next instance.
        /// </summary>
        public override IBizInfoHandler NewInstance { get { return new ReEngageHandler(); } }
        #endregion

        #region 属性
        /// <summary>
        /// Fixed value that the Index property returns for this handler type.
        /// </summary>
        static readonly int INDEX = 13;

        /// <summary>
        /// 索引
        /// </summary>
        public override int Index { get { return INDEX; } }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get { return HRResource.GetResource("返聘业务处理", "009004025765"); } }

        /// <summary>
        /// 数据对应的表名
        /// </summary>
        public override string TableName { get { return "wf_biz_reengageinfo"; } }

        #endregion

        #region 方法
        #region 返聘原先离退休职员

        /// <summary>
        /// Records the rehire through EmployeeRecorder: the employee re-enters the company in the
        /// new position (B_PositionID), effective at the job's start time. If loading the employee
        /// or position throws, or the employee is not found, it returns without recording, and
        /// SaveWithTrans carries on with its direct table updates.
        /// </summary>
        private void ExecutePositionChange(JobEntry job, ReEngage reEngage)
        {
            ArrayList changingEmployees = new ArrayList(1);
            changingEmployees.Add(reEngage.EM_ID);
            EmployeeRecorder hr = new EmployeeRecorder();
            // The language is the '#' argument, which GetStringFromArgs resolves to the third or
            // fourth field, or to zh-chs when that field is blank.
            hr.CurrentLanguage = GetStringFromArgs(job.ArgsString, "#");
            // The operator is the first argument and must be a GUID string, since the Guid
            // constructor throws on any other text.
            hr.OperatorID = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));
            Employee employee;
            Position position;
            try
            {
                employee = Employee.GetEmployee(reEngage.EM_ID);
                if (employee == null)
                    return;
                // The position is looked up inside the same try block, so a failure here also
                // skips the ReEnterCompany call.
                position = Position.GetPosition(reEngage.B_PositionID);
            }
            catch
            {
                return;
            }

            // The effective date is the scheduled start time, which GetJobEntry took from the
            // rehire begin date field.
            hr.TakeEffectDate = job.StartAtTime; //生效日期
            hr.ReEnterCompany(employee, position, HRResource.GetResource("返聘", "009004025804", GetStringFromArgs(job.ArgsString, "#")));
            hr.Record();
        }

        /// <summary>
        /// 执行返聘
        /// </summary>
        public void Execute(JobEntry job)
        {
            // Executes the scheduled rehire: the scheduler calls this through IScheduledJob with
            // the JobEntry that GetJobEntry created, whose ArgsString carries the fields that
            // SaveWithTrans reads.
            RunInTransaction runInTran = new RunInTransaction();
            runInTran.Run(new RunInTransactionWithParamsDelegate(SaveWithTrans), job);
            runInTran.Dispose();
        }

        private void SaveWithTrans(params object[] paramsList)
        {
            // Element zero is the JobEntry that Execute passed to RunInTransaction.Run as the only
            // parameter.
            JobEntry job = (JobEntry)paramsList[0];

            string sql;

            // The second argument is the id of the pending record saved by Handle. For the pId
            // variant this is pId; for the other two Handle variants it is the process instance
            // id.
            ReEngage bizinfo = new ReEngage(new Guid(GetStringFromArgs(job.ArgsString, "返聘id")));
            if (bizinfo == null)
                return;

            Employee em = new Employee(bizinfo.EM_ID);

            // Any nonzero value counts as a continuation request; only zero means a fresh rehire.
            bool isContinueReEngage = bizinfo.IsContinueReEngage == 0 ? false : true;

            Guid empid = bizinfo.EM_ID;
            // The rehire begin date is the value written to every date column below and passed to
            // the history procedure.
            DateTime reengagedate = bizinfo.ReEngageBeginDate;
            Guid reenageType = bizinfo.ReEngageType;
            // EmpType is the id of an hm_em_worktype row; it is used below to read that type's
            // counting flag and to write the work type.
            int empType = bizinfo.EmpType;

            // This runs first, while the employee's status, position links and work info still
            // hold their pre-rehire values.
            ExecutePositionChange(job, bizinfo);

            // The inpositionnumber of the new employee type becomes the IsInludedInPositionSetting
            // flag on the position link written in either branch.
            sql = @"select inpositionnumber from hm_em_worktype where id=?";
            object Retobj = DbUtils.RunScalarCommand(sql, Isolation.ReadCommitted, DbUtils.MakeInt16InParam("", (short)empType));
            short workType = Convert.ToInt16(Retobj);
            // 如果为异动
            bool isEngaging = ReEngage.IsEngaging(empid);
            // Continuation branch, taken only when the request is flagged as a continuation and
            // ReEngage.IsEngaging reports that the employee is currently rehired. It moves the
            // primary position link from the pre-retirement position (A_PositionID) to the new one
            // and resets InJobDate, leaving status, user account and other links as they are. When
            // the flag is set but IsEngaging is false, the full rehire branch below runs instead.
            if (isContinueReEngage && isEngaging != false)
            {
                // Only the primary link that still points at A_PositionID changes; if none
                // matches, no row is updated and the existing link stays.
                sql = @"update ORG_Position_Employee set positionid=?,IsInludedInPositionSetting=? where emid=? and positionid=? and isprimary=1";
                DbUtils.RunCommand(sql,
                               DbUtils.MakeGuidInParam("", bizinfo.B_PositionID),
                               DbUtils.MakeInt16InParam("", workType),
                               DbUtils.MakeGuidInParam("", bizinfo.EM_ID),
                               DbUtils.MakeGuidInParam("", bizinfo.A_PositionID)
                               );
                sql = @"update hm_em_workinfo set InJobDate=? where em_id=?";
                DbUtils.RunCommand(sql,
                               DbUtils.MakeDateTimeInParam("", reengagedate),
                               DbUtils.MakeGuidInParam("", empid)
                               );
            }

            //如果非异动
            else
            {
                // Full rehire branch: it reactivates the user account, sets the employee status,
                // replaces every position link with a single primary link to B_PositionID and
                // stamps the begin date on the work info. compId stays Guid.Empty when the
                // employee has no company; in that case any new position whose company id is set
                // counts as a company change.
                Company company = em.Company;
                Guid compId = Guid.Empty;
                if (company != null)
                    compId = company.ID;

                string strM = "UPDATE HRMS_Users SET deleted = 0,isstop=0 WHERE  ID=?";
                DbUtils.RunCommand(strM, DbUtils.MakeGuidInParam("", em.userID));
                sql = @"update HM_Employees set Status=1,EngagerType=2,ReInPosType=2 where em_id = ?";
                DbUtils.RunCommand(sql,
                                    DbUtils.MakeGuidInParam("", empid)
                                  );

                // All existing position links are deleted first, so the insert that follows leaves
                // exactly one link, marked primary and counted in the unit.
                string sDelOldPosRelaySQL = "DELETE ORG_Position_Employee WHERE EMID=?";
                DbUtils.RunCommand(sDelOldPosRelaySQL, DbUtils.MakeGuidInParam("", empid));
                sDelOldPosRelaySQL = @"INSERT INTO ORG_Position_Employee(PositionID,EmID,IsPrimary,IsInludedInPositionSetting,IsInludedInUnitCount) 
                          VALUES(?,?,1,?,1)";
                DbUtils.RunCommand(sDelOldPosRelaySQL,
                        DbUtils.MakeGuidInParam("", bizinfo.B_PositionID),
                        DbUtils.MakeGuidInParam("", empid),
                        DbUtils.MakeInt16InParam("", workType));
                
                sql = @"update hm_em_workinfo set type_=?,InPositionDate=?,EnterDeptDate = ?,InJobDate = ? where em_id=?";
                DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", empType),
                                DbUtils.MakeDateTimeInParam("", reengagedate),
                                DbUtils.MakeDateTimeInParam("", reengagedate),
                                DbUtils.MakeDateTimeInParam("", reengagedate),
                               DbUtils.MakeGuidInParam("", empid)
                               );
                // EnterDate is reset only when the new position belongs to a different company
                // than the employee's current one; within the same company the earlier entry date
                // is kept.
                if (Position.GetCompanyID(bizinfo.B_PositionID) != compId)
                {
                    sql = @"update hm_em_workinfo set EnterDate=? where em_id=?";
                    DbUtils.RunCommand(sql,
                                         DbUtils.MakeDateTimeInParam("", reengagedate),
                                         DbUtils.MakeGuidInParam("", empid)
                                      );
                }
            }

            // Every record of this employee still at IsValidStatus 0 is set to 1, not only the one
            // being executed. This also lifts the block that DoCheckData places on new requests
            // while one is pending.
            sql = @" Update wf_biz_reengageinfo set isvalidstatus = 1 where EM_ID =? and isvalidstatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, empid));

            string sProc = "SP_HR_InPositionhistoryInfo";
            IDbDataParameter[] scriptParams1 ={
                                                  DbUtils.MakeInt32InParam("@OptType", (int)FrameworkOpType.OpTypeReEnter), //继续返聘
                                                  DbUtils.MakeGuidInParam("@EmpID", empid),
                                                  DbUtils.MakeDateTimeInParam("@AppDate", reengagedate),
                                                  DbUtils.MakeGuidInParam("@EnterType", reenageType)
                                              };
            // After the history procedure, UpdateEmpContInfo is called with isAudit true. That
            // negates its increments and so takes back the counts that Handle added when the
            // request completed.
            DbUtils.RunStoredProcedure(sProc, scriptParams1);
            //调整员工类别,人数变动加1
            UpdateEmpContInfo(bizinfo.B_PositionID, empType, true);

            // A Guid's string form is never empty, so in practice only a non-Empty title id passes
            // this check.
            string cTitleId = string.Empty;
            Guid oTitleId = bizinfo.B_JobTitleID;
            cTitleId = oTitleId.ToString();
            if (cTitleId != string.Empty && cTitleId != Guid.Empty.ToString())
            {
                // The COUNT over HM_EM_Speciality by ID serves as an existence check for the
                // chosen title id.
                sql = @"SELECT Count(ISNULL(Index_,0))
									FROM HM_EM_Speciality
									WHERE ID=?";
                object objResult = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", oTitleId));

                if (DbUtils.GetInt32Value(objResult, 0) > 0)
                {
                    // All speciality rows of the employee are deleted and one row with the new
                    // title is inserted. Afterwards the employee holds exactly this title, awarded
                    // on the job's start date with the time part dropped.
                    sql = "DELETE HM_EM_Speciality_Employee Where EM_ID = ?";
                    DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", empid));
                    sql = "Insert into HM_EM_Speciality_Employee(EM_ID,SpecialityID,AwardDate) values(?,?,?)";
                    DbUtils.RunCommand(sql,
                        DbUtils.MakeGuidInParam("", empid),
                        DbUtils.MakeGuidInParam("", oTitleId),
                        DbUtils.MakeDateTimeInParam("", job.StartAtTime.Date));
                }
            }

            // The job level is passed as text: the id string when a level was chosen, otherwise an
            // empty string for UpdateEmpJobLevelInfo.
            string lJobLevelId = string.Empty;
            if (bizinfo.B_JobLevelID != Guid.Empty)
            {
                lJobLevelId = bizinfo.B_JobLevelID.ToString();
            }

            UpdateEmpJobLevelInfo(empid, lJobLevelId);

            //员工历史记录
            HistoryControl hist = new HistoryControl(HistoryControl.ReEngageType, empid, empid);
            // The history entry is saved before RecordEmp adds the employee record for the same
            // rehire type.
            hist.Save();
            string idCardId = em.IDCardID;
            // The identity number for the history record is the ID card number, or the passport
            // number when the card number is null or empty.
            if (idCardId == null || idCardId.Length == 0)
            {
                idCardId = em.Passport;
            }

            //执行人应从job参数获取
            Guid operatorID = new Guid();
            // A null or empty operator field yields Guid.Empty; any other text must be a GUID.
            string args = GetStringFromArgs(job.ArgsString, "操作人");
            if (args == null || args.Length == 0)
            {
                operatorID = Guid.Empty;
            }
            else
            {
                operatorID = new Guid(args);
            }

            hist.RecordEmp(empid, idCardId, HistoryControl.ReEngageType, operatorID);

            // The salary-sync date is read only when the arguments hold four fields; otherwise
            // GetStringFromArgs returns an empty string and the job start time is kept. Example:
            // 'op,id,date,lang' gives the third field, while the three-field form written by the
            // userAccount variant of MakeJobEntryArgs leaves the start time.
            string dateTime = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
            DateTime paEffectiveDate = job.StartAtTime;
            if (!string.IsNullOrEmpty(dateTime))
            {
                paEffectiveDate = DateTime.Parse(dateTime);
            }
            // Same language field as ExecutePositionChange used, with zh-chs as the fallback.
            string sLanguage = GetStringFromArgs(job.ArgsString, "#");
            //调动薪酬变动
            SalarySyncJob synJobInfo = new SalarySyncJob();
            // The salary sync job is tied to this rehire record and targets the employee. It is
            // typed as a position change starting on the sync date worked out above.
            synJobInfo.AffairID = bizinfo.ID;
            synJobInfo.SynObjID = empid;   //同步人员
            synJobInfo.Language = sLanguage;
            synJobInfo.OpType = AffairOperationType.AffairOperationTypeEmployeeReEngage;
            synJobInfo.StartTime = paEffectiveDate;
            synJobInfo.SyncType = SalarySyncType.PositionChange;
            SynchronizeSalaryAffair synobject = new SynchronizeSalaryAffair();
            synobject.AddSalaryJobAfterAffair(synJobInfo);
        }

        /// <summary>
        /// 重新聘用员工
        /// </summary>
        public void ReInPos(Guid empID, Guid userID, string Account, Guid newposID, DateTime inpostDate, string IDCard, string passport, int type, Guid newTypeID)
        {
            // Clears the deleted and stop flags of the HRMS_Users row given by userID. The full
            // rehire branch of SaveWithTrans runs the same statement for the employee's user.
            string strM = "UPDATE HRMS_Users SET deleted =0,isstop=0  WHERE ID=?";
            DbUtils.RunCommand(strM, DbUtils.MakeGuidInParam("", userID));
        }

        #endregion

        #region 设定状态
        #region 新值设定
        /// <summary>
        /// 业务数据临时保存
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">业务数据</param>
        /// <param name="pId">流程实例id/私服务队列消息体id</param>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            //删除之前已保存的旧业务数据
            DeleteBusinissData(processIns.Id);

            // Form fields are located by their display names through GetKeyData. A missing rank or
            // title key is null and leads to Guid.Empty and null in the record below.
            Guid processId = processIns.ProcessId;
            ProcessFormKeyData keyPerson = GetKeyData(processId, "返聘对象");
            ProcessFormKeyData keyNewPosition = GetKeyData(processId, "返聘后的职位");
            ProcessFormKeyData keyLastPosition = GetKeyData(processId, "离退休前的职位");

            ProcessFormKeyData keyNewJobLevel = GetKeyData(processId, "返聘后的职称");
            ProcessFormKeyData keyLastJobLevel = GetKeyData(processId, "离退休前的职称");
            ProcessFormKeyData keyNewRank = GetKeyData(processId, "返聘后的职级");
            ProcessFormKeyData keyLastRank = GetKeyData(processId, "离退休前的职级");

            OrganizationalUnit newOrgUnit, lastOrgUnit;
            Job newJob, lastJob; ;
            // GetOrgUnit derives the unit and job from each chosen position; an empty position id
            // gives null for both.
            newOrgUnit = GetOrgUnit(keyNewPosition, data, out newJob);
            lastOrgUnit = GetOrgUnit(keyLastPosition, data, out lastJob);
            // Salaries default to 0 when the form value is blank; otherwise the text must convert
            // to a float.
            string sSalary = data.GetString(GetKeyData(processId, "返聘后的薪资"));
            float newSalary = 0;
            if (IsNotNull(sSalary))
            {
                newSalary = Convert.ToSingle(sSalary);
            }
            sSalary = data.GetString(GetKeyData(processId, "离退休前的薪资"));
            float lastSalary = 0;
            if (IsNotNull(sSalary))
            {
                lastSalary = Convert.ToSingle(sSalary);
            }
            DateTime appDateTime;
            // Form data submitted through the process takes the instance creation time as the
            // application date. Other data sources must supply the application-date field as
            // parseable text.
            if (data is ProcessFormData)
            {
                appDateTime = processIns.CreationTime;
            }
            else
            {
                appDateTime = DateTime.Parse(data.GetString(GetKeyData(processId, "申请日期")));
            }

            Employee emp = new Employee(data.GetID(keyPerson));
            // The name, pre-retirement unit and position name are kept on the handler instance
            // after the save.
            m_employeeName = emp.Name;
            m_employeeUnitName = lastOrgUnit != null ? lastOrgUnit.Name : null;
            m_employeePositionName = data.GetString(keyLastPosition);

            if (data.GetString(GetKeyData(processId, "离退休日期")) != null && data.GetString(GetKeyData(processId, "离退休日期")) != "")
            {
                DateTime.Parse(data.GetString(GetKeyData(processId, "离退休日期")));
            }
            else
            {
                string sql = "select top 1 retiredate from wf_biz_retireinfo where em_id=? order by retiredate desc";
                object Retobj = DbUtils.RunScalarCommand(sql, Isolation.ReadCommitted, DbUtils.MakeGuidInParam("", emp.ID));
                Convert.ToDateTime(Retobj);
            }

            // Builds the pending record: the B_ fields describe the rehire position and the A_
            // fields the pre-retirement one. The record id is pId, which is what SaveWithTrans
            // later loads from the second job argument.
            ReEngage reEngage = new ReEngage();
            reEngage.ID = pId;
            reEngage.EM_ID = emp.ID;
            reEngage.EmployeeName = emp.Name;
            reEngage.Sex = emp.Sex;
            reEngage.BirthDay = emp.Birthday;
            reEngage.B_UnitID = (newOrgUnit != null) ? newOrgUnit.ID : Guid.Empty;
            reEngage.B_UnitName = (newOrgUnit != null) ? newOrgUnit.Name : null;
            reEngage.B_PositionID = data.GetID(keyNewPosition);
            reEngage.B_PositionName = data.GetString(keyNewPosition);
            reEngage.B_JobID = (newJob != null) ? newJob.ID : Guid.Empty;
            reEngage.B_JobName = (newJob != null) ? newJob.Name : null;
            // Rank and title are optional form keys; when a key is absent, the id stays Guid.Empty
            // and the name null.
            reEngage.B_JobLevelID = (keyNewRank != null) ? data.GetID(keyNewRank) : Guid.Empty;
            reEngage.B_JobLevelName = (keyNewRank != null) ? data.GetString(keyNewRank) : null;
            reEngage.B_JobTitleID = (keyNewJobLevel != null) ? data.GetID(keyNewJobLevel) : Guid.Empty;
            reEngage.B_JobTitleName = (keyNewJobLevel != null) ? data.GetString(keyNewJobLevel) : null;
            reEngage.B_Salary = newSalary;
            reEngage.ReEngageType = data.GetID(GetKeyData(processId, "返聘类型"));
            // The employee type comes from the field's id string and must convert to Int32;
            // SaveWithTrans later uses it as an hm_em_worktype id.
            reEngage.EmpType = Convert.ToInt32(data.GetStringID(GetKeyData(processId, "返聘后职员类型")));
            reEngage.ReEngageReason = data.GetString(GetKeyData(processId, "返聘原因"));
            reEngage.ReEngageBeginDate = DateTime.Parse(data.GetString(GetKeyData(processId, "返聘开始日期")));

            // The end date is optional and stays unset when the field is null or empty.
            if (data.GetString(GetKeyData(processId, "返聘结束日期")) != null && data.GetString(GetKeyData(processId, "返聘结束日期")) != "")
            {
                reEngage.ReEngageEndDate = DateTime.Parse(data.GetString(GetKeyData(processId, "返聘结束日期")));
            }
            // The continuation choice is stored as Int16; SaveWithTrans treats any nonzero value
            // as a continuation.
            reEngage.IsContinueReEngage = Convert.ToInt16(data.GetStringID(GetKeyData(processId, "是否为返聘续聘")));
            reEngage.A_UnitID = (lastOrgUnit != null) ? lastOrgUnit.ID : Guid.Empty;
            reEngage.A_UnitName = (lastOrgUnit != null) ? lastOrgUnit.Name : null;
            reEngage.A_PositionID = data.GetID(keyLastPosition);
            reEngage.A_PositionName = data.GetString(keyLastPosition);
            reEngage.A_JobID = (lastJob != null) ? lastJob.ID : Guid.Empty;
            reEngage.A_JobName = (lastJob != null) ? lastJob.Name : null;
            reEngage.A_JobLevelID = (keyLastRank != null) ? data.GetID(keyLastRank) : Guid.Empty;
            reEngage.A_JobLevelName = (keyLastRank != null) ? data.GetString(keyLastRank) : null;
            reEngage.A_JobTitleID = (keyLastJobLevel != null) ? data.GetID(keyLastJobLevel) : Guid.Empty;
            reEngage.A_JobTitleName = (keyLastJobLevel != null) ? data.GetString(keyLastJobLevel) : null;
            reEngage.A_Salary = lastSalary;
            reEngage.ApplicationDate = appDateTime;
            // The approve date is the save time, and IsValidStatus 0 marks the record as pending
            // until SaveWithTrans sets it to 1.
            reEngage.ApproveDate = System.DateTime.Now;
            reEngage.IsValidStatus = 0;
            // The salary-sync effective date comes from GetSynPaDate, which is given the
            // begin-date field name.
            reEngage.PAEffectiveDate = GetSynPaDate(processId, data, "返聘开始日期");
            reEngage.Save();
            // Custom user fields are saved under the same pId as the record.
            SaveUserField(pId, processIns.ProcessId, data);
        }

        /// <summary>
        /// 处理流程结束后的业务
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">业务数据</param>
        /// <param name="pId">流程实例id/私服务队列消息体id</param>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            //添加计划任务
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

            //保存业务数据
            TempSaveData(processIns, data, pId);

            // The job and the record both key on pId: the job's second argument is pId, and
            // TempSaveData stores the record under pId, so Execute can find it.
            ProcessFormKeyData keyOwner = GetKeyData(processIns.ProcessId, "返聘对象");

            //添加参考记录
            SaveRefEmpInfo(data.GetID(keyOwner), processIns.ProcessId, processIns.Id, data);
            //调整员工类别，人数加1
            ProcessFormKeyData keyNewEmpType = GetKeyData(processIns.ProcessId, "返聘后职员类型");
            ProcessFormKeyData keyNewPosition = GetKeyData(processIns.ProcessId, "返聘后的职位");
            // isAudit false keeps the increments positive: the new position's rehire counters go
            // up now, and SaveWithTrans takes them back at execution.
            UpdateEmpContInfo(data.GetID(keyNewPosition), Convert.ToInt32(data.GetStringID(keyNewEmpType)), false);

            Guid operationEmpID = data.GetID(keyOwner);
            Employee owner = Employee.GetEmployee(operationEmpID);
            LogProxy.Info("HRC00257", string.Format(HRResource.GetResource("申请返聘：{0}({1})", "009004054775"), owner.Name, owner.Code));
        }

        /// <summary>
        /// 处理流程结束后的业务
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">业务数据</param>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            // This is the variant DoAfterProcessComplate calls with processIns.ProcessData. The
            // record and the job both use the instance id, and it saves no user fields and no
            // reference record.
            Guid processInstID = processIns.Id;
            //添加计划任务
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, processInstID));

            //删除之前已保存的业务数据
            DeleteBusinissData(processInstID);

            ///获取业务数据
            Process process = processIns.Definition;
            // Field lookups take the process definition here instead of its id; the record fields
            // are otherwise filled as in TempSaveData.
            ProcessFormKeyData keyOwner = GetKeyData(process, "返聘对象");
            ProcessFormKeyData keyNewPosition = GetKeyData(process, "返聘后的职位");
            ProcessFormKeyData keyLastPosition = GetKeyData(process, "离退休前的职位");

            ProcessFormKeyData keyNewJobLevel = GetKeyData(process, "返聘后的职称");
            ProcessFormKeyData keyLastJobLevel = GetKeyData(process, "离退休前的职称");
            ProcessFormKeyData keyNewRank = GetKeyData(process, "返聘后的职级");
            ProcessFormKeyData keyLastRank = GetKeyData(process, "离退休前的职级");

            OrganizationalUnit newOrgUnit, lastOrgUnit;
            Job newJob, lastJob; ;
            newOrgUnit = GetOrgUnit(keyNewPosition, data, out newJob);
            lastOrgUnit = GetOrgUnit(keyLastPosition, data, out lastJob);
            string sSalary = data.GetString(GetKeyData(process, "返聘后的薪资"));
            float newSalary = 0;
            if (IsNotNull(sSalary))
            {
                newSalary = Convert.ToSingle(sSalary);
            }
            sSalary = data.GetString(GetKeyData(process, "离退休前的薪资"));
            float lastSalary = 0;
            if (IsNotNull(sSalary))
            {
                lastSalary = Convert.ToSingle(sSalary);
            }
            DateTime appDateTime;
            if (data is ProcessFormData)
            {
                appDateTime = processIns.CreationTime;
            }
            else
            {
                appDateTime = DateTime.Parse(data.GetString(GetKeyData(process, "申请日期")));
            }

            Employee emp = new Employee(data.GetID(keyOwner));

            if (data.GetString(GetKeyData(process, "离退休日期")) != null && data.GetString(GetKeyData(process, "离退休日期")) != "")
            {
                DateTime.Parse(data.GetString(GetKeyData(process, "离退休日期")));
            }
            else
            {
                string sql = "select top 1 retiredate from wf_biz_retireinfo where em_id=? order by retiredate desc";
                object Retobj = DbUtils.RunScalarCommand(sql, Isolation.ReadCommitted, DbUtils.MakeGuidInParam("", emp.ID));
                Convert.ToDateTime(Retobj);
            }

            ReEngage reEngage = new ReEngage();
            // The record id is the instance id, matching the id that GetJobEntry wrote into the
            // job arguments.
            reEngage.ID = processInstID;
            reEngage.EM_ID = emp.ID;
            reEngage.EmployeeName = emp.Name;
            reEngage.Sex = emp.Sex;
            reEngage.BirthDay = emp.Birthday;
            reEngage.B_UnitID = (newOrgUnit != null) ? newOrgUnit.ID : Guid.Empty;
            reEngage.B_UnitName = (newOrgUnit != null) ? newOrgUnit.Name : null;
            reEngage.B_PositionID = data.GetID(keyNewPosition);
            reEngage.B_PositionName = data.GetString(keyNewPosition);
            reEngage.B_JobID = (newJob != null) ? newJob.ID : Guid.Empty;
            reEngage.B_JobName = (newJob != null) ? newJob.Name : null;
            reEngage.B_JobLevelID = (keyNewRank != null) ? data.GetID(keyNewRank) : Guid.Empty;
            reEngage.B_JobLevelName = (keyNewRank != null) ? data.GetString(keyNewRank) : null;
            reEngage.B_JobTitleID = (keyNewJobLevel != null) ? data.GetID(keyNewJobLevel) : Guid.Empty;
            reEngage.B_JobTitleName = (keyNewJobLevel != null) ? data.GetString(keyNewJobLevel) : null;
            reEngage.B_Salary = newSalary;
            reEngage.ReEngageType = data.GetID(GetKeyData(process, "返聘类型"));
            reEngage.EmpType = Convert.ToInt32(data.GetStringID(GetKeyData(process, "返聘后职员类型")));
            reEngage.ReEngageReason = data.GetString(GetKeyData(process, "返聘原因"));
            reEngage.ReEngageBeginDate = DateTime.Parse(data.GetString(GetKeyData(process, "返聘开始日期")));

            if (data.GetString(GetKeyData(process, "返聘结束日期")) != null && data.GetString(GetKeyData(process, "返聘结束日期")) != "")
            {
                reEngage.ReEngageEndDate = DateTime.Parse(data.GetString(GetKeyData(process, "返聘结束日期")));
            }
            reEngage.IsContinueReEngage = Convert.ToInt16(data.GetStringID(GetKeyData(process, "是否为返聘续聘")));
            reEngage.A_UnitID = (lastOrgUnit != null) ? lastOrgUnit.ID : Guid.Empty;
            reEngage.A_UnitName = (lastOrgUnit != null) ? lastOrgUnit.Name : null;
            reEngage.A_PositionID = data.GetID(keyLastPosition);
            reEngage.A_PositionName = data.GetString(keyLastPosition);
            reEngage.A_JobID = (lastJob != null) ? lastJob.ID : Guid.Empty;
            reEngage.A_JobName = (lastJob != null) ? lastJob.Name : null;
            reEngage.A_JobLevelID = (keyLastRank != null) ? data.GetID(keyLastRank) : Guid.Empty;
            reEngage.A_JobLevelName = (keyLastRank != null) ? data.GetString(keyLastRank) : null;
            reEngage.A_JobTitleID = (keyLastJobLevel != null) ? data.GetID(keyLastJobLevel) : Guid.Empty;
            reEngage.A_JobTitleName = (keyLastJobLevel != null) ? data.GetString(keyLastJobLevel) : null;
            reEngage.A_Salary = lastSalary;
            reEngage.ApplicationDate = appDateTime;
            reEngage.ApproveDate = System.DateTime.Now;
            reEngage.IsValidStatus = 0;
            reEngage.PAEffectiveDate = GetSynPaDate(processIns.ProcessId, data, "返聘开始日期");
            // After the record is saved, the new position's counters are raised with isAudit
            // false, as in the pId variant.
            reEngage.Save();
            //调整员工类别，人数加1
            UpdateEmpContInfo(data.GetID(keyNewPosition), Convert.ToInt32(data.GetStringID(GetKeyData(process, "返聘后职员类型"))), false);
            LogProxy.Info("HRC00257", string.Format(HRResource.GetResource("申请返聘：{0}({1})", "009004054775"), emp.Name, emp.Code));
        }

        /// <summary>
        /// 流程结束时，直接保存业务数据，使用监控处理
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">业务数据</param>
        /// <param name="userAccount">当前登录用户账号</param>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            // Variant for a given login account: the job's operator is resolved from userAccount
            // through GUIUser. Its arguments hold only the operator, the instance id and the
            // language.
            Guid processInstID = processIns.Id;
            //添加计划任务
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, processInstID));

            //删除之前已保存的业务数据
            DeleteBusinissData(processInstID);

            ///获取业务数据
            Process process = processIns.Definition;
            ProcessFormKeyData keyOwner = GetKeyData(process, "返聘对象");
            ProcessFormKeyData keyNewPosition = GetKeyData(process, "返聘后的职位");
            ProcessFormKeyData keyLastPosition = GetKeyData(process, "离退休前的职位");

            ProcessFormKeyData keyNewJobLevel = GetKeyData(process, "返聘后的职称");
            ProcessFormKeyData keyLastJobLevel = GetKeyData(process, "离退休前的职称");
            ProcessFormKeyData keyNewRank = GetKeyData(process, "返聘后的职级");
            ProcessFormKeyData keyLastRank = GetKeyData(process, "离退休前的职级");

            OrganizationalUnit newOrgUnit, lastOrgUnit;
            Job newJob, lastJob; ;
            newOrgUnit = GetOrgUnit(keyNewPosition, data, out newJob);
            lastOrgUnit = GetOrgUnit(keyLastPosition, data, out lastJob);
            string sSalary = data.GetString(GetKeyData(process, "返聘后的薪资"));
            float newSalary = 0;
            if (IsNotNull(sSalary))
            {
                newSalary = Convert.ToSingle(sSalary);
            }
            sSalary = data.GetString(GetKeyData(process, "离退休前的薪资"));
            float lastSalary = 0;
            if (IsNotNull(sSalary))
            {
                lastSalary = Convert.ToSingle(sSalary);
            }
            DateTime appDateTime;
            if (data is ProcessFormData)
            {
                appDateTime = processIns.CreationTime;
            }
            else
            {
                appDateTime = DateTime.Parse(data.GetString(GetKeyData(process, "申请日期")));
            }

            Employee emp = new Employee(data.GetID(keyOwner));

            if (data.GetString(GetKeyData(process, "离退休日期")) != null && data.GetString(GetKeyData(process, "离退休日期")) != "")
            {
                DateTime.Parse(data.GetString(GetKeyData(process, "离退休日期")));
            }
            else
            {
                string sql = "select top 1 retiredate from wf_biz_retireinfo where em_id=? order by retiredate desc";
                object Retobj = DbUtils.RunScalarCommand(sql, Isolation.ReadCommitted, DbUtils.MakeGuidInParam("", emp.ID));
                Convert.ToDateTime(Retobj);
            }

            ReEngage reEngage = new ReEngage();
            reEngage.ID = processInstID;
            reEngage.EM_ID = emp.ID;
            reEngage.EmployeeName = emp.Name;
            reEngage.Sex = emp.Sex;
            reEngage.BirthDay = emp.Birthday;
            reEngage.B_UnitID = (newOrgUnit != null) ? newOrgUnit.ID : Guid.Empty;
            reEngage.B_UnitName = (newOrgUnit != null) ? newOrgUnit.Name : null;
            reEngage.B_PositionID = data.GetID(keyNewPosition);
            reEngage.B_PositionName = data.GetString(keyNewPosition);
            reEngage.B_JobID = (newJob != null) ? newJob.ID : Guid.Empty;
            reEngage.B_JobName = (newJob != null) ? newJob.Name : null;
            reEngage.B_JobLevelID = (keyNewRank != null) ? data.GetID(keyNewRank) : Guid.Empty;
            reEngage.B_JobLevelName = (keyNewRank != null) ? data.GetString(keyNewRank) : null;
            reEngage.B_JobTitleID = (keyNewJobLevel != null) ? data.GetID(keyNewJobLevel) : Guid.Empty;
            reEngage.B_JobTitleName = (keyNewJobLevel != null) ? data.GetString(keyNewJobLevel) : null;
            reEngage.B_Salary = newSalary;
            reEngage.ReEngageType = data.GetID(GetKeyData(process, "返聘类型"));
            reEngage.EmpType = Convert.ToInt32(data.GetStringID(GetKeyData(process, "返聘后职员类型")));
            reEngage.ReEngageReason = data.GetString(GetKeyData(process, "返聘原因"));
            reEngage.ReEngageBeginDate = DateTime.Parse(data.GetString(GetKeyData(process, "返聘开始日期")));

            if (data.GetString(GetKeyData(process, "返聘结束日期")) != null && data.GetString(GetKeyData(process, "返聘结束日期")) != "")
            {
                reEngage.ReEngageEndDate = DateTime.Parse(data.GetString(GetKeyData(process, "返聘结束日期")));
            }
            reEngage.IsContinueReEngage = Convert.ToInt16(data.GetStringID(GetKeyData(process, "是否为返聘续聘")));
            reEngage.A_UnitID = (lastOrgUnit != null) ? lastOrgUnit.ID : Guid.Empty;
            reEngage.A_UnitName = (lastOrgUnit != null) ? lastOrgUnit.Name : null;
            reEngage.A_PositionID = data.GetID(keyLastPosition);
            reEngage.A_PositionName = data.GetString(keyLastPosition);
            reEngage.A_JobID = (lastJob != null) ? lastJob.ID : Guid.Empty;
            reEngage.A_JobName = (lastJob != null) ? lastJob.Name : null;
            reEngage.A_JobLevelID = (keyLastRank != null) ? data.GetID(keyLastRank) : Guid.Empty;
            reEngage.A_JobLevelName = (keyLastRank != null) ? data.GetString(keyLastRank) : null;
            reEngage.A_JobTitleID = (keyLastJobLevel != null) ? data.GetID(keyLastJobLevel) : Guid.Empty;
            reEngage.A_JobTitleName = (keyLastJobLevel != null) ? data.GetString(keyLastJobLevel) : null;
            reEngage.A_Salary = lastSalary;
            reEngage.ApplicationDate = appDateTime;
            reEngage.ApproveDate = System.DateTime.Now;
            reEngage.IsValidStatus = 0;
            // This variant sets no PAEffectiveDate on the record. Its three-field job arguments
            // make SaveWithTrans fall back to the job start time for salary sync.
            reEngage.Save();
            //调整员工类别，人数加1
            UpdateEmpContInfo(data.GetID(keyNewPosition), Convert.ToInt32(data.GetStringID(GetKeyData(process, "返聘后职员类型"))), false);
            LogProxy.Info("HRC00257", string.Format(HRResource.GetResource("申请返聘：{0}({1})", "009004054775"), emp.Name, emp.Code));
        }

        /// <summary>
        /// 生存数据之前处理数据
        /// </summary>
        /// <param name="processId">流程id</param>
        /// <param name="data">业务数据</param>
        /// <param name="message">错误消息</param>
        /// <returns></returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // Checks run in order, and the first failure sets message and returns false. The new
            // position must exist, the employee may have no other pending record, the position
            // must accept the employee type, the rehire type must be set, and the sync date may
            // not come before the begin date.
            Guid oldPositionID = data.GetID(GetKeyData(processId, "离退休前的职位"));
            Guid newPositionID = data.GetID(GetKeyData(processId, "返聘后的职位"));

            //返聘后职位是否不存在
            if (!Position.IsExist(newPositionID))
            {
                message = HRResource.GetResource("返聘后的职位已经被删除，请重新选择返聘后的职位！", "009004025805"); //返聘后的职位已经被删除，请重新选择返聘后的职位！
                return false;
            }
            ProcessFormKeyData objetcKeyData = GetKeyData(processId, "返聘对象");
            Employee emp = new Employee(data.GetID(objetcKeyData));
            string objSql = "";
            // Before an instance exists, every pending record of the employee counts. Once it
            // exists, the record whose id equals the instance id is excluded, so submitting that
            // instance again passes this check.
            ProcessInstance instance = data.ProcessInstance;
            if (instance == null)
            {
                objSql = "select count(1) from wf_biz_reengageinfo where isValidStatus = 0 and EM_ID = ?";
                object objRet = DbUtils.RunScalarCommand(objSql, DbUtils.MakeGuidInParam("", emp.ID));
                int intValue = (int)objRet;
                if (intValue > 0)
                {
                    message = HRResource.GetResource("该职员尚有未生效的返聘工作流，不能提交新的返聘申请！", "009004053832"); //该职员尚有未生效的返聘工作流，不能提交新的返聘申请！
                    return false;
                }
            }
            else
            {
                objSql = "select count(1) from wf_biz_reengageinfo where isValidStatus = 0 and EM_ID = ? and ID <> ?";
                object objRet = DbUtils.RunScalarCommand(objSql, DbUtils.MakeGuidInParam("", emp.ID), DbUtils.MakeGuidInParam("", instance.Id));
                int intValue = (int)objRet;
                if (intValue > 0)
                {
                    message = HRResource.GetResource("该职员尚有未生效的返聘工作流，不能提交新的返聘申请！", "009004053832"); //该职员尚有未生效的返聘工作流，不能提交新的返聘申请！
                    return false;
                }
            }

            // A non-empty result from IsEnableToAddEmp is treated as the rejection message and
            // returned as is.
            message = Position.IsEnableToAddEmp(newPositionID, "", data.GetStringID(GetKeyData(processId, "返聘后职员类型")), "");
            if (message.Length > 0)
            {
                return false;
            }
            string reEngageType = data.GetString(GetKeyData(processId, "返聘类型"));
            if (reEngageType == null || reEngageType.Trim() == string.Empty)
            {
                message = HRResource.GetResource("返聘类型不能为空!", "009004025779");
                return false;
            }

            //同步工资检查
            ProcessFormKeyData paEffectiveKeyData = GetKeyData(processId, "同步工资生效日期");
            // The begin date must parse here. Without a sync date field or value, the sync date
            // equals the begin date and passes.
            DateTime reEngageBeginDate = DateTime.Parse(data.GetString(GetKeyData(processId, "返聘开始日期")));
            DateTime paEffectiveDate = reEngageBeginDate;
            if (paEffectiveKeyData != null)
            {
                string dateTime = data.GetString(paEffectiveKeyData);
                if (!string.IsNullOrEmpty(dateTime))
                {
                    paEffectiveDate = DateTime.Parse(dateTime);
                    // Example: a sync date one day before the begin date fails; the same day or
                    // any later day passes.
                    if (paEffectiveDate < reEngageBeginDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于返聘开始日期！", "009004052345");
                        return false;
                    }
                }
            }
            // On success, message is null rather than an empty string.
            message = null;
            return true;
        }

        /// <summary>
        /// 获得业务对象
        /// </summary>
        /// <param name="processID">流程id</param>
        /// <param name="data">业务数据</param>
        /// <returns></returns>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // Returns the employee id held in the rehire-subject field of the form.
            return data.GetID(GetKeyData(processID, "返聘对象"));
        }

        /// <summary>
        /// 处理器数据显示检查，如果正确则继续，否则跳转到出错提示页面
        /// </summary>
        /// <param name="process">流程</param>
        /// <param name="data">流程数据</param>
        /// <param name="message">如果返回false，返回的错误消息</param>
        /// <returns></returns>
        public override bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message)
        {
            // No check is made before display; the form is always shown.
            message = null;
            return true;
        }

        /// <summary>
        /// 获取实体类型bizobject
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <returns>User</returns>
        public override User GetBizObject(ProcessInstance processIns)
        {
            return GetBizObject(processIns, "返聘对象");
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 流程实例创建成功后处理
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            // Sends the approval task for the first step, naming the rehire subject, before the
            // base class runs its own creation handling.
            SendTask(processIns
                , HRResource.GetResource("请审批{0}的返聘申请！", "009004025790", GetBizObjectName(processIns))//"请审批{0}的返聘申请！"
                , HRResource.GetResource("返聘申请!", "009004025791")//"返聘申请!"
                , HRResource.GetResource("查看审批", "009004025644")//"查看审批"
                );

            base.DoAfterProcessInsCreated(processIns);
        }

        /// <summary>
        /// 流程被打回后重新流转成功后处理
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            // Rejection notice: it goes to the receivers configured for the NoAgree condition or
            // the default condition value, each bound to this instance; with none configured, it
            // goes to the process starters.
            string title = HRResource.GetResource("答复: 请审批{0}的返聘申请！", "009004025792", GetBizObjectName(processIns));//"答复: 请审批 的返聘申请！";
            string body = string.Format(GetMessageFrame(), HRResource.GetResource("{0}的返聘申请被打回", "009004025793", GetBizObjectName(processIns)), GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));

            ArrayList receivers = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, new Conditions[] { Conditions.NoAgree, default(Conditions) });
            if (receivers != null && receivers.Count > 0)
            {
                foreach (ProcessOverReceiver receiver in receivers)
                {
                    receiver.ProcessInstance = processIns;
                    receiver.SendMessage(title, body, CurrentUser);
                }
            }
            else
            {
                SendMessage(GetStarters(processIns), title, body);
            }
        }

        /// <summary>
        /// 流程结束后处理
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            // Approval notice, sent like the rejection notice but to receivers for the Agree
            // condition, falling back to the starters.
            string title = HRResource.GetResource("{0}的关于{1}的返聘申请已审批通过 ", "009004025794", GetStarter(processIns).EmployeeName, GetBizObjectName(processIns));// "返聘申请审批通过";
            string body = MakeMessageBody(processIns.StartActivityInstance, HRResource.GetResource("{0}的返聘申请已审批通过!", "009004025795", GetBizObjectName(processIns)), HRResource.GetResource("查看结果", "009004025651"));
            ArrayList receivers = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, new Conditions[] { Conditions.Agree, default(Conditions) });
            if (receivers != null && receivers.Count > 0)
            {
                foreach (ProcessOverReceiver receiver in receivers)
                {
                    receiver.ProcessInstance = processIns;
                    receiver.SendMessage(title, body, CurrentUser);
                }
            }
            else
            {
                SendMessage(GetStarters(processIns), title, body);
            }

            // Completion triggers Handle only after the notices are sent; Handle schedules the job
            // and saves the pending record.
            Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// 活动实例的流转后处理
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="from">活动实例</param>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            // Each move to a new activity sends the same approval task text as at creation.
            SendTask(processIns, HRResource.GetResource("请审批{0}的返聘申请！", "009004025790", GetBizObjectName(processIns))//"请审批{0}的返聘申请！"
                , HRResource.GetResource("返聘申请!", "009004025791")//"返聘申请!"
                , HRResource.GetResource("查看审批", "009004025644"));//"查看审批"
        }

        #endregion

        /// <summary>
        /// 返聘业务中用到的日志记录方法
        /// </summary>
        /// <param name="input"></param>
        public static void Trace(string input)
        {
            // Appends an entry to a fixed file: OpenOrCreate keeps existing content, and seeking
            // to the end makes each write append. An entry is a header line, the current time and
            // date, the input and a dashed separator line.
            FileStream fs = new FileStream("e:\\log.txt", System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            m_streamWriter.Write(HRResource.GetResource("日志项 : ", "009004025747"));
            m_streamWriter.WriteLine();
            m_streamWriter.Write("{0} {1} ", System.DateTime.Now.ToLongTimeString(), System.DateTime.Now.ToLongDateString());
            m_streamWriter.WriteLine();
            m_streamWriter.Write(input);
            m_streamWriter.Write("------------------------------------");
            m_streamWriter.WriteLine();
            m_streamWriter.Flush();
            m_streamWriter.Close();
        }
        #region 私有方法

        /// <summary>
        /// Resolves the position chosen in a form field to its unit and job. An empty id gives null
        /// for both; otherwise the position is loaded, its unit is returned and its job is passed
        /// out.
        /// </summary>
        private OrganizationalUnit GetOrgUnit(ProcessFormKeyData keyData, IProcessData data, out Job job)
        {
            Guid positionID = data.GetID(keyData);
            if (positionID == Guid.Empty)
            {
                job = null;
                return null;
            }
            Position position = Position.GetPosition(positionID);
            job = position.Job;
            return position.OrganizationalUnit;
        }

        /// <summary>
        /// 获取创建计划任务对象
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        /// <param name="id">私服务队列消息体id</param>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            // The job fires at the rehire begin date read from the instance's own process data.
            // The handler's runtime type is passed, so the entry refers to this class and its
            // Execute.
            IProcessData data = processIns.ProcessData;
            DateTime reEngageBeginTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "返聘开始日期")));
            return new JobEntry(reEngageBeginTime, GetType(), MakeJobEntryArgs(data, processIns.ProcessId, id));
        }

        /// <summary>
        /// 获取创建计划任务对象
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
        {
            // Same as the overload above, with the begin-date field located through the process
            // definition and the arguments built for userAccount.
            Process process = processIns.Definition;
            IProcessData data = processIns.ProcessData;
            DateTime reEngageBeginTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(process, "返聘开始日期")));
            return new JobEntry(reEngageBeginTime, GetType(), MakeJobEntryArgs(data, process, userAccount, id));
        }

        /// <summary>
        /// Appends the field's id string followed by a comma.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Process process, string name)
        {
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(process, name)));
            args.Append(',');
        }

        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name)
        {
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(processId, name)));
            args.Append(',');
        }

        /// <summary>
        /// With base64 set, the text is encoded to UTF-8 and then to Base64. The Base64 alphabet
        /// has no comma, so the value cannot split the comma-joined argument string. Null text
        /// becomes an empty string first, giving an empty field.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Process process, string name, bool base64)
        {
            string str;
            if (base64)
            {
                string text = data.GetString(ProcessFormKeyData.GetInstance(process, name));
                if (text == null)
                    text = string.Empty;
                str = Convert.ToBase64String(new UTF8Encoding().GetBytes(text));
            }
            else
            {
                str = data.GetString(ProcessFormKeyData.GetInstance(process, name));
            }
            args.Append(str);
            args.Append(',');
        }

        /// <summary>
        /// Same as the Process overload, with the field located by process id.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name, bool base64)
        {
            string str;
            if (base64)
            {
                string text = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
                if (text == null)
                    text = string.Empty;
                str = Convert.ToBase64String(new UTF8Encoding().GetBytes(text));
            }
            else
            {
                str = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
            }
            args.Append(str);
            args.Append(',');
        }

        /// <summary>
        /// Three-field form 'operator,id,language', where the operator is the user found for
        /// userAccount. With only three fields, GetStringFromArgs returns this language for '#' and
        /// an empty sync date.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, string userAccount, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(GUIUser(userAccount).ID.ToString());
            args.Append(',');
            // 添加
            args.Append(id.ToString());
            args.Append(',');
            args.Append(CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Four-field form 'operator,id,syncdate,language', with the current user as operator. The
        /// sync date is written as yyyy-MM-dd and SaveWithTrans parses it later.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(CurrentUser.ID.ToString());
            args.Append(',');
            // 添加
            args.Append(id.ToString());
            args.Append(',');
            args.Append(GetSynPaDate(process.Id, data, "返聘开始日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Same four fields as the Process overload, with the sync date looked up by process id.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(CurrentUser.ID.ToString());
            args.Append(',');
            // 添加
            args.Append(id.ToString());
            args.Append(',');
            args.Append(GetSynPaDate(processId, data, "返聘开始日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Reads one field of a job argument string by name. The operator is field 0, and the
        /// record id is field 1, which is also returned for unknown names. The sync date is field 2
        /// only when at least four fields exist, otherwise an empty string. The language is field 3
        /// with four or more fields, field 2 with exactly three, and zh-chs when that field is
        /// empty or there are fewer than three.
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            string arg = null;
            // Split keeps empty fields, so 'a,,b' yields three entries and field positions stay
            // fixed.
            string[] args = argsString.Split(',');
            switch (argName)
            {
                case "操作人":
                    arg = args[0];
                    break;
                case "返聘id":
                    arg = args[1];
                    break;
                case "同步工资生效日期":
                    if (args.Length < 4)
                    {
                        return "";
                    }
                    arg = args[2];
                    break;
                case "#":
                    if (args.Length < 4)
                    {
                        // Example: 'op,id,lang' gives lang, while 'op,id,' and 'op,id' both give
                        // zh-chs.
                        if (args.Length < 3 || args[2] == null || args[2] == "")
                        {
                            arg = "zh-chs";
                            break;
                        }
                        arg = args[2];
                        break;
                    }

                    if (string.IsNullOrEmpty(args[3]))
                    {
                        arg = "zh-chs";
                        break;
                    }
                    arg = args[3];
                    break;
                default:
                    arg = args[1];
                    break;
            }
            return arg;
        }

        /// <summary>
        /// Adjusts a position's rehire counters in ORG_Position_EmpCountChangeInfo. reengageOwner
        /// always moves by one; reengageInNumberOwner moves by one only when the type's
        /// inpositionnumber is 1. isAudit false adds and true subtracts. Example: a counted type
        /// gives +1/+1 from Handle and -1/-1 when SaveWithTrans runs; an uncounted type gives 0/+1
        /// and then 0/-1.
        /// </summary>
        private void UpdateEmpContInfo(Guid positionid, int emptype, bool isAudit)
        {
            string sql;
            // Creates the counter row on first use so the UPDATE below has a row to change; an
            // existing row is left as it is.
            sql = @"if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) 
            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("", positionid),
                DbUtils.MakeGuidInParam("", Guid.NewGuid()),
                DbUtils.MakeGuidInParam("", positionid)
                );
            sql = @"select inpositionnumber,finposition from hm_em_worktype where id=?";
            DataTable dt = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadCommitted, out dt, DbUtils.MakeInt32InParam("", emptype));
            int inposflag = 0;
            int finposflag = 0;
            if (dt != null)
            {
                // Only the first row of the type lookup is read, and only a value of exactly 1
                // sets the counting flag.
                if (Convert.ToInt16(dt.Rows[0]["inpositionnumber"])==1)
                {
                    inposflag = 1;
                }
            }
            finposflag = 1;

            //审批时人数加，弃审时人数减
            if (isAudit)
            {
                inposflag = -inposflag;
                finposflag = -finposflag;
            }

            sql = @"update ORG_Position_EmpCountChangeInfo set reengageInNumberOwner=reengageInNumberOwner + ?,reengageOwner=reengageOwner + ? where positionid=?";
            DbUtils.RunCommand(sql,
                DbUtils.MakeInt32InParam("", inposflag),
                DbUtils.MakeInt32InParam("", finposflag),
                DbUtils.MakeGuidInParam("", positionid)
                );
        }
        #endregion
        /// <summary>
        /// 是否需要取值(keyData)
        /// </summary>
        /// <param name="process">流程定义</param>
        /// <param name="keyData">比较的流程数据</param>
        /// <returns>是否需要取值</returns>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            // Returns false for eleven form fields: pre-retirement and rehire rank, title and
            // salary, the retirement date, the rehire begin and end dates, the rehire reason and
            // the salary-sync date. Every other field name returns true.
            switch (keyData.Name)
            {
                case "离退休前的职级":
                    return false;
                case "离退休前的职称":
                    return false;
                case "离退休前的薪资":
                    return false;
                case "返聘后的职级":
                    return false;
                case "返聘后的职称":
                    return false;
                case "返聘后的薪资":
                    return false;
                case "离退休日期":
                    return false;
                case "返聘开始日期":
                    return false;
                case "返聘结束日期":
                    return false;
                case "返聘原因":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }
        /// <summary>
        /// 是否需要取值(keyData)
        /// </summary>
        /// <param name="keyData">比较的流程数据</param>
        /// <returns>是否需要取值</returns>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            // Same eleven names as the overload that also takes a process.
            switch (keyData.Name)
            {
                case "离退休前的职级":
                    return false;
                case "离退休前的职称":
                    return false;
                case "离退休前的薪资":
                    return false;
                case "返聘后的职级":
                    return false;
                case "返聘后的职称":
                    return false;
                case "返聘后的薪资":
                    return false;
                case "离退休日期":
                    return false;
                case "返聘开始日期":
                    return false;
                case "返聘结束日期":
                    return false;
                case "返聘原因":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }
        #region 判断当前流程实例的经办人信息

        /// <summary>
        /// Returns the subject's name, pre-retirement unit name and position name, each defaulting
        /// to an empty string. Any exception is swallowed and keeps the values set so far. For
        /// example, with no pre-retirement position GetOrgUnit returns null, so the name is filled
        /// but the unit and position stay empty.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                ProcessFormKeyData keyOwner = GetKeyData(processIns.ProcessId, "返聘对象");
                ProcessFormKeyData keyLastPosition = GetKeyData(processIns.ProcessId, "离退休前的职位");
                OrganizationalUnit lastOrgUnit;
                Job lastJob;
                Employee emp = new Employee(data.GetID(keyOwner));
                lastOrgUnit = GetOrgUnit(keyLastPosition, data, out lastJob);
                empName = emp.Name;
                empUnitName = lastOrgUnit.Name;
                empPosition = data.GetString(keyLastPosition);

            }
            catch { }
        }
        #endregion

        #endregion

        #endregion

    }
}
