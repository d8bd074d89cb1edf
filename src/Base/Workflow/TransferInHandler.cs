/*
 * Runs an approval workflow that returns a seconded employee to a position, then applies that
 * return on the chosen effective date. DoCheckData validates the form, and the Handle overloads
 * and TempSaveData write a pending Wf_biz_TransferInInfo row (IsValidStatus 0) and queue a
 * JobEntry with SimpleSchedulerService. When that job fires, Execute runs SaveWithTrans, which
 * closes the employee's A and B assignment records from the linked transfer-out row, opens a
 * primary record on position C, adjusts headcount counters and marks the transfer rows finished.
 * The job's arguments travel as a comma-separated "operator,transfer-in id,language" string that
 * MakeJobEntryArgs builds and GetStringFromArgs reads back by position. The instance field trans
 * is filled by SaveWithTrans and then read by ExecutePositionChange, so that call must come after
 * the assignment.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Text;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.ProcessCheck;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Web.UI.Utility;
using Kingdee.ERP.HRMS.Base.ObjectModelImpl.Resource;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.K3.HR.Common.Log;



namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Acts as the workflow handler for the return form and also as the scheduled job that carries
    /// it out, so one class covers both submission (Handle, TempSaveData, DoCheckData) and
    /// execution (Execute).
    /// </summary>
    public class TransferInHandler : DefaultHandler, IScheduledJob
    {

        /// <summary>
        /// Holds the transfer-in record loaded by SaveWithTrans; ExecutePositionChange reads EM_ID
        /// and C_PositionID from it, so it stays null until SaveWithTrans has run in this instance.
        /// </summary>
        private TransferIn trans = null;
        /// <summary>
        /// Value returned by Index for this handler.
        /// </summary>
        private static readonly int INDEX = 11;

        #region 实现抽象类成员

        public TransferInHandler()
            : base()
        { }

        /// <summary>
        /// Gives a fresh handler on every call, so the trans field of one job run is not visible to
        /// another instance.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new TransferInHandler(); }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        public override string Name
        {
            get { return HRResource.GetResource("借调调回业务处理", "009004052238"); }
        }

        public override string TableName
        {
            // Names the business table that HandlerTemp and TempSaveData insert pending rows into
            // and that SaveWithTrans later marks valid.
            get { return "Wf_biz_TransferInInfo"; }
        }


        #region IScheduledJob 成员
        /// <summary>
        /// Entry point when the scheduler fires the JobEntry built by GetJobEntry; it hands
        /// SaveWithTrans to RunInTransaction with the job as the only parameter, so all the
        /// database work below runs through that flow.
        /// </summary>
        public void Execute(JobEntry job)
        {
            RunInTransaction flow = new RunInTransaction();
            RunInTransactionWithParamsDelegate runDelegate = new RunInTransactionWithParamsDelegate(SaveWithTrans);
            flow.Run(runDelegate, job);
            flow.Dispose();
        }

        /// <summary>
        /// Applies an approved return. Order matters: position history first, then the A/B/C
        /// assignment records, then counters (read before the position-employee rows are deleted),
        /// then position-employee rows, status flags, title, level, history log and finally the
        /// salary sync job.
        /// </summary>
        private void SaveWithTrans(params object[] paramsList)
        {
            // paramsList[0] is the JobEntry that Execute passed to flow.Run.
            JobEntry job = (JobEntry)paramsList[0];
            // args[1] of the job string; new Guid throws a FormatException if that part is not a
            // GUID.
            Guid TransferInID = new Guid(this.GetStringFromArgs(job.ArgsString, "transferinid"));
            trans = new TransferIn(TransferInID);
            if (trans == null)
            {
                throw new Exception(String.Format("wf_biz_transferininfo not exist id = {0} table", TransferInID.ToString()));
            }
            Guid empID = trans.EM_ID;
            Guid transout = trans.TransferOutID;
            // The three dates are turned into short-date text and parsed back with DateTime.Parse
            // further down, which drops the time of day; both conversions use the current culture.
            string effDate = trans.TransferInDate.ToShortDateString();
            string appDate = trans.ApplicationDate.ToShortDateString();
            // Approval date written to the new record is the job's scheduled start time, not the
            // moment the form was approved.
            string approvedDate = job.StartAtTime.ToShortDateString();
            Guid posCID = trans.C_PositionID;
            Employee emp = new Employee(empID);
            Position posC = new Position(posCID);
            //调回职位的相关信息
            Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Job jobC = posC.Job;
            Guid JobC_ID = Guid.Empty;
            if (jobC != null)//借调单中可以没指定新职位
            {
                JobC_ID = jobC.ID;
            }

            Guid unitC_ID = posC.OrgUnitID;
            string unitCCode = posC.OrganizationalUnit.Code;
            Guid parentID = Guid.Empty;
            // parentpositionid stays Guid.Empty when position C has no higher-up.
            if (posC.HigherUp != null)
            {
                parentID = posC.HigherUp.ID;
            }
            //借调时员工职位任职信息的启用状态
            EmployeeWorkInfo empWork = new EmployeeWorkInfo(empID);
            // Converted to 0 or 1 because the inserts below write it into integer columns.
            bool isInPosition = empWork.ISInPositionNumber;
            int bolIsInPosition = 0;
            if (isInPosition)//占编制数时
            {
                bolIsInPosition = 1;
            }

            //取得该员工先前的职位
            string sql = "select * from wf_biz_transferoutinfo where id=?";
            DataTable tbTransferOutInfo = null;
            // Exactly one transfer-out row must match the form's transfer-out ID; zero or several
            // rows abort the job with an exception before anything is written.
            DbUtils.RunSelectCommand(sql, Isolation.ReadCommitted, out tbTransferOutInfo, DbUtils.MakeGuidInParam("", transout));
            if (tbTransferOutInfo == null || tbTransferOutInfo.Rows.Count != 1)
            {
                throw new ArgumentNullException();
            }

            // A_positionid is the position whose records carry tempTransferType 0 and B_positionid
            // the one with tempTransferType 1, as the updates below show; the history step runs
            // first and relies on trans being set above.
            this.ExecutePositionChange(job, new Guid(tbTransferOutInfo.Rows[0]["A_positionid"].ToString()), new Guid(tbTransferOutInfo.Rows[0]["B_positionid"].ToString()));

            //原任职记录信息的所在部门ID
            Guid TransferRootUnitId = Guid.Empty;

            // Read before the update below: once iscurstatus is set to 0 this row no longer
            // matches, so FTransferRoot could not be recovered afterwards.
            sql = "select * from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1 and tempTransferType=0";
            DataTable dt = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadCommitted, out dt, DbUtils.MakeGuidInParam("", empID), DbUtils.MakeGuidInParam("", new Guid(tbTransferOutInfo.Rows[0]["A_positionid"].ToString())));
            // TransferRootUnitId stays Guid.Empty when there is no current type-0 record at A or
            // its FTransferRoot is NULL.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["FTransferRoot"] != DBNull.Value)
            {
                TransferRootUnitId = new Guid(dt.Rows[0]["FTransferRoot"].ToString());
            }

            // Both updates touch only rows with iscurstatus=1, so a second run for the same
            // employee finds nothing left to close at A or B.
            sql = "update wf_biz_inpositioninfo set iscurstatus=0,dimissionDate=? where em_id=? and positionid=? and iscurstatus=1 and tempTransferType=0";
            DbUtils.RunCommand(sql,
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(effDate)),    //离职时间是根据业务处理的，而不是审批通过的时间
                DbUtils.MakeGuidInParam("", empID),
                DbUtils.MakeGuidInParam("", new Guid(tbTransferOutInfo.Rows[0]["A_positionid"].ToString())));

            sql = "update wf_biz_inpositioninfo set iscurstatus=0,dimissionDate=? where em_id=? and positionid=? and iscurstatus=1 and tempTransferType=1";
            DbUtils.RunCommand(sql,
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(effDate)),    //离职时间是根据业务处理的，而不是审批通过的时间
                DbUtils.MakeGuidInParam("", empID),
                DbUtils.MakeGuidInParam("", new Guid(tbTransferOutInfo.Rows[0]["B_positionid"].ToString())));

            //如果借调生成调回后的原因职位有变动，则任职记录的所在部门ID为空
            if (posCID != new Guid(tbTransferOutInfo.Rows[0]["A_PositionID"].ToString()))
                TransferRootUnitId = Guid.Empty;


            //生成新的EmployeeWorkInfo
            sql = @"insert into wf_biz_inpositioninfo(id,em_id,employeename,positionid,positionname,unitid,unitname,
                    inpositiondate,applicationdate,approvedate,entertype,isprimary,parentpositionid,
                    isinludedinpositionsetting,isinludedinunitcount,unitcode,temptransfertype,iscurstatus,FUnitFullName,FTransferRoot)
                                 values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,null,1,?,?)";
            // Placeholders are positional, so the eighteen parameters must stay in column order;
            // temptransfertype is written as NULL, iscurstatus as 1, isprimary and
            // isinludedinunitcount are fixed at 1, and only the position-setting flag follows the
            // employee's current state.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("", Guid.NewGuid()),//ID
                DbUtils.MakeGuidInParam("", empID),//em_id
                DbUtils.MakeNVarCharInParam("", emp.Name, 50),//employeename
                DbUtils.MakeGuidInParam("", posCID),//positionid
                DbUtils.MakeNVarCharInParam("", posC.Name, 150),//positionname
                DbUtils.MakeGuidInParam("", unitC_ID),//unitid
                DbUtils.MakeNVarCharInParam("", posC.OrganizationalUnit.Name, 150),//unitname
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(effDate)),//inpositiondate
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(appDate)),//applicationdate
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(approvedDate)),//approvedate
                DbUtils.MakeGuidInParam("", trans.TransferInType),//entertype
                DbUtils.MakeInt32InParam("", 1),        //isprimary，现在默认是主职
                DbUtils.MakeGuidInParam("", parentID),//parentpositionid
                DbUtils.MakeInt32InParam("", bolIsInPosition),//isinludedinpositionsetting
                DbUtils.MakeInt32InParam("", 1),          //isinludedinunitcount,现在默认是占机构编制数
                DbUtils.MakeNVarCharInParam("", unitCCode, 150),//unitcode

                DbUtils.MakeNVarCharInParam("", posC.OrganizationalUnit.FullName, 800),   //FUnitFullName
                DbUtils.MakeGuidInParam("", TransferRootUnitId)       //所在部门的Id
                );

            // Must run before the delete below, because it reads the employee's type-0 and type-1
            // rows in org_position_employee; isAudit true flips the sign of every delta, opposite
            // to the false call in the Handle overload that takes pId.
            this.UpdateEmpContInfo(empID, new Guid(tbTransferOutInfo.Rows[0]["a_positionid"].ToString()),
                 new Guid(tbTransferOutInfo.Rows[0]["b_positionid"].ToString()), posCID, isInPosition, true);

            //调回入该职位要把所有在该职位临时兼过职的记录都清掉
            sql = "delete from org_position_employee where (positionid=? or positionid=?) and emid=? and (tempTransfertype=0 or temptransfertype=1)";
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("", new Guid(tbTransferOutInfo.Rows[0]["A_positionid"].ToString())),
                DbUtils.MakeGuidInParam("", new Guid(tbTransferOutInfo.Rows[0]["B_positionid"].ToString())),
                DbUtils.MakeGuidInParam("", empID)
                );

            //在生成org_position_employee记录
            sql = @"select 1 from org_position_employee where emid=? and positionID = ? and isprimary=1 ";
            dt = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadCommitted, out dt,
                DbUtils.MakeGuidInParam("", empID),
                DbUtils.MakeGuidInParam("", posCID)
                );
            if (dt == null || dt.Rows.Count == 0)
            {
                // The new row has NULL tempTransfertype and index_ -1, and counts toward the unit
                // headcount in all cases.
                sql = @"insert into org_position_employee(positionid,emid,isprimary,IsInludedInUnitCount,isInludedInPositionSetting,tempTransfertype,index_)
                             values(?,?,?,?,?,null,-1)";
                DbUtils.RunCommand(sql,
                                 DbUtils.MakeGuidInParam("", posCID),
                                 DbUtils.MakeGuidInParam("", empID),
                                 DbUtils.MakeInt32InParam("", 1),
                                 DbUtils.MakeInt32InParam("", 1),
                                 DbUtils.MakeInt32InParam("", bolIsInPosition)       //如果不在职位则不用计入职位编制数
                 );
            }

            //改变当前TransferIn的状态
            sql = " Update wf_biz_transferininfo set isvalidstatus = 1 where EM_ID =? and isvalidstatus = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, empID));
            //改变当前TransferOut的状态
            sql = " Update wf_biz_transferoutinfo set istransferin = 1 where EM_ID =? and isvalidstatus = 1 and istransferin = 0";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, empID));

            //更新员工任职资格信息
            string JobTitleID = trans.C_JobTitleID.ToString();
            // Speciality is replaced only when a title was chosen on the form and that ID exists
            // in HM_EM_Speciality; then every existing speciality row of the employee is deleted
            // and a single row dated approvedDate is inserted.
            if (JobTitleID != string.Empty && JobTitleID != Guid.Empty.ToString())
            {
                // ISNULL makes every value non-null, so the count equals the number of rows with
                // that ID.
                string strsql = @"SELECT Count(ISNULL(Index_,0))
										FROM HM_EM_Speciality
										WHERE ID=?";
                object count = DbUtils.RunScalarCommand(strsql, DbUtils.MakeGuidInParam("", trans.C_JobTitleID));
                if (DbUtils.GetInt32Value(count, 0) > 0)
                {
                    strsql = "DELETE HM_EM_Speciality_Employee Where EM_ID = ?";
                    DbUtils.RunCommand(strsql, DbUtils.MakeGuidInParam("", empID));
                    strsql = "Insert into HM_EM_Speciality_Employee(EM_ID,SpecialityID,AwardDate) values(?,?,?)";
                    DbUtils.RunCommand(strsql,
                        DbUtils.MakeGuidInParam("", empID),
                        DbUtils.MakeGuidInParam("", trans.C_JobTitleID),
                        DbUtils.MakeDateTimeInParam("", DateTime.Parse(approvedDate)));
                }
            }
            //更新员工职级信息


            string JobLevelID = string.Empty;
            if (trans.C_JobLevelID != Guid.Empty)
            {
                JobLevelID = trans.C_JobLevelID.ToString();
            }
            this.UpdateEmpJobLevelInfo(empID, JobLevelID);

            // The history snapshot is saved before RecordEmp logs the change under the same
            // TransferInType.
            HistoryControl history = new HistoryControl(HistoryControl.TransferInType, TransferInID, empID);
            history.Save();

            // Falls back to the passport number when the ID card number is null or empty.
            string cardID = emp.IDCardID;
            if (cardID == null || cardID.Length == 0)
            {
                cardID = emp.Passport;
            }

            //此处没有明确传入登陆人信息
            Guid operatorID = Guid.Empty;
            // args[0] of the job string; an empty value is recorded as Guid.Empty.
            string id = GetStringFromArgs(job.ArgsString, "操作人");
            if (id == null || id.Length == 0)
            {
                operatorID = Guid.Empty;
            }
            else
            {
                operatorID = new Guid(id);
            }
            history.RecordEmp(empID, cardID, HistoryControl.TransferInType, operatorID);

            // Queues salary synchronization for this return, starting at the transfer-in's
            // PaEffectiveDate and using the language from args[2], or "zh-chs" when that part is
            // absent.
            SalarySyncJob salarySyncJob = new SalarySyncJob();
            salarySyncJob.AffairID = trans.ID;
            salarySyncJob.SynObjID = empID;
            salarySyncJob.Language = this.GetStringFromArgs(job.ArgsString, "#");
            salarySyncJob.OpType = AffairOperationType.OperationType_BackTransIn;
            salarySyncJob.StartTime = trans.PaEffectiveDate;
            salarySyncJob.SyncType = SalarySyncType.BeforeClose;

            SynchronizeSalaryAffair syncAffair = new SynchronizeSalaryAffair();
            syncAffair.AddSalaryJobAfterAffair(salarySyncJob);
        }

        /// <summary>
        /// 处理职位调动信息
        /// </summary>
        /// <param name="job"></param>
        /// <param name="aPos"></param>
        /// <param name="bPos"></param>
        private void ExecutePositionChange(JobEntry job, Guid aPos, Guid bPos)
        {
            // Builds one position-change record from A and B to C, dated at the job's start time
            // and attributed to the operator in args[0]; new Guid throws if that part is empty.
            EmployeeRecorder rd = new EmployeeRecorder();
            rd.CurrentLanguage = this.GetStringFromArgs(job.ArgsString, "#");
            rd.OperatorID = new Guid(this.GetStringFromArgs(job.ArgsString, "操作人"));
            // Nothing is recorded when the employee cannot be loaded; SaveWithTrans carries on
            // with its own updates regardless.
            Employee emp = Employee.GetEmployee(trans.EM_ID);
            if (emp == null)
            {
                return;
            }

            Position posA = Position.GetPosition(aPos);
            Position posB = Position.GetPosition(bPos);
            Position posC = Position.GetPosition(trans.C_PositionID);
            rd.TakeEffectDate = job.StartAtTime;
            rd.ChangeEndTransferPosition(emp, posA, posB, posC, HRResource.GetResource("借调调回", "009004025836",
                this.GetStringFromArgs(job.ArgsString, "#")));
            rd.Record();
        }
        #endregion

        /// <summary>
        /// Rewrites the pending return row for a Handle call: the instance's business data and
        /// every pending row of the employee are removed, then one row with ID newid and
        /// IsValidStatus 0 is inserted from the form values.
        /// </summary>
        private void HandlerTemp(ProcessInstance processIns, IProcessData data, Guid newid)
        {
            this.DeleteBusinissData(processIns.Id);

            Workflow.Process process = processIns.Definition;
            //取得关键数据
            ProcessFormKeyData keyData = GetKeyData(process, "借调对象");
            ProcessFormKeyData transferOutIdKeyData = GetKeyData(process, "借调调出ID");
            ProcessFormKeyData PositionKeyData = GetKeyData(process, "借调后调回的职位");
            ProcessFormKeyData zhichengKeyData = GetKeyData(process, "借调后调回的职称");
            ProcessFormKeyData zhijiKeyData = GetKeyData(process, "借调后调回的职级");
            //删除旧的数据
            string sql = "delete from wf_biz_transferInInfo where isValidStatus=0 and em_id=?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", data.GetID(keyData)));
            //向数据库中插入数据
            sql = @"
			INSERT INTO Wf_biz_TransferInInfo
				(ID, transferoutid,EM_ID, EmployeeName, 
				 c_UnitID, c_UnitName, c_PositionID,c_PositionName,c_JobID, c_JobName, 
				 c_JobLevelID, c_JobLevelName,  c_JobTitleID, c_JobTitleName,c_Salary,
				 TransferInWorkResult,TransferInDate,ApplicationDate,ApproveDate,FPAEffectiveDate,
				 ReckonDate,IsValidStatus,transferintype,remark)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?,?,{0},0,?,?)";

            Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Job job = null;
            OrganizationalUnit org = GetOrgUnit(PositionKeyData, data, out job);
            string Salary = data.GetString(GetKeyData(processIns.ProcessId, "借调后调回的薪资"));
            IDbDataParameter obj;
            // decimal.Parse throws on text that is not a number; a salary judged empty by
            // IsNotNull is stored as 0.
            if (IsNotNull(Salary))
            {
                obj = DbUtils.MakeDecimalInParam("", decimal.Parse(Salary));
            }
            else
            {
                obj = DbUtils.MakeDecimalInParam("", new decimal(0));
            }
            DateTime AppDate;
            // Form data submitted directly uses the instance creation time; other data must carry
            // a parsable "申请日期" temp value or DateTime.Parse throws.
            if (data is ProcessFormData)
                AppDate = processIns.CreationTime;
            else
                AppDate = DateTime.Parse(data.GetTempValue("申请日期"));
            string transferInDate = data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"));
            
            if (IsNotNull(transferInDate))
            {
                transferInDate = "'" + DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"))).ToString("yyyy-MM-dd") + "'";
            }
            else
            {
                transferInDate = "null";
            }
            sql = String.Format(sql, transferInDate);
            // ApproveDate is the current time of this call; TransferInDate comes from "拟生效日期",
            // which must parse or the insert never runs.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", newid),
                DbUtils.MakeGuidInParam("", data.GetID(transferOutIdKeyData)),
                DbUtils.MakeGuidInParam("em_id", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("", org==null?Guid.Empty:org.ID),
                DbUtils.MakeNVarCharInParam("", org==null?null:org.Name, 50),
                DbUtils.MakeGuidInParam("", data.GetID(PositionKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(PositionKeyData), 50),
                DbUtils.MakeGuidInParam("", job==null?Guid.Empty:job.ID),
                DbUtils.MakeNVarCharInParam("", job==null?null:job.Name, 50),
                DbUtils.MakeGuidInParam("", data.GetID(zhijiKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(zhijiKeyData), 50),
                DbUtils.MakeGuidInParam("", data.GetID(zhichengKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(zhichengKeyData), 50),
                obj,	//c_Salary
                DbUtils.MakeTextInParam("", data.GetString(GetKeyData(processIns.ProcessId, "借调期工作总结"))),
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟生效日期")))),    // TransferInDate
                DbUtils.MakeDateTimeInParam("BeginTime", AppDate),    // ApplicationDate
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),    // ApproveDate
                DbUtils.MakeDateTimeInParam("", GetSynPaDate(process.Id, data, "拟生效日期")),    // FPAEffectiveDate
                DbUtils.MakeGuidInParam("", data.GetID(GetKeyData(processIns.ProcessId, "借调调回类型"))),
                DbUtils.MakeTextInParam("", data.GetString(GetKeyData(processIns.ProcessId, "备注")))
            );
        }

        /// <summary>
        /// Runs after approval (DoAfterProcessComplate calls it). The job's transfer-in ID and the
        /// pending row's ID are both processIns.Id, which is how SaveWithTrans finds this row when
        /// the job fires on "拟生效日期".
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            Guid jobID = processIns.Id;
            // GetJobEntry parses "拟生效日期" here, so an unparsable date throws before the pending row
            // is rewritten.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, jobID));
            //更新业务表中的数据
            HandlerTemp(processIns, data, jobID);

            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "借调对象");
            Guid userID = data.GetID(keyData);
            Employee emp = Employee.GetEmployee(userID);

            LogProxy.Info("HRC00019", string.Format(HRResource.GetResource("申请借调调回：{0}({1})", "009004054769"), emp.Name, emp.Code));
        }

        #region 重新IBizInfoHandler里的部分方法供审批中心调用20081217
        /// <summary>
        /// 取得审核列表所属字段
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        public override void GetHandleEmpInfo(ProcessInstance processIns,
                                              IProcessData data,
                                              out string empName,
                                              out string empUnitName,
                                              out string empPosition)
        {
            // Outputs start empty and any exception is swallowed; with no return position chosen
            // GetOrgUnit gives null, org.Name throws, and only empName ends up filled.
            empUnitName = "";
            empName = "";
            empPosition = "";

            try
            {
                ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "借调对象");
                ProcessFormKeyData PositionKeyData = GetKeyData(processIns.ProcessId, "借调后调回的职位");
                Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Job job = null;
                OrganizationalUnit org = GetOrgUnit(PositionKeyData, data, out job);
                empName = data.GetString(keyData);
                empUnitName = org.Name;
                empPosition = data.GetString(PositionKeyData);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Same as the two-argument Handle except that the operator stored in the job arguments is
        /// the user resolved from userAccount instead of CurrentUser.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            Guid transferinId = processIns.Id;
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, transferinId));
            //更新业务表中的数据
            this.HandlerTemp(processIns, data, transferinId);

            ProcessFormKeyData usernameKeyData = GetKeyData(processIns.ProcessId, "借调对象");
            Guid userID = data.GetID(usernameKeyData);             //取得用户ID
            Employee emp = Employee.GetEmployee(userID);
            LogProxy.Info("HRC00019", string.Format(HRResource.GetResource("申请借调调回：{0}({1})", "009004054769"), emp.Name, emp.Code));
        }



        /// <summary>
        /// Stores the form through TempSaveData rather than HandlerTemp, saves the employee
        /// reference, and adds the headcount deltas with isAudit false, the counterpart of the
        /// negated deltas SaveWithTrans adds when the job runs.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));
            this.TempSaveData(processIns, data, pId);

            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "借调对象");
            SaveRefEmpInfo(data.GetID(keyData), processIns.ProcessId, processIns.Id, data);

            //先根据isInPositionNumber字段的值来决定吧
            EmployeeWorkInfo empWork = new EmployeeWorkInfo(data.GetID(keyData));
            bool isInPosition = empWork.ISInPositionNumber;

            Guid transfoutid = data.GetID(GetKeyData(processIns.ProcessId, "借调调出ID"));
            Guid positionID = data.GetID(GetKeyData(processIns.ProcessId, "借调后调回的职位"));


            // Same single-row rule as in SaveWithTrans: anything other than exactly one
            // transfer-out row throws before counters change.
            string sql = "select * from wf_biz_transferoutinfo where id=?";
            DataTable tbTransferOutInfo = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadCommitted, out tbTransferOutInfo, DbUtils.MakeGuidInParam("", transfoutid));
            if (tbTransferOutInfo == null || tbTransferOutInfo.Rows.Count != 1)
            {
                throw new ArgumentNullException();
            }

            this.UpdateEmpContInfo(data.GetID(keyData),
                 new Guid(tbTransferOutInfo.Rows[0]["a_positionid"].ToString()), new Guid(tbTransferOutInfo.Rows[0]["b_positionid"].ToString()),
                 positionID, isInPosition, false);

            Guid empId2 = data.GetID(keyData);
            Employee emp = Employee.GetEmployee(empId2);
            LogProxy.Info("HRC00019", string.Format(HRResource.GetResource("申请借调调回：{0}({1})", "009004054769"), emp.Name, emp.Code));

        }

        /// <summary>
        /// 暂存业务数据
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="data"></param>
        /// <param name="pId"></param>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Like HandlerTemp but keyed by pId and by processIns.ProcessId; it also fills the
            // handler's employee name, unit and position fields and saves user-defined fields
            // after the insert.
            this.DeleteBusinissData(processIns.Id);

            //取得关键数据
            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "借调对象");
            ProcessFormKeyData transferOutIdKeyData = GetKeyData(processIns.ProcessId, "借调调出ID");
            ProcessFormKeyData PositionKeyData = GetKeyData(processIns.ProcessId, "借调后调回的职位");
            ProcessFormKeyData zhichengKeyData = GetKeyData(processIns.ProcessId, "借调后调回的职称");
            ProcessFormKeyData zhijiKeyData = GetKeyData(processIns.ProcessId, "借调后调回的职级");
            //删除旧的数据
            string sql = "delete from wf_biz_transferInInfo where isValidStatus=0 and em_id=?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", data.GetID(keyData)));
            //向数据库中插入数据
            sql = @"
			INSERT INTO Wf_biz_TransferInInfo
				(ID, transferoutid,EM_ID, EmployeeName, 
				 c_UnitID, c_UnitName, c_PositionID,c_PositionName,c_JobID, c_JobName, 
				 c_JobLevelID, c_JobLevelName,  c_JobTitleID, c_JobTitleName,c_Salary,
				 TransferInWorkResult,TransferInDate,ApplicationDate,ApproveDate,FPAEffectiveDate,
				 ReckonDate,IsValidStatus,transferintype,remark)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?,?,{0},0,?,?)";

            Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Job job = null;
            OrganizationalUnit org = GetOrgUnit(PositionKeyData, data, out job);
            string salary = data.GetString(GetKeyData(processIns.ProcessId, "借调后调回的薪资"));
            IDbDataParameter salaryParam;
            if (IsNotNull(salary))
            {
                salaryParam = DbUtils.MakeDecimalInParam("", decimal.Parse(salary));
            }
            else
            {
                salaryParam = DbUtils.MakeDecimalInParam("", new decimal(0));
            }
            DateTime appDate;
            if (data is ProcessFormData)
                appDate = processIns.CreationTime;
            else
                appDate = DateTime.Parse(data.GetTempValue("申请日期"));
            string reckonDate = data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"));
            if (IsNotNull(reckonDate))
            {
                // InvariantCulture keeps the literal in Gregorian yyyy-MM-dd form whatever the
                // thread culture is.
                reckonDate = "'" + DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"))).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "'";
            }
            else
            {
                reckonDate = "null";
            }
            sql = String.Format(sql, reckonDate);

            // Set before the insert; the unit name is null when no return position is chosen,
            // because GetOrgUnit then returns null.
            m_employeeName = data.GetString(keyData);
            m_employeeUnitName = org == null ? null : org.Name;
            m_employeePositionName = data.GetString(PositionKeyData);

            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("", data.GetID(transferOutIdKeyData)),
                DbUtils.MakeGuidInParam("em_id", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("", org == null ? Guid.Empty : org.ID),
                DbUtils.MakeNVarCharInParam("", org == null ? null : org.Name, 50),
                DbUtils.MakeGuidInParam("", data.GetID(PositionKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(PositionKeyData), 50),
                DbUtils.MakeGuidInParam("", job == null ? Guid.Empty : job.ID),
                DbUtils.MakeNVarCharInParam("", job == null ? null : job.Name, 50),
                DbUtils.MakeGuidInParam("", data.GetID(zhijiKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(zhijiKeyData), 50),
                DbUtils.MakeGuidInParam("", data.GetID(zhichengKeyData)),
                DbUtils.MakeNVarCharInParam("", data.GetString(zhichengKeyData), 50),
                salaryParam,	//c_Salary
                DbUtils.MakeTextInParam("", data.GetString(GetKeyData(processIns.ProcessId, "借调期工作总结"))),
                DbUtils.MakeDateTimeInParam("", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟生效日期")))),    // TransferInDate
                DbUtils.MakeDateTimeInParam("BeginTime", appDate),    // ApplicationDate
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),    // ApproveDate
                DbUtils.MakeDateTimeInParam("", GetSynPaDate(processIns.ProcessId, data, "拟生效日期")),    // FPAEffectiveDate
                DbUtils.MakeGuidInParam("", data.GetID(GetKeyData(processIns.ProcessId, "借调调回类型"))),
                DbUtils.MakeTextInParam("", data.GetString(GetKeyData(processIns.ProcessId, "备注")))
            );

            // Runs only after the row with ID pId exists.
            SaveUserField(pId, processIns.ProcessId, data);
        }


        /// <summary>
        /// 二次开发业务单据检查
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // Checks run in order and the first failure returns false with its message: no other
            // pending return for the employee, an open transfer-out exists, the target position
            // has room, and the synchronized pay date is not before the effective date.
            ProcessFormKeyData keyData = GetKeyData(processId, "借调对象");
            ProcessFormKeyData positionKeyData = GetKeyData(processId, "借调后调回的职位");
            ProcessFormKeyData transOutKeyData = GetKeyData(processId, "借调调出ID");
            string sql;

            //检查调入表中是否存在有效的流程
            Object o;
            // Without an instance any pending row blocks the request; with one, the row whose ID
            // equals the instance ID is excluded so re-checking an existing request does not block
            // itself.
            if (data.ProcessInstance == null)
            {
                sql = "select count(1) from wf_biz_transferininfo where isvalidstatus=0 and em_id = ?";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", data.GetID(keyData)));
            }
            else
            {
                sql = "select count(1) from wf_biz_transferininfo where isvalidstatus=0 and em_id = ?  and ID <> ?";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", data.GetID(keyData)), DbUtils.MakeGuidInParam("", data.ProcessInstance.Id));
            }
            int dCount = (int)o;
            if (dCount > 0)
            {
                message = HRResource.GetResource("对不起，该职员已处于借调调回流程中！", "009004025835");
                return false;
            }
            //检查调出表是否存在调出未回来的职员
            sql = "select count(*) from Wf_biz_TransferoutInfo where IsValidStatus=1 and IsTransferIn = 0 and EM_ID = ?";
            o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", data.GetID(keyData)));
            int nCount = (int)o;
            if (nCount == 0)
            {
                message = HRResource.GetResource("该职员没有有效的借调调出工作流，不能提交借调调回申请！", "009004025834");
                return false;
            }
            //取得该员工先前的职位
            sql = "select * from wf_biz_transferoutinfo where id=?";
            DataTable tbTransferOutInfo = null;
            DbUtils.RunSelectCommand(sql,
              Isolation.ReadCommitted,
              out tbTransferOutInfo,
              DbUtils.MakeGuidInParam("", data.GetID(transOutKeyData)));
            if (tbTransferOutInfo == null || tbTransferOutInfo.Rows.Count != 1)
            {
                throw new ArgumentNullException();
            }
            string ret = "";
                // Both GUID texts are upper-cased so the comparison ignores case. Returning to A
                // is checked for capacity only when transferoutunit is "0" and the employee is not
                // counted in the position, or when isnoneunitPosSetting is "0"; any other position
                // is always checked.
                if (data.GetID(positionKeyData).ToString().ToUpper() == tbTransferOutInfo.Rows[0]["a_positionid"].ToString().ToUpper())
                {//如果调回原职位
                    if (tbTransferOutInfo.Rows[0]["transferoutunit"].ToString() == "0")
                    {
                        EmployeeWorkInfo empWork = new EmployeeWorkInfo(data.GetID(keyData));
                        bool isInPosition = empWork.ISInPositionNumber;
                        if (!isInPosition)
                        {//如果调出非部门机构时候没有占编制类型，说明调任职部门在调出时设定为不占编制
                            ret = Position.IsEnableToAddEmp(data.GetID(positionKeyData), data.GetID(keyData).ToString(), string.Empty, string.Empty);
                        }
                    }
                    else if (tbTransferOutInfo.Rows[0]["isnoneunitPosSetting"].ToString() == "0")
                    {//调出机构以外的机构是有占编制数的，检测下机构以外流程调出去的机构是否有空余编制数
                        ret = Position.IsEnableToAddEmp(data.GetID(positionKeyData), data.GetID(keyData).ToString(), string.Empty, string.Empty);
                    }                  
                }
                else
                {//如果调回原职位之外
                    ret = Position.IsEnableToAddEmp(data.GetID(positionKeyData), data.GetID(keyData).ToString(), string.Empty, string.Empty);
                }
            // IsEnableToAddEmp yields an empty string when the position can take the employee; any
            // other text becomes the rejection message.
            if (ret.Length > 0)
            {
                message = ret;
                return false;
            }

            //同步工资生效日期校验
            DateTime synPaDate = GetSynPaDate(processId, data, "拟生效日期");
            DateTime paEffDate = DateTime.Parse(data.GetString(GetKeyData(processId, "拟生效日期")));
            if (synPaDate < paEffDate)
            {
                message = HRResource.GetResource("同步工资生效日期必须大于等于生效日期！", "009004052343");
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// 从保存的数据中取得流程指定员工的ID
        /// </summary>
        /// <param name="data">保存的数据</param>
        /// <returns></returns>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // The employee is the ID held in the "借调对象" key of the form data.
            return data.GetID(GetKeyData(processID, "借调对象"));
        }

        /// <summary>
        /// 在打开待审批单据前进行自定义的检查
        /// </summary>
        /// <param name="Guid"></param>
        /// <returns></returns>
        public override bool CheckBeforeFormDisplay(Kingdee.ERP.HRMS.Base.Workflow.Process process, IProcessData data, out string message)
        {
            // No extra check: the form always opens.
            message = null;
            return true;
        }

        /// <summary>
        /// 获取流程中担当业务申请角色的人员
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        public override Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User GetBizObject(ProcessInstance processIns)
        {
            return this.GetBizObject(processIns, "借调对象");
        }

        /// <summary>
        /// 在流程实例创建后处理流程计划和发送待办任务
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            // Sends the approval task for the new instance before the base handler runs its own
            // processing.
            SendTask(processIns, HRResource.GetResource("请审批{0}的借调调回申请！", "009004025828", GetBizObjectName(processIns)),
                                HRResource.GetResource("借调调回申请!", "009004025829"), HRResource.GetResource("查看审批", "009004025644"));
            base.DoAfterProcessInsCreated(processIns);
        }

        /// <summary>
        /// 重新启动流程实例后发送信息给该流程的发起人
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            // Configured receivers for the NoAgree ending get the message; when none are
            // configured, the process starters do.
            string subject = HRResource.GetResource("请审批{0}的借调调回申请！", "009004025828", GetBizObjectName(processIns));

            string body = string.Format(GetMessageFrame(),
                                  GetBizObjectName(processIns) + HRResource.GetResource("的异动申请被打回", "009004025742"),
                                  GetRestartUrl(processIns),
                                  HRResource.GetResource("查看原因", "009004025647"));

            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.NoAgree;
            ArrayList res = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, conditions);
            //为了避免该流程另一个结束点中的接受人也会收到消息，这儿做点处理
            if (res != null && res.Count > 0)
            {
                foreach (ProcessOverReceiver po in res)
                {
                    po.ProcessInstance = processIns;
                    po.SendMessage(subject, body, this.CurrentUser);
                }
            }
            else
            {
                this.SendMessage(GetStarters(processIns),
                      subject,
                      body);
            }
        }

        /// <summary>
        /// 当流程实例结束时发送消息给流程或节点的发起人
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            // Notifies the Agree receivers, or the starters when none are configured, then calls
            // Handle so the return is scheduled for its effective date.
            string subject = HRResource.GetResource("{0}的关于{1}的借调调回申请已审批通过", "009004025831", GetStarter(processIns).EmployeeName,
                                                  new object[] { GetBizObjectName(processIns) });
            string body = MakeMessageBody(processIns.StartActivityInstance,
                                            GetBizObjectName(processIns) + HRResource.GetResource("的借调调回申请已审批通过!", "009004025832"),
                                            HRResource.GetResource("查看结果", "009004025651"));
            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.Agree;
            ArrayList res = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, conditions);
            //为了避免该流程另一个结束点中的接受人也会收到消息，这儿做点处理
            if (res != null && res.Count > 0)
            {
                foreach (ProcessOverReceiver po in res)
                {
                    po.ProcessInstance = processIns;
                    po.SendMessage(subject, body, this.CurrentUser);
                }
            }
            else
            {
                this.SendMessage(GetStarters(processIns),
                  subject,
                  body);
            }

            Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// 流程实例节点发生变化后发送邮件提醒。
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            // Sends the approval task again each time the instance moves to another activity.
            SendTask(processIns, HRResource.GetResource("请审批{0}的借调调回申请！", "009004025828", GetBizObjectName(processIns)),
                                HRResource.GetResource("借调调回申请!", "009004025829"), HRResource.GetResource("查看审批", "009004025644"));
        }

        //取得调入类型的名字
        public static string GetTransferTypeName(Guid typeID, string cultureInfo)
        {
            string sql = "";
            switch (cultureInfo.ToLower())
            {
                case "en":
                    sql = "select fname_en as name from hr_base_publiccode where fid=?";
                    break;
                case "zh-cht":
                    sql = "select fname_cht as name from hr_base_publiccode where fid=?";
                    break;
                default:
                    sql = "select fname as name from hr_base_publiccode where fid=?";
                    break;
            }
            object val = DbUtils.RunScalarCommand(sql, Isolation.ReadCommitted, DbUtils.MakeGuidInParam("", typeID));
            if (val == null)
            {
                return "";
            }
            return val.ToString();
        }





        #region private

        /// <summary>
        /// 取得一个JobEntry 对象
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="transferinid"></param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid transferinid)
        {
            // The job is tied to this handler's type and fires at "拟生效日期"; a missing or unparsable
            // date throws here.
            IProcessData data = processIns.ProcessData;
            DateTime effectiveDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "拟生效日期")));

            return new JobEntry(effectiveDate, this.GetType(), this.MakeJobEntryArgs(data, processIns.ProcessId, transferinid));
        }

        /// <summary>
        /// 获取流程中指定机构和机构岗位关键数据
        /// </summary>
        /// <param name="keyData"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private OrganizationalUnit GetOrgUnit(ProcessFormKeyData keyData, IProcessData data, out Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Job job)
        {
            // A form without a return position yields null for both the unit and the job.
            Guid posID = data.GetID(keyData);

            if (posID == Guid.Empty)
            {
                job = null;
                return null;
            }

            Position posObj = Position.GetPosition(posID);
            job = posObj.Job;

            return posObj.OrganizationalUnit;
        }

        /// <summary>
        /// 从给定的数据中取得一个处理过调动的构造参数字符串
        /// </summary>
        /// <param name="data"></param>
        /// <param name="processId"></param>
        /// <param name="transferinid"></param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid transferinid)
        {
            // Produces "<user id>,<transfer-in id>,<language>", the exact layout GetStringFromArgs
            // reads by index, so the order of these appends must not change.
            StringBuilder args = new StringBuilder();

            args.Append(CurrentUser.ID.ToString());
            args.Append(',');
            args.Append(transferinid.ToString());
            args.Append(',');
            args.Append(this.CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Reads parts by position: "操作人" is args[0], "transferinid" args[1], "#" args[2]. Example:
        /// "u,t" and "u,t," both give "zh-chs" for "#"; a string with no comma makes "transferinid"
        /// throw IndexOutOfRangeException; any other name returns null.
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            string[] args = argsString.Split(',');
            switch (argName)
            {
                case "操作人":
                    return args[0];
                case "transferinid":
                    return args[1];
                case "#":
                    if (args.Length < 3 ||
                        args[2] == null ||
                        args[2] == "")
                    {
                        return "zh-chs";
                    }
                    else
                    {
                        return args[2];
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Appends the key's ID text followed by a comma, the same separator the job arguments use.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name)
        {
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(processId, name)));
            args.Append(',');
        }

        /// <summary>
        /// With base64 the text is UTF-8 encoded and Base64-written, so commas inside it cannot
        /// split the argument string; a null value becomes an empty string first.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name, bool base64)
        {
            string arg;
            if (base64)
            {
                string s = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
                if (s == null)
                    s = string.Empty;
                arg = Convert.ToBase64String(new UTF8Encoding().GetBytes(s));
            }
            else
            {
                arg = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
            }
            args.Append(arg);
            args.Append(',');
        }

        private void AddArgs(StringBuilder args, IProcessData data, Kingdee.ERP.HRMS.Base.Workflow.Process process, string name)
        {
            args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(process, name)));
            args.Append(',');
        }

        private void AddArgs(StringBuilder args, IProcessData data, Kingdee.ERP.HRMS.Base.Workflow.Process process, string name, bool base64)
        {
            string arg;
            if (base64)
            {
                string s = data.GetString(ProcessFormKeyData.GetInstance(process, name));
                if (s == null)
                    s = string.Empty;
                arg = Convert.ToBase64String(new UTF8Encoding().GetBytes(s));
            }
            else
            {
                arg = data.GetString(ProcessFormKeyData.GetInstance(process, name));
            }
            args.Append(arg);
            args.Append(',');
        }

        /// <summary>
        /// 取得一个JobEntry 对象 
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="userAccount">用户账号</param>
        /// <param name="transferinid">调动任务ID</param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid transferinid)
        {
            // Same as the other GetJobEntry but resolves the key by the process definition and
            // passes userAccount on for the operator.
            Workflow.Process process = processIns.Definition;
            IProcessData data = processIns.ProcessData;
            DateTime effectiveDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(process, "拟生效日期")));

            return new JobEntry(effectiveDate, this.GetType(), this.MakeJobEntryArgs(data, process, userAccount, transferinid));
        }



        /// <summary>
        /// 根据指定的用户账号，给定的数据以及调动任务ID生成一个创建JobEntry 时使用的参数串
        /// </summary>
        /// <param name="data"></param>
        /// <param name="process"></param>
        /// <param name="userAccount">用户账号</param>
        /// <param name="transferinid">调动任务ID</param>
        /// <returns></returns>
        private string MakeJobEntryArgs(IProcessData data, Kingdee.ERP.HRMS.Base.Workflow.Process process, string userAccount, Guid transferinid)
        {
            // The operator part is the ID of the user that GUIUser resolves from userAccount.
            StringBuilder args = new StringBuilder();

            args.Append(GUIUser(userAccount).ID.ToString());
            args.Append(',');
            args.Append(transferinid.ToString());
            args.Append(',');
            args.Append(this.CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// “生成/更新职位编制数统计更新表”中对应职位的人员变化信息
        /// </summary>
        /// <param name="em_id"></param>
        /// <param name="positionida"></param>
        /// <param name="positionidb"></param>
        /// <param name="positionidc"></param>
        /// <param name="isInPosition"></param>
        /// <param name="isAudit"></param>
        private void UpdateEmpContInfo(Guid em_id,
            Guid positionida, Guid positionidb,
            Guid positionidc, bool isInPosition,
            bool isAudit)
        {
            // Makes sure a counter row exists for B and C, and for A when it differs from C; each
            // insert gets a new GUID and runs only when no row for that position exists yet.
            string sql = "if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) \r\n            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionidb), DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", positionidb));

            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionidc), DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", positionidc));

            if (positionida.ToString().ToLower() != positionidc.ToString().ToLower())
            {
                DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionida), DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", positionida));
            }



            int inPosToInPos = 0;//表示借回后占编制数的变化情况，＝1表示增加了岗位编制数，＝0表示没有变化，＝－1表示减少了岗位编制数
            int inUnitToInUnit = 0;//表示借回后占机构编制数的变化情况 
            int inPosTemp = 0;//表示该职员在原机构原职位上是否有机构编制数也是编制数，, ＝0表示没有，＝1表示有
            int inUnitTemp = 0;//表示该职员在原机构原职位上是否有机构编制数


            // B delta: 1 when the employee's type-1 row at B counts toward the position setting or
            // the unit, else 0. Example: both flags 1 gives +1,+1 at submission and -1,-1 when the
            // job runs.
            sql = "select isInludedInPositionSetting from org_position_employee where positionid=? and emid=? and tempTransfertype=1";
            object o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionidb), DbUtils.MakeGuidInParam("", em_id));
            if (o != null && Convert.ToInt32(o) == 1)
            {
                inPosToInPos = 1;
            }
            sql = "select isInludedInUnitCount from org_position_employee where positionid=? and emid=? and tempTransfertype=1";
            o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionidb), DbUtils.MakeGuidInParam("", em_id));
            if (o != null && Convert.ToInt32(o) == 1)
            {
                inUnitToInUnit = 1;
            }

            // isAudit true means execution of the return, so each delta is negated.
            if (isAudit)
            {
                inPosToInPos = -inPosToInPos;
                inUnitToInUnit = -inUnitToInUnit;
            }
            sql = "update ORG_Position_EmpCountChangeInfo set tempTransBackOutInNumberOwner=tempTransBackOutInNumberOwner + ?,tempTransBackOutOwner=tempTransBackOutOwner + ? where positionid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", inPosToInPos), DbUtils.MakeInt32InParam("", inUnitToInUnit), DbUtils.MakeGuidInParam("", positionidb));

            // Lowercased text comparison of the GUIDs is the same as plain Guid equality here.
            if (positionida.ToString().ToLower() != positionidc.ToString().ToLower())
            {
                // Returning elsewhere: A loses -1 for each flag set on its type-0 row, while C
                // gains 1 for the position setting only when isInPosition is true and always gains
                // 1 for the unit.
                sql = "select isInludedInPositionSetting from org_position_employee where positionid=? and emid=? and tempTransfertype=0";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionida), DbUtils.MakeGuidInParam("", em_id));
                if (o != null && Convert.ToInt32(o) == 1)
                {
                    inPosTemp = -1;
                }
                else
                {
                    inPosTemp = 0;
                }

                sql = "select isInludedInUnitCount from org_position_employee where positionid=? and emid=? and tempTransfertype=0";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionida), DbUtils.MakeGuidInParam("", em_id));
                if (o != null && Convert.ToInt32(o) == 1)
                {
                    inUnitTemp = -1;
                }
                else
                {
                    inUnitTemp = 0;
                }
                if (isAudit)
                {
                    inPosTemp = -inPosTemp;
                    inUnitTemp = -inUnitTemp;
                }
                sql = "update ORG_Position_EmpCountChangeInfo set tempTransBackInInNumberOwner=tempTransBackInInNumberOwner + ?,tempTransBackInOwner=tempTransBackInOwner + ? where positionid=?";
                DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", inPosTemp), DbUtils.MakeInt32InParam("", inUnitTemp), DbUtils.MakeGuidInParam("", positionida));

                if (isInPosition)
                {
                    inPosTemp = 1;
                }
                else
                {
                    inPosTemp = 0;
                }
                inUnitTemp = 1;
                if (isAudit)
                {
                    inPosTemp = -inPosTemp;
                    inUnitTemp = -inUnitTemp;
                }
                sql = "update ORG_Position_EmpCountChangeInfo set tempTransBackInInNumberOwner=tempTransBackInInNumberOwner + ?,tempTransBackInOwner=tempTransBackInOwner + ? where positionid=?";
                DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", inPosTemp), DbUtils.MakeInt32InParam("", inUnitTemp), DbUtils.MakeGuidInParam("", positionidc));
            }
            else
            {
                // Returning to A: flag 0 with isInPosition gives +1, flag 1 without it gives -1,
                // and no row gives 0. Unit flag 0 gives +1, otherwise 0. Example: position flag 0,
                // unit flag 1, isInPosition true yields +1 and 0.
                sql = "select isInludedInPositionSetting from org_position_employee where positionid=? and emid=? and tempTransfertype=0";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionida), DbUtils.MakeGuidInParam("", em_id));
                if (o != null && Convert.ToInt32(o) == 0)
                {
                    if (isInPosition)
                    {
                        inPosTemp = 1;
                    }
                    else
                    {
                        inPosTemp = 0;
                    }
                }
                else if (o != null && Convert.ToInt32(o) == 1)
                {
                    if (!isInPosition)
                    {
                        inPosTemp = -1;
                    }
                    else
                    {
                        inPosTemp = 0;
                    }
                }

                sql = "select isInludedInUnitCount from org_position_employee where positionid=? and emid=? and tempTransfertype=0";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", positionida), DbUtils.MakeGuidInParam("", em_id));
                if (o != null && Convert.ToInt32(o) == 0)
                {
                    inUnitTemp = 1;
                }
                else
                {
                    inUnitTemp = 0;
                }
                if (isAudit)
                {
                    inPosTemp = -inPosTemp;
                    inUnitTemp = -inUnitTemp;
                }
                sql = "update ORG_Position_EmpCountChangeInfo set tempTransBackInInNumberOwner=tempTransBackInInNumberOwner + ?,tempTransBackInOwner=tempTransBackInOwner + ? where positionid=?";
                DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", inPosTemp), DbUtils.MakeInt32InParam("", inUnitTemp), DbUtils.MakeGuidInParam("", positionida));
            }
        }
        #endregion

        /// <summary>
        /// 取得存在调出表中，且没有调回的数据
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTransferOutList()
        {
            // The lowercased culture name picks the column inside CASE; only "en" and "zh-cht"
            // match exactly, so a name such as "en-us" reads fname.
            DataTable dt;
            string sql = @"select Wf_biz_TransferOutInfo.*, 
                           case ?
						         when 'en' then hr_base_publiccode.fname_en
					             when 'zh-cht' then hr_base_publiccode.fname_cht
				                 else hr_base_publiccode.fname
							     end as [transfertypename] 
                         from Wf_biz_TransferOutInfo  left join hr_base_publiccode on  Wf_biz_TransferOutInfo.transferouttype=hr_base_publiccode.fid
						where isvalidstatus=1 and istransferin=0";
            DbUtils.RunSelectCommand(sql, out dt, DbUtils.MakeNVarCharInParam("", HRResource.GetCultureInfo().Name.ToLower(), 50));
            return dt;
        }

        /// <summary>
        /// 取得指定员工在调出表中且没有调回的记录
        /// </summary>
        /// <param name="emid"></param>
        /// <returns></returns>
        public static DataTable GetTransferOutListByEmid(Guid emid)
        {
            // Same listing as GetTransferOutList but limited to one employee.
            DataTable dt;
            string sql = @"select Wf_biz_TransferOutInfo.*, 
                           case ?
						         when 'en' then hr_base_publiccode.fname_en
					             when 'zh-cht' then hr_base_publiccode.fname_cht
				                 else hr_base_publiccode.fname
							     end as [transfertypename] 
                         from Wf_biz_TransferOutInfo  left join hr_base_publiccode on  Wf_biz_TransferOutInfo.transferouttype=hr_base_publiccode.fid
						where isvalidstatus=1 and istransferin=0 and Wf_biz_TransferOutInfo.em_id=?";
            DbUtils.RunSelectCommand(sql, out dt,
                DbUtils.MakeNVarCharInParam("", HRResource.GetCultureInfo().Name.ToLower(), 50),
                DbUtils.MakeGuidInParam("", emid));
            return dt;
        }

        /// <summary>
        /// 取得指定ID调出表中且没有回的那条数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataTable GetTransferOutList(Guid id)
        {
            // Returns an empty table when the transfer-out with this ID is not valid or has
            // already been returned.
            DataTable dt;
            string sql = @"select * from Wf_biz_TransferOutInfo where isvalidstatus=1 and istransferin=0 and ID =?";
            DbUtils.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("", id));
            return dt;
        }

        public override bool IsNeededKeyData(Kingdee.ERP.HRMS.Base.Workflow.Process process, ProcessFormKeyData keyData)
        {
            return IsNeededKeyData(keyData);
        }

        /// <summary>
        /// The listed keys are optional and return false; every other key, "拟生效日期" included, counts
        /// as required, which GetJobEntry relies on when it parses that date.
        /// </summary>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            switch (keyData.Name)
            {
                case "借调后调回的职级":
                case "借调后调回的职称":
                case "借调后调回的薪资":
                case "拟报到日期":
                case "借调期工作总结":
                case "备注":
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }

        #endregion
    }
}
