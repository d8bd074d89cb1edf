/*
 * Runs the HR workflow that returns an employee who is not in service to active service, from form
 * checks to the deferred data change. DoCheckData checks the form. The Handle overloads write a
 * pending row (IsValidStatus 0) to wf_biz_inActiveServiceInfo and queue a JobEntry for the
 * proposed effective date. Notification hooks send tasks and messages. The job's arguments are one
 * comma-joined string whose field positions MakeJobEntryArgs writes and GetStringFromArgs reads,
 * so both must change together. When the job fires, Execute runs SaveWithTrans in a transaction to
 * reactivate the account, reassign position, title and level, write history and queue salary sync.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Data;
using System.Diagnostics;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

using Kingdee.ERP.HRMS.BusinessFacade.RecruitAndRecruitAssement;

using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.ContractAndTienbia;
using Kingdee.ERP.HRMS.BusinessFacade.Attendance;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.ContractSystem;
using Kingdee.ERP.HRMS.Base.Workflow.Model;
using Kingdee.K3.HR.Common.Log;
using System.Transactions;
using System.EnterpriseServices;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 不在职转在职的业务处理程序
    /// </summary>
    public class UnToInHandler : DefaultHandler, IScheduledJob
    {
        /// <summary>
        /// Parameterless constructor, used by NewInstance to produce a fresh handler.
        /// </summary>
        public UnToInHandler()
        { }

        /// <summary>
        /// Every read builds a new UnToInHandler rather than returning this instance.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new UnToInHandler(); }
        }

        /// <summary>
        /// Fixed value reported through Index.
        /// </summary>
        private static readonly int INDEX = 9;

        /// <summary>
        /// Returns the fixed INDEX value for this handler type.
        /// </summary>
        public override int Index
        {
            get
            {

                return INDEX;
            }
        }

        /// <summary>
        /// Display name fetched from HRResource using the given text and resource key.
        /// </summary>
        public override string Name
        {
            get { return HRResource.GetResource("人事不在职转在职业务处理", "009004025858"); }
        }

        /// <summary>
        /// Names the business table for this handler. The SQL in TempSaveData, the Handle
        /// overloads, DoCheckData and SaveWithTrans spells the table out literally and does not
        /// read this property.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "wf_biz_inActiveServiceInfo";
            }
        }

        #region 暂存
        /// <summary>
        /// Writes the form's current values as one pending row. Rows for processIns.Id are cleared
        /// first, then the new row is inserted under pId, and user-defined fields are saved
        /// afterwards. Handle(processIns, data, pId) also calls this, so an approved request ends
        /// with the same row shape as a draft. The method also fills m_employeeName,
        /// m_employeeUnitName and m_employeePositionName.
        /// </summary>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            DeleteBusinissData(processIns.Id);

            // The ? placeholders bind by position, so the parameter names given to DbUtils below
            // carry no meaning; several, such as PositionName, are reused. Only their order must
            // match this column list. IsValidStatus is written as literal 0, which marks the row
            // pending until SaveWithTrans sets it to 1.
            string sql = @"
			INSERT INTO wf_biz_inActiveServiceInfo
				(ID, EM_ID, EmployeeName, InActiveServiceType, 
					B_UnitID, B_UnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_JobTitleID,B_JobTitleName,  B_Salary,
					A_UnitID, A_UnitName, A_PositionID,A_PositionName,A_JobID, A_JobName,
					A_JobLevelID, A_JobLevelName,  A_JobTitleID, A_JobTitleName, A_Salary,
				InActiveServiceDate, InActiveServiceReason, ApplicationDate, ApproveDate,IsValidStatus,empType,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?,?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,0, ?,?)";

            ProcessFormKeyData keydata;
            ProcessFormKeyData tocodeKeyData, titleKeyData, jobLevelKeyData;
            ProcessFormKeyData frompodeKeyData, fromtitleKeyData, fromlevelKeyData;
            // Every form field is found by its key-data name in this process. The same names are
            // used by MakeJobEntryArgs, GetStringFromArgs and IsNeededKeyData, so renaming one
            // means renaming it everywhere.
            ProcessFormKeyData typeKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职类型");
            ProcessFormKeyData emptypeKeyData = this.GetKeyData(processIns.ProcessId, "职员类型");
            keydata = this.GetKeyData(processIns.ProcessId, "不在职转在职对象");

            tocodeKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职后的职位");
            frompodeKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职前的职位");

            titleKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职后的职称");
            fromtitleKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职前的职称");

            jobLevelKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职后的职级");
            fromlevelKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职前的职级");

            Job fromJob;
            // Despite the from prefix, fromUnit and fromJob come from the after-position key and
            // fill the A_ columns. FromJob and frompoUnit below come from the before-position and
            // fill the B_ columns. GetOrgUnit returns null for both when no position is chosen.
            OrganizationalUnit fromUnit = this.GetOrgUnit(tocodeKeyData, data, out fromJob);
            Job FromJob;
            OrganizationalUnit frompoUnit = this.GetOrgUnit(frompodeKeyData, data, out FromJob);

            // Salaries are optional. A value that IsNotNull accepts must parse as a decimal or
            // decimal.Parse throws. A missing value falls back to the one-argument
            // MakeDecimalInParam overload instead of a parsed amount.
            string fromSalary = data.GetString(this.GetKeyData(processIns.ProcessId, "不在职转在职前的薪资"));
            IDbDataParameter fromSalarySalary;
            if (this.IsNotNull(fromSalary))
            {
                fromSalarySalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromSalary));
            }
            else
            {
                // No before-salary given: the one-argument overload is used so the B_Salary slot
                // still receives a parameter and the positional order holds.
                fromSalarySalary = DbUtils.MakeDecimalInParam(string.Empty);
            }
            string fromsalary = data.GetString(this.GetKeyData(processIns.ProcessId, "不在职转在职后的薪资"));
            IDbDataParameter salary;
            if (this.IsNotNull(fromsalary))
            {
                salary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromsalary));
            }
            else
            {
                // Same fallback for A_Salary, keeping the parameter count equal to the placeholder
                // count.
                salary = DbUtils.MakeDecimalInParam(string.Empty);
            }

            // Application date: data of type ProcessFormData uses the instance's creation time.
            // Any other data carries the date as the temp value 申请日期, which must parse as a date.
            DateTime applicationTime;
            if (data is ProcessFormData)
            {
                applicationTime = processIns.CreationTime;
            }
            else
            {
                applicationTime = DateTime.Parse(data.GetTempValue("申请日期"));
            }
            // These cached names come from the before-position, not the after-position.
            this.m_employeeName = data.GetString(keydata);
            this.m_employeeUnitName = frompoUnit != null ? frompoUnit.Name : null;
            this.m_employeePositionName = data.GetString(frompodeKeyData);
            // Argument order follows the column list. It starts with ID, employee and type, then
            // the B_ unit, position, job, level, title and salary, then the same six for A_. It
            // ends with the effective date, the reason (parameter size 2000), the application
            // date, the approval time (now), the employee type and the payroll date from
            // GetSynPaDate. The employee type is stored as string id text and must convert to
            // Int32.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keydata)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keydata), 50),
                DbUtils.MakeGuidInParam("RedployType", data.GetID(typeKeyData)),
                DbUtils.MakeGuidInParam("OrgUnitID", frompoUnit != null ? frompoUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", frompoUnit != null ? frompoUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(frompodeKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(frompodeKeyData), 50),
              DbUtils.MakeGuidInParam("JobID", FromJob != null ? FromJob.ID : System.Guid.Empty),
              DbUtils.MakeNVarCharInParam("JobName", FromJob != null ? FromJob.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(fromlevelKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromlevelKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(fromtitleKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromtitleKeyData), 50),
                 fromSalarySalary,
                 DbUtils.MakeGuidInParam("OrgUnitID", fromUnit != null ? fromUnit.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("OrgUnitName", fromUnit != null ? fromUnit.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(tocodeKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(tocodeKeyData), 50),
                 DbUtils.MakeGuidInParam("JobID", fromJob != null ? fromJob.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("JobName", fromJob != null ? fromJob.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(jobLevelKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(jobLevelKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(titleKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(titleKeyData), 50),
                 salary,
                 DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟生效日期")))),
                 DbUtils.MakeNVarCharInParam("VacationType", data.GetString(this.GetKeyData(processIns.ProcessId, "不在职转在职原因")), 2000),
                 DbUtils.MakeDateTimeInParam("BeginTime", applicationTime),
                  DbUtils.MakeDateTimeInParam("BeginTime", System.DateTime.Now),
                   DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(emptypeKeyData))),
                   DbUtils.MakeDateTimeInParam("PaDate", GetSynPaDate(processIns.ProcessId, data, "拟生效日期"))
                );

            // User-defined fields are saved under the same pId as the row just inserted.
            SaveUserField(pId, processIns.ProcessId, data);
        }
        #endregion

        #region 审核
        /// <summary>
        /// Approval path with an explicit row id. It queues the scheduled job, rewrites the
        /// business row through TempSaveData, saves related employee info, raises the counters for
        /// the target position and logs the request. Of the three Handle overloads only this one
        /// calls UpdateEmpContInfo, and SaveWithTrans later reverses those counters.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // The job runs at the proposed effective date parsed in GetJobEntry. Its argument
            // string is built by MakeJobEntryArgs from the instance's own process data.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

            this.TempSaveData(processIns, data, pId);
            ProcessFormKeyData keydata = this.GetKeyData(processIns.ProcessId, "不在职转在职对象");
            // Related employee info is saved for the chosen employee under this process and
            // instance id.
            SaveRefEmpInfo(data.GetID(keydata), processIns.ProcessId, processIns.Id, data);

            ProcessFormKeyData emptypeKeyData = this.GetKeyData(processIns.ProcessId, "职员类型");
            ProcessFormKeyData tocodeKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职后的职位");

            // isAudit false adds to the after-position's counters. For example, with an employee
            // type whose inpositionnumber is 1, both unToInActInNumberOwner and unToInActOwner
            // rise by 1 here. They fall by 1 when SaveWithTrans calls UpdateEmpContInfo with
            // isAudit true for the same position and type.
            this.UpdateEmpContInfo(data.GetID(tocodeKeyData), System.Convert.ToInt32(data.GetStringID(emptypeKeyData)), false);
            //不在职转在职终态出日志
            Guid EMID = data.GetID(keydata);
            // The log line names the employee by name and code read from the employee record, not
            // from the form.
            Employee employee = Employee.GetEmployee(EMID);
            LogProxy.Info("HRC00028", string.Format(HRResource.GetResource("申请不在职转在职：{0}({1})", "009004054774"), employee.Name, employee.Code));
        }

        /// <summary>
        /// Approval path called from DoAfterProcessComplate, using the instance id as the row id.
        /// It queues the job, deletes and re-inserts the business row with the same SQL as
        /// TempSaveData, and logs. It does not save user fields, related employee info or position
        /// counters.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            Guid pId = processIns.Id;
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

            DeleteBusinissData(pId);
            string sql = @"
INSERT INTO wf_biz_inActiveServiceInfo
				(ID, EM_ID, EmployeeName, InActiveServiceType, 
					B_UnitID, B_UnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_JobTitleID,B_JobTitleName,  B_Salary,
					A_UnitID, A_UnitName, A_PositionID,A_PositionName,A_JobID, A_JobName,
					A_JobLevelID, A_JobLevelName,  A_JobTitleID, A_JobTitleName, A_Salary,
				InActiveServiceDate, InActiveServiceReason, ApplicationDate, ApproveDate,IsValidStatus,emptype,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?,?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,0, ?,?)";
            // Key data here is found through the process definition object instead of the process
            // id used by TempSaveData. The field names and parameter order below are the same.
            Process process = processIns.Definition;
            ProcessFormKeyData keydata = GetKeyData(process, "不在职转在职对象");
            ProcessFormKeyData tocodeKeyData, titleKeyData, jobLevelKeyData;
            ProcessFormKeyData emptypeKeyData = GetKeyData(process, "职员类型");
            tocodeKeyData = this.GetKeyData(process, "不在职转在职后的职位");
            ProcessFormKeyData frompodeKeyData, fromtitleKeyData, fromlevelKeyData;
            ProcessFormKeyData typeKeyData = this.GetKeyData(process, "不在职转在职类型");
            titleKeyData = this.GetKeyData(process, "不在职转在职后的职称");
            frompodeKeyData = this.GetKeyData(process, "不在职转在职前的职位");
            fromtitleKeyData = GetKeyData(process, "不在职转在职前的职称");
            jobLevelKeyData = GetKeyData(process, "不在职转在职后的职级");
            fromlevelKeyData = GetKeyData(process, "不在职转在职前的职级");
            Job fromJob;
            // As in TempSaveData, fromUnit/fromJob belong to the after-position and
            // frompoUnit/FromJob to the before-position.
            OrganizationalUnit fromUnit = this.GetOrgUnit(tocodeKeyData, data, out fromJob);
            Job FromJob;
            OrganizationalUnit frompoUnit = this.GetOrgUnit(frompodeKeyData, data, out FromJob);
            string fromSalary = data.GetString(this.GetKeyData(process, "不在职转在职前的薪资"));
            IDbDataParameter fromSalarySalary;
            if (this.IsNotNull(fromSalary))
            {
                fromSalarySalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromSalary));
            }
            else
            {
                fromSalarySalary = DbUtils.MakeDecimalInParam(string.Empty);
            }
            string fromsalary = data.GetString(this.GetKeyData(process, "不在职转在职后的薪资"));
            IDbDataParameter salary;
            if (IsNotNull(fromsalary))
            {
                salary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromsalary));
            }
            else
            {
                salary = DbUtils.MakeDecimalInParam(string.Empty);
            }

            DateTime applicationTime;
            if (data is ProcessFormData)
            {
                applicationTime = processIns.CreationTime;
            }
            else
            {
                applicationTime = DateTime.Parse(data.GetTempValue("申请日期"));
            }
            // Same positional parameter list as in TempSaveData, with the payroll date from
            // GetSynPaDate in the last slot.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keydata)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keydata), 50),
                DbUtils.MakeGuidInParam("RedployType", data.GetID(typeKeyData)),
                DbUtils.MakeGuidInParam("OrgUnitID", frompoUnit != null ? frompoUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", frompoUnit != null ? frompoUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(frompodeKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(frompodeKeyData), 50),
                DbUtils.MakeGuidInParam("JobID", FromJob != null ? FromJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", FromJob != null ? FromJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(fromlevelKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromlevelKeyData), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(fromtitleKeyData), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromtitleKeyData), 50),
                 fromSalarySalary,
                DbUtils.MakeGuidInParam("OrgUnitID", fromUnit != null ? fromUnit.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("OrgUnitName", fromUnit != null ? fromUnit.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(tocodeKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(tocodeKeyData), 50),
                 DbUtils.MakeGuidInParam("JobID", fromJob != null ? fromJob.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("JobName", fromJob != null ? fromJob.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(jobLevelKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(jobLevelKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(titleKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(titleKeyData), 50),
                 salary,
                 DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(process, "拟生效日期")))),
               DbUtils.MakeNVarCharInParam("VacationType", data.GetString(this.GetKeyData(process, "不在职转在职原因")), 2000),
                 DbUtils.MakeDateTimeInParam("BeginTime", applicationTime),
                  DbUtils.MakeDateTimeInParam("BeginTime", System.DateTime.Now),
                    DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(emptypeKeyData))),
                     DbUtils.MakeDateTimeInParam("PaDate", GetSynPaDate(processIns.ProcessId, data, "拟生效日期"))
                );

            // Logs the request under the employee's name and code, as the other Handle overloads
            // do.
            Guid EMID = data.GetID(keydata);
            Employee employee = Employee.GetEmployee(EMID);
            LogProxy.Info("HRC00028", string.Format(HRResource.GetResource("申请不在职转在职：{0}({1})", "009004054774"), employee.Name, employee.Code));
        }

        /// <summary>
        /// Variant that records the operator by account: the job's first argument is the id of the
        /// user GUIUser returns for userAccount, instead of CurrentUser. Its insert has no
        /// FPAEffectiveDate column, and its job arguments carry no payroll date. The argument
        /// string therefore has 15 fields, so GetStringFromArgs reads the language from index 14
        /// and returns an empty payroll date.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            Guid pId = processIns.Id;
            // Uses the userAccount overload of GetJobEntry, which builds the 15-field argument
            // string.
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, pId));

            DeleteBusinissData(pId);
            // The column list ends at the employee type; the last ? after the literal 0 matches
            // the final argument below.
            string sql = @"
INSERT INTO wf_biz_inActiveServiceInfo
				(ID, EM_ID, EmployeeName, InActiveServiceType, 
					B_UnitID, B_UnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_JobTitleID,B_JobTitleName, B_Salary,
					A_UnitID, A_UnitName, A_PositionID,A_PositionName,A_JobID, A_JobName,
					A_JobLevelID, A_JobLevelName,  A_JobTitleID, A_JobTitleName, A_Salary,
				InActiveServiceDate, InActiveServiceReason, ApplicationDate, ApproveDate,IsValidStatus,emptype)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?,?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,0, ?)";
            Process process = processIns.Definition;
            ProcessFormKeyData keydata = GetKeyData(process, "不在职转在职对象");
            ProcessFormKeyData tocodeKeyData, titleKeyData, jobLevelKeyData;
            ProcessFormKeyData emptypeKeyData = GetKeyData(process, "职员类型");
            tocodeKeyData = this.GetKeyData(process, "不在职转在职后的职位");
            ProcessFormKeyData frompodeKeyData, fromtitleKeyData, fromlevelKeyData;
            ProcessFormKeyData typeKeyData = this.GetKeyData(process, "不在职转在职类型");
            titleKeyData = this.GetKeyData(process, "不在职转在职后的职称");
            frompodeKeyData = this.GetKeyData(process, "不在职转在职前的职位");
            fromtitleKeyData = GetKeyData(process, "不在职转在职前的职称");
            jobLevelKeyData = GetKeyData(process, "不在职转在职后的职级");
            fromlevelKeyData = GetKeyData(process, "不在职转在职前的职级");
            Job fromJob;
            OrganizationalUnit fromUnit = this.GetOrgUnit(tocodeKeyData, data, out fromJob);
            Job FromJob;
            OrganizationalUnit frompoUnit = this.GetOrgUnit(frompodeKeyData, data, out FromJob);
            string fromSalary = data.GetString(this.GetKeyData(process, "不在职转在职前的薪资"));
            IDbDataParameter fromSalarySalary;
            if (this.IsNotNull(fromSalary))
            {
                fromSalarySalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromSalary));
            }
            else
            {
                fromSalarySalary = DbUtils.MakeDecimalInParam(string.Empty);
            }
            string fromsalary = data.GetString(this.GetKeyData(process, "不在职转在职后的薪资"));
            IDbDataParameter salary;
            if (IsNotNull(fromsalary))
            {
                salary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(fromsalary));
            }
            else
            {
                salary = DbUtils.MakeDecimalInParam(string.Empty);
            }

            DateTime applicationTime;
            if (data is ProcessFormData)
            {
                applicationTime = processIns.CreationTime;
            }
            else
            {
                applicationTime = DateTime.Parse(data.GetTempValue("申请日期"));
            }
            // Same parameter order as TempSaveData, minus the final payroll date.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keydata)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keydata), 50),
                DbUtils.MakeGuidInParam("RedployType", data.GetID(typeKeyData)),
                DbUtils.MakeGuidInParam("OrgUnitID", frompoUnit != null ? frompoUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", frompoUnit != null ? frompoUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(frompodeKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(frompodeKeyData), 50),
                DbUtils.MakeGuidInParam("JobID", FromJob != null ? FromJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", FromJob != null ? FromJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(fromlevelKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromlevelKeyData), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(fromtitleKeyData), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(fromtitleKeyData), 50),
                 fromSalarySalary,
                DbUtils.MakeGuidInParam("OrgUnitID", fromUnit != null ? fromUnit.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("OrgUnitName", fromUnit != null ? fromUnit.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(tocodeKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(tocodeKeyData), 50),
                 DbUtils.MakeGuidInParam("JobID", fromJob != null ? fromJob.ID : System.Guid.Empty),
                 DbUtils.MakeNVarCharInParam("JobName", fromJob != null ? fromJob.Name : null, 50),
                 DbUtils.MakeGuidInParam("PositionID", data.GetID(jobLevelKeyData)),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(jobLevelKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(titleKeyData), 50),
                 DbUtils.MakeNVarCharInParam("PositionName", data.GetString(titleKeyData), 50),
                 salary,
                 DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(process, "拟生效日期")))),
                 DbUtils.MakeNVarCharInParam("VacationType", data.GetString(this.GetKeyData(process, "不在职转在职原因")), 2000),
                 DbUtils.MakeDateTimeInParam("BeginTime", applicationTime),
                  DbUtils.MakeDateTimeInParam("BeginTime", System.DateTime.Now),
                    DbUtils.MakeInt32InParam("", Convert.ToInt32(data.GetStringID(emptypeKeyData)))
                );

            Guid EMID = data.GetID(keydata);
            Employee employee = Employee.GetEmployee(EMID);
            LogProxy.Info("HRC00028", string.Format(HRResource.GetResource("申请不在职转在职：{0}({1})", "009004054774"), employee.Name, employee.Code));
        }



        #endregion

        #region 校验
        /// <summary>
        /// Checks run before submission. It fails when the after-position no longer exists, when
        /// the employee has another pending row, or when Position.IsEnableToAddEmp returns a
        /// message. It also fails when the type is blank, or when a filled payroll sync date is
        /// earlier than the effective date. Otherwise it returns true with a null message.
        /// </summary>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // The before and after position ids are compared further down to choose the
            // IsEnableToAddEmp mode.
            Guid srcUnitClassID = data.GetID(this.GetKeyData(processId, "不在职转在职前的职位"));
            Guid conUnitClassID = data.GetID(this.GetKeyData(processId, "不在职转在职后的职位"));
            if (!Position.IsExist(conUnitClassID))
            {
                message = HRResource.GetResource("不在职转在职后的职位已经被删除，请重新选择不在职转在职后的职位！", "009004025897");
                return false;

            }
            ProcessFormKeyData keydata = this.GetKeyData(processId, "不在职转在职对象");
            Employee emp = new Employee(data.GetID(keydata));
            string sql = "";
            int isNextIncountFlag = 0;
            // Without a process instance, any pending row for the employee blocks the request.
            // With one, the instance's own row (ID equal to the instance id, as the Handle
            // overloads write it) is excluded, so the same request can be submitted again.
            if (data.ProcessInstance == null)
            {
                sql = "select count(1) from wf_biz_inActiveServiceInfo where isValidStatus = 0 and EM_ID = ?";
                isNextIncountFlag = (int)DbUtils.RunScalarCommand(sql,
                DbUtils.MakeGuidInParam("", emp.ID));
            }
            else
            {
                sql = "select count(1) from wf_biz_inActiveServiceInfo where isValidStatus = 0 and EM_ID = ? and ID <> ?";
                isNextIncountFlag = (int)DbUtils.RunScalarCommand(sql,
                DbUtils.MakeGuidInParam("", emp.ID), DbUtils.MakeGuidInParam("", data.ProcessInstance.Id));
            }
            // For example, one pending row from another instance makes the count 1 and returns
            // false. That row stops counting only after SaveWithTrans sets IsValidStatus to 1.
            if (isNextIncountFlag > 0)
            {
                message = HRResource.GetResource("该职员尚有未生效的不在职转在职工作流，不能提交新的异动申请！", "009004025895");
                return false;
            }
            // When the employee returns to the same position, the posSame mode is passed;
            // otherwise an empty mode is passed. In both cases the employee type's string id goes
            // along, and any text returned becomes the failure message.
            if (srcUnitClassID == conUnitClassID)
                message = Position.IsEnableToAddEmp(conUnitClassID, "", data.GetStringID(this.GetKeyData(processId, "职员类型")), "posSame");
            else
                message = Position.IsEnableToAddEmp(conUnitClassID, "", data.GetStringID(this.GetKeyData(processId, "职员类型")), "");

            // An empty returned message means the position can take the employee.
            if (message.Length > 0) return false;

            string redeploymentType = data.GetString(this.GetKeyData(processId, "不在职转在职类型"));

            // Null, empty and whitespace-only type values are all rejected.
            if (redeploymentType == null || redeploymentType.Trim() == string.Empty)
            {
                message = HRResource.GetResource("不在职转在职类型不能为空!", "009004025872");
                return false;
            }
            // The payroll sync field is optional. When its key is absent from the process or its
            // value is empty, no comparison is made. The effective date must parse or
            // DateTime.Parse throws.
            ProcessFormKeyData payrollSyncKeyData = this.GetKeyData(processId, "同步工资生效日期") ;
            DateTime employeeChangeDate = DateTime.Parse(data.GetString(this.GetKeyData(processId, "拟生效日期")));
            DateTime payrollSyncDate = employeeChangeDate;
            if (payrollSyncKeyData != null)
            {
                string payrollSyncDateText = data.GetString(payrollSyncKeyData);
                if (!string.IsNullOrEmpty(payrollSyncDateText))
                {
                    payrollSyncDate = DateTime.Parse(payrollSyncDateText);
                    // Equal dates pass. For example, with an effective date on the 10th, a sync
                    // date on the 9th fails and one on the 10th or later passes.
                    if (payrollSyncDate < employeeChangeDate)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于生效日期！", "009004052343");
                        return false;
                    }
                }
            }
            message = null;
            return true;
        }
        #endregion

        /// <summary>
        /// The employee concerned is the one chosen in the 不在职转在职对象 field.
        /// </summary>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            return data.GetID(this.GetKeyData(processID, "不在职转在职对象"));
        }

        /// <summary>
        /// No checks before the form is shown; it always returns true with a null message.
        /// </summary>
        public override bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message)
        {
            message = null;
            return true;
        }

        /// <summary>
        /// The business object is resolved from the same employee field used elsewhere.
        /// </summary>
        public override User GetBizObject(ProcessInstance processIns)
        {
            return this.GetBizObject(processIns, "不在职转在职对象");
        }

        /// <summary>
        /// Sends an approval task whose text names the employee, then runs the base handling.
        /// </summary>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            SendTask(processIns, HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的不在职转在职申请！", "009004025883"), HRResource.GetResource("不在职转在职申请!", "009004025884"), HRResource.GetResource("查看审批", "009004025644"));
            base.DoAfterProcessInsCreated(processIns);
        }

        /// <summary>
        /// When the request is sent back, the rejection message goes to receivers configured for
        /// the NoAgree condition. If none are configured, it goes to the process starters.
        /// </summary>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            string title = HRResource.GetResource("答复: 请审批 ", "009004025645") + GetBizObjectName(processIns) + HRResource.GetResource(" 的不在职转在职申请！", "009004025883");
            string body = string.Format(this.GetMessageFrame(), this.GetBizObjectName(processIns) + HRResource.GetResource("的不在职转在职申请被打回", "009004025885"), this.GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));

            // Only the first slot is set; the second keeps the enum's default value.
            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.NoAgree;
            ArrayList alist = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, conditions);
            // Each receiver is bound to this instance before sending, so its message refers to
            // this request.
            if (alist != null && alist.Count > 0)
            {
                foreach (ProcessOverReceiver item in alist)
                {
                    item.ProcessInstance = processIns;
                    item.SendMessage(title, body, this.CurrentUser);
                }
            }
            else
            {
                // Fallback when no receivers are configured: the message goes to the starters.
                this.SendMessage(this.GetStarters(processIns), title, body);
            }
        }

        /// <summary>
        /// On final approval, it notifies receivers configured for Agree, or the starters if none
        /// are configured. It then calls Handle(processIns, processIns.ProcessData), which writes
        /// the business row and queues the job that applies the change on the effective date.
        /// </summary>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string title = GetStarter(processIns).EmployeeName + HRResource.GetResource("的关于 ", "009004025744") + GetBizObjectName(processIns) + HRResource.GetResource(" 的不在职转在职申请已审批通过", "009004025886");
            string body = this.MakeMessageBody(processIns.StartActivityInstance, this.GetBizObjectName(processIns) + HRResource.GetResource("的不在职转在职申请已审批通过!", "009004025887"), HRResource.GetResource("查看结果", "009004025651"));

            // Same receiver lookup as in DoAfterProcessInsRestarted, but with the Agree condition
            // in the first slot.
            Conditions[] conditions = new Conditions[2];
            conditions[0] = Conditions.Agree;
            ArrayList alist = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, conditions);
            if (alist != null && alist.Count > 0)
            {
                foreach (ProcessOverReceiver item in alist)
                {
                    item.ProcessInstance = processIns;
                    item.SendMessage(title, body, this.CurrentUser);
                }
            }
            else
            {
                this.SendMessage(this.GetStarters(processIns), title, body);
            }            
            //生成数据
            Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// Each move to a next activity sends the approval task again, with the same texts as
        /// DoAfterProcessInsCreated.
        /// </summary>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            this.SendTask(processIns, HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的不在职转在职申请！", "009004025883"), HRResource.GetResource("不在职转在职申请!", "009004025884"), HRResource.GetResource("查看审批", "009004025644"));
        }

        /// <summary>
        /// Adds a timestamped entry to a fixed file path. OpenOrCreate keeps existing content, and
        /// the seek to the end makes each write an append after it.
        /// </summary>
        public static void Trace(string input)
        {
            FileStream fs = new FileStream("e:\\log.txt", FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);

            m_streamWriter.Write(HRResource.GetResource("日志项 : ", "009004025747"));
            m_streamWriter.WriteLine();
            m_streamWriter.Write("{0} {1} ", System.DateTime.Now.ToLongTimeString(),
                System.DateTime.Now.ToLongDateString());
            m_streamWriter.WriteLine();
            m_streamWriter.Write(input);
            m_streamWriter.Write("------------------------------------");
            m_streamWriter.WriteLine();
            m_streamWriter.Flush();
            m_streamWriter.Close();
        }
        #region IScheduledJob Members

        /// <summary>
        /// Scheduler entry point for the job queued by the Handle overloads. It runs SaveWithTrans
        /// with the job as its only parameter inside RunInTransaction. The empty using block
        /// disposes the runner after Run returns.
        /// </summary>
        public void Execute(JobEntry job)
        {
            RunInTransaction rit = new RunInTransaction();
            RunInTransactionWithParamsDelegate rt = new RunInTransactionWithParamsDelegate(this.SaveWithTrans);
            rit.Run(rt, job);
            using (rit)
            {

            }
        }

        /// <summary>
        /// Applies the approved change as of the job's start time. In order, it records re-entry
        /// history, reactivates the user account, refreshes employee info, closes the current
        /// out-of-position record, marks pending rows valid and drops table and field rights. It
        /// then sets work type and in-position date, replaces position membership, reverses the
        /// position counters, assigns title and job level, writes in-position history, records
        /// attendance data and queues salary sync. Values come from the argument string, except the
        /// employee type, which comes from UnToIn.
        /// </summary>
        private void SaveWithTrans(params object[] paramsList)
        {
            // paramsList[0] is the JobEntry passed in by Execute.
            JobEntry job = (JobEntry)paramsList[0];

            // Index 13 of the argument string holds the row id given to MakeJobEntryArgs.
            Guid processInsID = new Guid(GetStringFromArgs(job.ArgsString, "id"));//流程实例ID

            UnToIn unToIn = new UnToIn(processInsID);

            if (unToIn == null)
            {
                return;
            }

            string redeploymentType = GetStringFromArgs(job.ArgsString, "不在职转在职类型");

            // Runs before the tables below change. It returns without recording anything when the
            // employee or target position cannot be loaded.
            ExecutePositionChange(job);
            Guid orgUnitClassID = new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职前的职位"));

            Guid empID = new Guid(this.GetStringFromArgs(job.ArgsString, "不在职转在职对象"));
            DateTime stopOfficeDate = job.StartAtTime;
            DateTime inOfficeDate = job.StartAtTime;

            //更新帐户激活日期
            string sql = @"UPDATE HRMS_Users SET deleted = 0,isstop=0 
                            WHERE  FEmpID = ?";
            // Re-enables the login tied to this employee by clearing both its deleted and stopped
            // flags.
            DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("", empID));

            string[] empIDs = new string[1];
            empIDs[0] = empID.ToString();
            Employee.ChangeEmpInfo(empIDs, DateTime.MinValue.Date, "untoin");

            //为不在职转在职添加岗位保留功能

            sql = "Update hm_em_outofpositionmanageunit set isCurstatus=0 where em_id=? and iscurstatus=1";
            // Any current out-of-position record for the employee (iscurstatus 1) is closed by
            // setting iscurstatus to 0.
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, empID));

            sql = " Update wf_biz_inActiveServiceInfo set isvalidstatus = 1 where EM_ID =? and isvalidstatus = 0";
            // Flips every pending row of this employee, not only this instance's row, so
            // DoCheckData no longer blocks new requests.
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam(string.Empty, empID));

            // Existing table rights and field rights of the employee are removed.
            TableRight.DeleteTableRightOfEmployee(empID);
            FieldRight.DeleteFieldRightOfEmployee(empID);

            Guid conUnitClassID = new Guid(this.GetStringFromArgs(job.ArgsString, "不在职转在职后的职位"));
            // The employee type comes from the UnToIn record rather than from index 12 of the
            // arguments. Its worktype row's inpositionnumber is written below as
            // isinludedinpositionsetting.
            short empType = System.Convert.ToInt16(unToIn.EmpType);
            sql = "select inpositionnumber from hm_em_worktype where id=?";
            object val = DbUtils.RunScalarCommand(sql, Isolation.ReadUncommitted, DbUtils.MakeInt16InParam("", empType));
            short inPositionNumber = System.Convert.ToInt16(val);
            sql = "update hm_em_workinfo set type_=?,InPositionDate=? where em_id=?";
            // Work type and in-position date are set together; the date is the job's start time,
            // which GetJobEntry took from the proposed effective date.
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", empType),
                DbUtils.MakeDateTimeInParam("", inOfficeDate),
                DbUtils.MakeGuidInParam("", empID));
            // All existing position links are removed first. The employee then has one primary
            // link to the after-position, inserted with index_ -1 and counted in the unit.
            sql = "delete from org_position_employee where emid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", empID));
            sql = @"insert into org_position_employee(positionid,emid,isprimary,index_,isinludedinpositionsetting,isinludedinunitcount,temptransfertype)
						values(?,?,1,-1,?,1,null)";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", conUnitClassID),
                DbUtils.MakeGuidInParam("", empID), DbUtils.MakeInt16InParam("", inPositionNumber));

            // isAudit true subtracts what Handle(processIns, data, pId) added for this position
            // and employee type.
            this.UpdateEmpContInfo(conUnitClassID, empType, true);
            //职称处理
            string title = GetStringFromArgs(job.ArgsString, "不在职转在职后的职称");
            // The title is skipped when the argument is empty or equals Guid.Empty's text.
            // Otherwise it is applied only when HM_EM_Speciality has a row with that id. In that
            // case all of the employee's title rows are replaced by this one, awarded on the
            // effective date.
            if (title != string.Empty && title != Guid.Empty.ToString())
            {
                string querysql = "SELECT Count(ISNULL(Index_,0))\r\n\t\t\t\t\t\t\t\t\t\t\t\tFROM HM_EM_Speciality\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE ID=?";
                object obj = DbUtils.RunScalarCommand(querysql, DbUtils.MakeNVarCharInParam("", title, 50));
                if (DbUtils.GetInt32Value(obj, 0) > 0)
                {
                    querysql = "DELETE HM_EM_Speciality_Employee Where EM_ID = ?";
                    DbUtils.RunCommand(querysql, DbUtils.MakeGuidInParam("", empID));

                    querysql = "Insert into HM_EM_Speciality_Employee(EM_ID,SpecialityID,AwardDate) values(?,?,?)";
                    DbUtils.RunCommand(querysql, DbUtils.MakeGuidInParam("", empID),
                        DbUtils.MakeNVarCharInParam("", title, 50),
                        DbUtils.MakeDateTimeInParam("", inOfficeDate));
                }
            }
            //职级处理
            string joblevelid = GetStringFromArgs(job.ArgsString, "不在职转在职后的职级");
            // The job level is passed as the raw argument text from index 9; UpdateEmpJobLevelInfo
            // decides what an empty value means.
            this.UpdateEmpJobLevelInfo(empID, joblevelid);
            // The stored procedure receives the UnToIn history type, the employee, the effective
            // date and the type as a Guid. new Guid throws FormatException if the type argument is
            // not Guid text.
            sql = "SP_HR_InPositionhistoryInfo";
            DbUtils.RunStoredProcedure(sql,
             DbUtils.MakeInt32InParam("@OptType", (int)HistoryOptTypes.UnToIn),
             DbUtils.MakeGuidInParam("@EmpID", empID),
             DbUtils.MakeDateTimeInParam("@AppDate", inOfficeDate),
             DbUtils.MakeGuidInParam("@EnterType", new Guid(redeploymentType))
                );
            // History is saved with the employee as both ids, and the same HistoryControl records
            // the employee for attendance below.
            HistoryControl hControl = new Kingdee.ERP.HRMS.BusinessFacade.HistorySystem.HistoryControl(HistoryControl.UnToInType,
                empID, empID);
            hControl.Save();
            // 考勤
            Employee emp = Employee.GetEmployee(empID);
            // The identity number falls back to the passport when the ID card is null or empty.
            string idCard = emp.IDCardID;
            if (idCard == null || idCard.Length == 0)
            {
                idCard = emp.Passport;
            }
            // The operator comes from index 0. An empty value gives Guid.Empty; otherwise the
            // value must be Guid text.
            Guid userID = new Guid();
            string userIdStr = GetStringFromArgs(job.ArgsString, "操作人");
            if (userIdStr == null || userIdStr.Length == 0)
            {
                userID = Guid.Empty;
            }
            else
            {
                userID = new Guid(userIdStr);
            }
            hControl.RecordEmp(empID, idCard, HistoryControl.UnToInType, userID);

            //工资标准同步
            string payrollSyncDateStr = GetStringFromArgs(job.ArgsString, "同步工资生效日期");

            // Salary sync starts on the payroll date at index 14 when the string has 16 fields.
            // Otherwise it starts on the job's start time, which includes the 15-field userAccount
            // layout.
            DateTime payrollSyncDate = job.StartAtTime;
            if (!string.IsNullOrEmpty(payrollSyncDateStr))
            {
                payrollSyncDate = DateTime.Parse(payrollSyncDateStr);
            }
            // The language comes from the last field, defaulting to zh-chs. The sync job is tied
            // to this instance and employee and added as an ExecuteAffairAdd of the
            // InActiveService operation.
            string language = GetStringFromArgs(job.ArgsString, "#");
            SalarySyncJob syncJob = new SalarySyncJob();
            syncJob.AffairID = processInsID;
            syncJob.SynObjID = empID;
            syncJob.Language = language;
            syncJob.OpType = AffairOperationType.InActiveService;
            syncJob.StartTime = payrollSyncDate;
            syncJob.SyncType = SalarySyncType.ExecuteAffairAdd;
            SynchronizeSalaryAffair syncAffair = new SynchronizeSalaryAffair();
            syncAffair.AddSalaryJobAfterAffair(syncJob);
        }

        /// <summary>
        /// The employee name, unit and position reported for the request come from the
        /// before-position, even though the key variable is named tocodeKeyData.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            ProcessFormKeyData keydata = this.GetKeyData(processIns.ProcessId, "不在职转在职对象");
            ProcessFormKeyData tocodeKeyData = this.GetKeyData(processIns.ProcessId, "不在职转在职前的职位");
            Job job;
            OrganizationalUnit orgUnit = this.GetOrgUnit(tocodeKeyData, data, out job);
            empName = data.GetString(keydata);
            empUnitName = orgUnit != null ? orgUnit.Name : null;
            empPosition = data.GetString(tocodeKeyData);
        }
        #endregion

        /// <summary>
        /// Resolves a position field to its organizational unit and job. An empty Guid means no
        /// position was chosen and yields null for both. A non-empty id is loaded through
        /// Position.GetPosition.
        /// </summary>
        private OrganizationalUnit GetOrgUnit(ProcessFormKeyData keyData, IProcessData data, out Job job)
        {
            Guid posId = data.GetID(keyData);
            if (posId == Guid.Empty)
            {
                job = null;
                return null;
            }

            Position pos = Position.GetPosition(posId);
            job = pos.Job;
            return pos.OrganizationalUnit;
        }

        /// <summary>
        /// Builds a one-user collection holding the User of the employee named by the given key.
        /// Throws ArgumentException when that key data does not exist in the process.
        /// </summary>
        private UserCollection GetReciever(Process process, FormData data, string name)
        {
            ProcessFormKeyData kData = ProcessFormKeyData.GetInstance(process, name);
            if (kData == null)
            {
                throw new ArgumentException(HRResource.GetResource("流程关键数据 ", "009004025755") + name + HRResource.GetResource(" 不存在!", "009004025756"));
            }
            Guid empId = data.GetID(kData);
            Employee emp = Employee.GetEmployee(empId);

            UserCollection users = new UserCollection();
            users.Add(emp.User);

            return users;
        }

        /// <summary>
        /// Sets the employee's job level from index 9, but only when that level exists. The
        /// argument must be Guid text.
        /// </summary>
        private void ExecuteJobLevelChange(JobEntry job)
        {
            Guid empID = new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职对象"));
            Guid jobLevelId = new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职后的职级"));
            if (Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.JobLevel.Exists(jobLevelId))
            {
                Employee emp = new Employee(empID);
                emp.WorkInfo.UpdateJobLevel(new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职后的职级")));
            }
        }

        /// <summary>
        /// Grants the title at index 10 to the employee; titleID must be Guid text.
        /// </summary>
        private void ExecuteTitleChange(JobEntry job)
        {
            Guid empID = new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职对象"));
            string titleID = GetStringFromArgs(job.ArgsString, "不在职转在职后的职称");

            Employee emp = new Employee(empID);

            if (emp == null)
            {
                return;
            }
            Speciality title = new Speciality(new Guid(titleID));
            if (title != null)
            {
                title.GrandEmloyee(emp, "");
            }
        }

        /// <summary>
        /// Records in the employee history a re-entry into the after-position, effective at the
        /// job's start time, with a localized reason in the job's language. The operator id at
        /// index 0 must be Guid text. Nothing is recorded if loading the employee or position
        /// throws, or if no employee is found.
        /// </summary>
        private void ExecutePositionChange(JobEntry job)
        {
            ArrayList employeeIDs = new ArrayList(1);
            employeeIDs.Add(new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职对象")));
            //历史记录
            EmployeeRecorder empHistory = new EmployeeRecorder();
            empHistory.CurrentLanguage = GetStringFromArgs(job.ArgsString, "#");
            empHistory.OperatorID = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));

            Employee emp;
            Position enterPos;
            try
            {
                emp = Employee.GetEmployee(new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职对象")));

                if (emp == null)
                {
                    return;
                }
                enterPos = Position.GetPosition(new Guid(GetStringFromArgs(job.ArgsString, "不在职转在职后的职位")));
            }
            catch
            {
                return;
            }
            empHistory.TakeEffectDate = job.StartAtTime;
            string chgReason = HRResource.GetResource("不在职转在职", "009004025896", GetStringFromArgs(job.ArgsString, "#"));
            empHistory.ReEnterCompany(emp, enterPos, chgReason);

            empHistory.Record();
        }
        #region 参数


        /// <summary>
        /// Creates a process variable of the given type and name with an empty initial value.
        /// </summary>
        private void SetVariable(Process process, DataType type, string name)
        {
            ProcessVariantFactory.Instance.CreateProcessVariant(process,
                type,
                name,
                string.Empty);
        }

        /// <summary>
        /// Schedules the job at the proposed effective date parsed from the form, which must parse.
        /// The entry names this handler's type, so the scheduler ends in Execute.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            IProcessData data = processIns.ProcessData;
            DateTime updateTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "拟生效日期")));
            return new JobEntry(updateTime, this.GetType(),
                this.MakeJobEntryArgs(processIns.ProcessData, processIns.ProcessId, id));
        }

        /// <summary>
        /// Same as the other GetJobEntry, but keys are found through the definition and the
        /// operator comes from userAccount.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid id)
        {
            Process process = processIns.Definition;
            IProcessData data = processIns.ProcessData;
            DateTime updateTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(process, "拟生效日期")));
            return new JobEntry(updateTime, this.GetType(),
                this.MakeJobEntryArgs(processIns.ProcessData, process, userAccount, id));
        }

        /// <summary>
        /// Appends the field's id text (GetStringID) and a comma. The two overloads differ only in
        /// finding the key by definition or by process id.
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
        /// Appends the field's display text (GetString) and a comma. With base64 set, null is
        /// treated as empty and the text is UTF-8 encoded to Base64 first. Base64 output has no
        /// commas, so a reason of a,b becomes YSxi and stays one field when GetStringFromArgs
        /// splits.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Process process, string name, bool base64)
        {
            string arg;
            if (base64)
            {
                string value = data.GetString(ProcessFormKeyData.GetInstance(process, name));
                if (value == null) value = string.Empty;
                arg = Convert.ToBase64String(new UTF8Encoding().GetBytes(value));
            }
            else
            {
                arg = data.GetString(ProcessFormKeyData.GetInstance(process, name));
            }

            args.Append(arg);
            args.Append(',');
        }
        /// <summary>
        /// Same as the Process-based overload, with the key found by process id.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, Guid processId, string name, bool base64)
        {
            string arg;
            if (base64)
            {
                string value = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
                if (value == null) value = string.Empty;
                arg = Convert.ToBase64String(new UTF8Encoding().GetBytes(value));
            }
            else
            {
                arg = data.GetString(ProcessFormKeyData.GetInstance(processId, name));
            }

            args.Append(arg);
            args.Append(',');
        }
        /// <summary>
        /// Builds the 15-field layout: 0 operator from userAccount, 1 employee, 2 type, 3 before
        /// salary, 4 before position, 5 before level, 6 before title. Then 7 after salary, 8 after
        /// position, 9 after level, 10 after title, 11 Base64 reason, 12 employee type, 13 row id,
        /// 14 language. Both salaries are taken as display text here; the other two builders take
        /// the after salary as id text.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, string userAccount, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(this.GUIUser(userAccount).ID.ToString());
            args.Append(',');
            AddArgs(args, data, process, "不在职转在职对象");
            AddArgs(args, data, process, "不在职转在职类型");
            AddArgs(args, data, process, "不在职转在职前的薪资", false);
            AddArgs(args, data, process, "不在职转在职前的职位");
            AddArgs(args, data, process, "不在职转在职前的职级");
            AddArgs(args, data, process, "不在职转在职前的职称");
            AddArgs(args, data, process, "不在职转在职后的薪资", false);
            AddArgs(args, data, process, "不在职转在职后的职位");
            AddArgs(args, data, process, "不在职转在职后的职级");
            AddArgs(args, data, process, "不在职转在职后的职称");
            AddArgs(args, data, process, "不在职转在职原因", true);          
            AddArgs(args, data, process, "职员类型");
            args.Append(id.ToString());
            args.Append(',');
            args.Append(this.CurrentLanguage);
            return args.ToString();
        }


        /// <summary>
        /// Builds the 16-field layout: index 0 is CurrentUser, and 1 to 13 are as in the
        /// userAccount builder. Index 14 is the payroll date from GetSynPaDate as yyyy-MM-dd, and
        /// 15 is the language.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(this.CurrentUser.ID.ToString());
            args.Append(',');
            AddArgs(args, data, process, "不在职转在职对象");
            AddArgs(args, data, process, "不在职转在职类型");
            AddArgs(args, data, process, "不在职转在职前的薪资", false);
            AddArgs(args, data, process, "不在职转在职前的职位");
            AddArgs(args, data, process, "不在职转在职前的职级");
            AddArgs(args, data, process, "不在职转在职前的职称");
            AddArgs(args, data, process, "不在职转在职后的薪资");
            AddArgs(args, data, process, "不在职转在职后的职位");
            AddArgs(args, data, process, "不在职转在职后的职级");
            AddArgs(args, data, process, "不在职转在职后的职称");
            AddArgs(args, data, process, "不在职转在职原因", true);           
            AddArgs(args, data, process, "职员类型");
            args.Append(id.ToString());
            args.Append(',');
            // GetStringFromArgs reads index 14 as the payroll date only when 16 fields are
            // present, so this field must stay between the row id and the language.
            args.Append(GetSynPaDate(process.Id, data, "拟生效日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(this.CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Same 16-field layout as the Process-based builder, with keys found by process id;
        /// GetJobEntry(processIns, id) uses this builder.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            StringBuilder args = new StringBuilder();
            args.Append(this.CurrentUser.ID.ToString());
            args.Append(',');
            AddArgs(args, data, processId, "不在职转在职对象");
            AddArgs(args, data, processId, "不在职转在职类型");
            AddArgs(args, data, processId, "不在职转在职前的薪资", false);
            AddArgs(args, data, processId, "不在职转在职前的职位");
            AddArgs(args, data, processId, "不在职转在职前的职级");
            AddArgs(args, data, processId, "不在职转在职前的职称");
            AddArgs(args, data, processId, "不在职转在职后的薪资");
            AddArgs(args, data, processId, "不在职转在职后的职位");
            AddArgs(args, data, processId, "不在职转在职后的职级");
            AddArgs(args, data, processId, "不在职转在职后的职称");
            AddArgs(args, data, processId, "不在职转在职原因", true);
            AddArgs(args, data, processId, "职员类型");
            args.Append(id.ToString());
            args.Append(',');
			args.Append(GetSynPaDate(processId, data, "拟生效日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(this.CurrentLanguage);
            return args.ToString();
        }

        /// <summary>
        /// Splits on every comma and maps each field name to a fixed index; unknown names return
        /// null. Apart from the reason, the payroll date and the language, an index beyond the
        /// field count throws IndexOutOfRangeException.
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            string[] args = argsString.Split(new char[] { ',' });
            switch (argName)
            {
                case "操作人":
                    return args[0];
                case "不在职转在职对象":
                    return args[1];
                case "不在职转在职类型":
                    return args[2];
                case "不在职转在职前的薪资":
                    return args[3];
                case "不在职转在职前的职位":
                    return args[4];
                case "不在职转在职前的职级":
                    return args[5];
                case "不在职转在职前的职称":
                    return args[6];
                case "不在职转在职后的薪资":
                    return args[7];
                case "不在职转在职后的职位":
                    return args[8];
                case "不在职转在职后的职级":
                    return args[9];
                case "不在职转在职后的职称":
                    return args[10];
                case "不在职转在职原因":
                    // The reason needs at least 12 fields and a non-empty field at index 11. It is
                    // decoded from Base64 back to UTF-8 text.
                    if (args.Length < 12 || args[11] == null || args[11] == string.Empty)
                    {
                        return string.Empty;
                    }
                    return new UTF8Encoding().GetString(Convert.FromBase64String(args[11]));
                case "职员类型":
                    return args[12];
                case "id":
                    return args[13];
                // Example: a 16-field string returns index 14, while a 15-field string returns an
                // empty string.
                case "同步工资生效日期":
                    if (args.Length >= 16)
                    {
                        return args[14];
                    }
                    return "";
                // The language is the last field: index 15 in 16-field strings and index 14 in
                // shorter ones. Empty or absent values fall back to zh-chs; for example, a
                // 15-field string with an empty index 14 gives zh-chs.
                case "#":
                    if (args.Length < 16)
                    {
                        if (args.Length < 15 || args[14] == null || args[14] == "")
                        {
                            return "zh-chs";
                        }
                        return args[14];
                    }
                    if (args[15] == null || args[15] == "")
                    {
                        return "zh-chs";
                    }
                    return args[15];
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Adjusts a position's pending counters, inserting a row for the position when it is
        /// missing. The in-number delta is 1 only when the work type's inpositionnumber is 1, else
        /// 0; the other delta is always 1. isAudit negates both. Example: a type with
        /// inpositionnumber 0 adds 0 and 1 when isAudit is false, and 0 and -1 when it is true.
        /// </summary>
        private void UpdateEmpContInfo(Guid positionid, int emptype, bool isAudit)
        {
            // The conditional insert keeps one counter row per position, so the update below has a
            // row to change.
            string sql = @"if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) 
            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionid),
                DbUtils.MakeGuidInParam("", Guid.NewGuid()),
                DbUtils.MakeGuidInParam("", positionid));

            sql = "select inpositionnumber,finposition from hm_em_worktype where id=?";
            DataTable dtType = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadUncommitted ,out dtType,
                DbUtils.MakeInt32InParam("", emptype));
            int inPositionNumber = 0;
            int finPosition = 0;
            // Only the first row of the work-type query is read.
            if (dtType != null && Convert.ToInt32(dtType.Rows[0]["inpositionnumber"]) == 1)
            {
                inPositionNumber = 1;
            }
            finPosition = 1;

            if (isAudit)
            {
                inPositionNumber = -inPositionNumber;
                finPosition = -finPosition;
            }
            sql = "update ORG_Position_EmpCountChangeInfo set unToInActInNumberOwner=unToInActInNumberOwner + ?,unToInActOwner=unToInActOwner + ? where positionid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", inPositionNumber),
                DbUtils.MakeInt32InParam("", finPosition),
                DbUtils.MakeGuidInParam("", positionid));
        }

        /// <summary>
        /// Optional fields return false: the before and after level, title and salary, the reason
        /// and the payroll sync date. Every other field, such as the employee, type, positions and
        /// effective date, returns true. The process argument is not consulted.
        /// </summary>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            switch (keyData.Name)
            {
                case "不在职转在职前的职级":
                    return false;
                case "不在职转在职前的职称":
                    return false;
                case "不在职转在职前的薪资":
                    return false;
                case "不在职转在职后的职级":
                    return false;
                case "不在职转在职后的职称":
                    return false;
                case "不在职转在职后的薪资":
                    return false;
                case "不在职转在职原因":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Same list as the overload that takes a process.
        /// </summary>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            switch (keyData.Name)
            {
                case "不在职转在职前的职级":
                    return false;
                case "不在职转在职前的职称":
                    return false;
                case "不在职转在职前的薪资":
                    return false;
                case "不在职转在职后的职级":
                    return false;
                case "不在职转在职后的职称":
                    return false;
                case "不在职转在职后的薪资":
                    return false;
                case "不在职转在职原因":
                    return false;
                case "同步工资生效日期":
                    return false;
                default:
                    return true;
            }
        }
    }
}
