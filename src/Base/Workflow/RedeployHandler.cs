/*
 * Carries an employee transfer approval workflow from form data into the HR tables. Each Handle
 * overload schedules a job for the proposed effective date and writes a pending row (IsValidStatus
 * 0) to Wf_biz_RedployInfo. It also adds the employee to the transfer-out counters of the before
 * position and the transfer-in counters of the after position. DoCheckData refuses a new
 * application while a pending row exists for the same employee. When Execute runs, SaveWithTrans
 * reads back the comma-separated arguments built by MakeJobEntryArgs, applies the changes,
 * reverses the counters, sets the pending rows to 1 and queues a salary sync. The paired counter
 * calls share the oldPositionCount fields, so their calling order matters.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Web;
using System.Data.SqlClient;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.PersonalAffairsSystem;
using Kingdee.ERP.HRMS.BusinessFacade.OrganizationSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.EAS.WorkFlow.Enactment;
using Kingdee.EAS.WorkFlow;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{   
	/// <summary>
	/// Acts both as the workflow business handler, through DefaultHandler, and as the scheduled job
	/// that applies a transfer, through IScheduledJob.Execute.
	/// </summary>
	public class RedeployHandler :
		DefaultHandler,
		IScheduledJob
	{
		/// <summary>
		/// Fixed value returned by the Index property for every instance.
		/// </summary>
		private static readonly int INDEX = 4;

        /// <summary>
        /// Counts from GetConditionValue are cached here by the first UpdateEmpContInfo call of a
        /// pair and reused by the second, so both positions of one transfer get the same amounts.
        /// The counts live on the instance, so both calls of a pair must run on the same handler
        /// object.
        /// </summary>
        private int oldPositionCount1;
        private int oldPositionCount2;

		#region IBizInfoHandler 成员

		public RedeployHandler()
		{
		}

		/// <summary>
		/// Returns a fresh handler, so the cached position counts of one transfer are not carried
		/// into another.
		/// </summary>
		public override IBizInfoHandler NewInstance
		{
			get
			{
				return new RedeployHandler();
			}
		}

		public override int Index
		{
			get
			{
				return INDEX;
			}
		}

		public override string Name
		{
			get
			{
				return HRResource.GetResource("人事异动业务处理", "009004025714");
			}
		}
		
		/// 表名
		public override string TableName
		{
			get
			{
               // Table that every insert, pending check and status update in this class works on.
               return "Wf_biz_RedployInfo";
			}
		}

      //指定某流程关键数据是否为业务数据的组成部分
		public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
		{
			// Key data named here is kept out of the business data, and any other name, including
			// an unknown one, returns true. The overload below holds the same list, so a change to
			// one list must be made in both.
			switch(keyData.Name)
			{
                case "具体原因":
                    return false;
			   case "异动对象异动后的职称": 
			    return false;
			   case "异动对象异动前的职称": 
			    return false;
			   case "异动对象异动后的职级": 
			    return false;
			   case "异动对象异动前的职级": 
			    return false;
			   case "异动对象异动前的薪资": 
			    return false;
			   case "异动对象异动后的薪资": 
			    return false;
			   case "开始担任当前职务日期":
			    return false;
			   case "担任当前职级日期":
			    return false;
               case "同步工资生效日期":
                    return false;
			    
			}
			return true;
		}
		
		//指定某流程关键数据是否为业务数据的组成部分
		public override bool IsNeededKeyData(ProcessFormKeyData keyData)
		{
		  // Same exclusions as the overload taking a Process, for callers that have no process
		  // definition at hand.
		  switch(keyData.Name)
			{
                case "具体原因":
                    return false;
			   case "异动对象异动后的职称": 
			    return false;
			   case "异动对象异动前的职称": 
			    return false;
			   case "异动对象异动后的职级": 
			    return false;
			   case "异动对象异动前的职级": 
			    return false;
			   case "异动对象异动前的薪资": 
			    return false;
			   case "异动对象异动后的薪资": 
			    return false;
			   case "开始担任当前职务日期":
			    return false;
			   case "担任当前职级日期":
			    return false;
               case "同步工资生效日期":
                    return false;
			}
			return true;            
		}

		/// <summary>
		/// Replaces the pending row keyed by pId with one built from the current form data, then
		/// saves the user-defined fields under the same ID. A value of '拟生效日期', '入司日期' or '入部门日期'
		/// that DateTime.Parse rejects, or salary text that decimal.Parse rejects, throws before
		/// the insert runs.
		/// </summary>
		public override void TempSaveData(
			ProcessInstance processIns,
			IProcessData data,Guid pId)
		{
            //保存数据之前，先删除之
            DeleteBusinissData(processIns.Id);

            // The columns and ? markers line up one to one except IsValidStatus, which is written
            // as the literal 0 to mark the row pending. The markers carry no names, so the
            // RunCommand argument list must follow this column order exactly.
            string sql = @"
			INSERT INTO Wf_biz_RedployInfo
				(ID, EM_ID, EmployeeName, RedployType, 
					B_OrgUnitID, B_OrgUnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_TitleID,B_TitleName,  B_JobGradeID, B_JobGradeName, B_Salary,
					A_OrgUnitID, A_OrgUnitName, A_PositionID,A_PositionName,A_JobID, A_JobName, 
					A_JobLevelID, A_JobLevelName,  A_TitleID, A_TitleName, A_JobGradeID , A_JobGradeName  ,	A_Salary,
				RedployDate, Reason, ProcessInsID, ApplicationDate, ApproveDate,IsValidStatus,A_orgUnitCode,B_orgUnitCode,A_EnterCompanyDate,A_EnterDepartmentDate,redeployid,InJobDate,FInJobLevelDate,FB_PositionPropertyID,FB_PositionPropertyName,
				FA_PositionPropertyID,FA_PositionPropertyName,FPAEffectiveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?,?,?,0,?,?,?,?,?,?,?,?,?,?,?,?)	
				";

            ProcessFormKeyData keyEmp, keyAfterPosition, keyAfterTitle, keyAfterJobLevel;
            ProcessFormKeyData keyBeforePosition, keyBeforeTitle, keyBeforeJobLevel;

            // GetKeyData resolves each named form field against this table of the process's key
            // data definitions. An empty result aborts with an exception that has an empty
            // message.
            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processIns.ProcessId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            keyEmp = GetKeyData(vtable, "异动对象");
            keyAfterPosition = GetKeyData(vtable, "异动对象异动后的职位");
            keyBeforePosition = GetKeyData(vtable, "异动对象异动前的职位");

            Guid FA_PositionPropertyID = Guid.Empty;
            Guid FB_PositionPropertyID = Guid.Empty;

            String FA_PositionPropertyName = null;
            String FB_PositionPropertyName = null;

            // positionBeforeObj is read through the after-position key and positionAfterObj
            // through the before-position key. As a result, the FA_ position-type values come from
            // the after position and the FB_ values from the before position.
            Position positionBeforeObj = GetPosition(keyAfterPosition, data);
            Position positionAfterObj = GetPosition(keyBeforePosition, data);

            // A position type ID becomes a Guid only when it is non-null and not blank, otherwise
            // the property ID keeps Guid.Empty. The type names are copied as they are.
            if (positionBeforeObj != null)
            {
                if (positionBeforeObj.PositionTypeID != null && "" != positionBeforeObj.PositionTypeID.Trim())
                    FA_PositionPropertyID = new Guid(positionBeforeObj.PositionTypeID);

                if (positionAfterObj.PositionTypeID != null && "" != positionAfterObj.PositionTypeID.Trim())
                    FB_PositionPropertyID = new Guid(positionAfterObj.PositionTypeID);

                FA_PositionPropertyName = positionBeforeObj.PositionTypeName;
                FB_PositionPropertyName = positionAfterObj.PositionTypeName;
            }

            keyAfterTitle = GetKeyData(vtable, "异动对象异动后的职称");
            keyBeforeTitle = GetKeyData(vtable, "异动对象异动前的职称");

            keyAfterJobLevel = GetKeyData(vtable, "异动对象异动后的职级");
            keyBeforeJobLevel = GetKeyData(vtable, "异动对象异动前的职级");

            IDbDataParameter paramBJobGradeId, paramBJobGradeName;
            // The grade columns come from the chosen JobLevel's Grade. When no level is chosen, or
            // the level has no grade, the grade ID is Guid.Empty and the name is null.
            if (data.GetID(keyBeforeJobLevel) != Guid.Empty)
            {
                JobLevel jobLevel = new JobLevel(data.GetID(keyBeforeJobLevel));
                Grade grade = jobLevel.Grade;
                paramBJobGradeId = DbUtils.MakeGuidInParam("PositionID",
                    grade != null ? grade.ID : System.Guid.Empty);
                paramBJobGradeName = DbUtils.MakeNVarCharInParam("PositionName",
                    grade != null ? grade.Name : null, 50);
            }
            else
            {
                paramBJobGradeId = DbUtils.MakeGuidInParam("PositionID", System.Guid.Empty);
                paramBJobGradeName = DbUtils.MakeNVarCharInParam("PositionName", null, 50);
            }
            IDbDataParameter paramAJobGradeId, paramAJobGradeName;
            // Same lookup for the after level, except that with no level chosen the grade name is
            // an empty string rather than null.
            if (data.GetID(keyAfterJobLevel) != Guid.Empty)
            {
                JobLevel jobLevel = new JobLevel(data.GetID(keyAfterJobLevel));
                Grade grade = jobLevel.Grade;
                paramAJobGradeId = DbUtils.MakeGuidInParam("PositionID",
                    grade != null ? grade.ID : System.Guid.Empty);
                paramAJobGradeName = DbUtils.MakeNVarCharInParam("PositionName",
                    grade != null ? grade.Name : null, 50);
            }
            else
            {
                paramAJobGradeId = DbUtils.MakeGuidInParam("PositionID", System.Guid.Empty);
                paramAJobGradeName = DbUtils.MakeNVarCharInParam("PositionName", String.Empty, 50);
            }
            OrganizationalUnit aftOrgUnit, befOrgUnit;
            Job aftJob, befJob;
            // GetOrgUnit returns the position's unit and, through the out parameter, its job. Both
            // are null when the position key holds Guid.Empty, and the insert then writes
            // Guid.Empty, null or an empty code in their place.
            aftOrgUnit = GetOrgUnit(keyAfterPosition, data, out aftJob);
            befOrgUnit = GetOrgUnit(keyBeforePosition, data, out befJob);

            string strBeforeSalary = data.GetString(GetKeyData(vtable, "异动对象异动前的薪资"));
            IDbDataParameter paramBSalary;
            // IsNotNull decides whether a salary was entered, and the after salary below follows
            // the same rule. Entered text goes through decimal.Parse, which throws on anything
            // that is not a number. With no salary, the parameter is built from a name alone,
            // without a value.
            if (IsNotNull(strBeforeSalary))
            {
                paramBSalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(strBeforeSalary));
            }
            else
            {
                paramBSalary = DbUtils.MakeDecimalInParam(String.Empty);
            }

            string strAterSalary = data.GetString(GetKeyData(vtable, "异动对象异动后的薪资"));
            IDbDataParameter paramASalary;
            if (IsNotNull(strAterSalary))
            {
                paramASalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(strAterSalary));
            }
            else
            {
                paramASalary = DbUtils.MakeDecimalInParam(String.Empty);
            }
            DateTime applicationDate;
            // ProcessFormData uses the instance's own creation time. Any other IProcessData must
            // supply the temp value '申请日期' in a form DateTime.Parse accepts.
            if (data is ProcessFormData)
            {
                applicationDate = processIns.CreationTime;
            }
            else
            {
                applicationDate = DateTime.Parse(data.GetTempValue("申请日期"));
            }
            // The type key supplies both the display text for RedployType and the ID for the
            // redeployid column.
            ProcessFormKeyData keyRedployType = GetKeyData(vtable, "异动类型");
            string RedployType = data.GetString(keyRedployType);
            System.Guid redployid = data.GetID(keyRedployType);
            #region
            // An empty or unparseable title-start date falls back to DateTime.MinValue instead of
            // failing, and the job-level date below follows the same rule. SaveWithTrans later
            // takes these dates from the job arguments, not from this row.
            string dtBeginOfHeldTitleDate = data.GetString(GetKeyData(vtable, "开始担任当前职务日期"));
            DateTime dBeginOfHeldTitleDate = DateTime.MinValue;
            if (dtBeginOfHeldTitleDate != string.Empty)
            {
                try
                {
                    dBeginOfHeldTitleDate = DateTime.Parse(dtBeginOfHeldTitleDate);
                }
                catch
                {
                    dBeginOfHeldTitleDate = DateTime.MinValue;
                }
            }
            string dtEffGradeDate = data.GetString(GetKeyData(vtable, "担任当前职级日期"));
            DateTime dEffGradeDate = DateTime.MinValue;
            if (dtEffGradeDate != string.Empty)
            {
                try
                {
                    dEffGradeDate = DateTime.Parse(dtEffGradeDate);
                }
                catch
                {
                    dEffGradeDate = DateTime.MinValue;
                }
            }
            // Only checks that the department entry date parses, so the failure carries a
            // localized message before anything is inserted. The parsed value is discarded, and
            // the text is parsed again for A_EnterDepartmentDate.
            string dtEntrant = data.GetString(GetKeyData(vtable, "入部门日期"));
            try
            {
                DateTime.Parse(dtEntrant);
            }
            catch
            {
                throw new Exception(HRResource.GetResource("入部门日期格式不正确！", "009004025764"));
            }
            #endregion
            // Fills the inherited employee name, before-unit name and before-position fields. The
            // Handle overload without a pId does not set them.
            m_employeeName = data.GetString(keyEmp);
            m_employeeUnitName = befOrgUnit != null ? befOrgUnit.Name : null;
            m_employeePositionName = data.GetString(keyBeforePosition);
            // The arguments follow the column order of the INSERT. Parameter names such as the
            // repeated 'PositionID', 'PositionName' and 'BeginTime' do not match the columns they
            // fill.
            Kingdee.ERP.HRMS.Data.DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyEmp)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyEmp), 50),
                DbUtils.MakeNVarCharInParam("RedployType", RedployType, 50),

                DbUtils.MakeGuidInParam("OrgUnitID", befOrgUnit != null ? befOrgUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", befOrgUnit != null ? befOrgUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyBeforePosition)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforePosition), 50),
                DbUtils.MakeGuidInParam("JobID", befJob != null ? befJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", befJob != null ? befJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyBeforeJobLevel)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforeJobLevel), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(keyBeforeTitle), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforeTitle), 50),
                paramBJobGradeId,
                paramBJobGradeName,
                paramBSalary,

                DbUtils.MakeGuidInParam("OrgUnitID", aftOrgUnit != null ? aftOrgUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", aftOrgUnit != null ? aftOrgUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyAfterPosition)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterPosition), 50),
                DbUtils.MakeGuidInParam("JobID", aftJob != null ? aftJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", aftJob != null ? aftJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyAfterJobLevel)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterJobLevel), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(keyAfterTitle), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterTitle), 50),
                paramAJobGradeId,
                paramAJobGradeName,
                paramASalary,

                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "拟生效日期")))),
                DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(vtable, "具体原因")), 2000),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeDateTimeInParam("BeginTime", applicationDate),//申请日期
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),//审批时间
                DbUtils.MakeNVarCharInParam(string.Empty, aftOrgUnit != null ? aftOrgUnit.Code : string.Empty, 200),
                DbUtils.MakeNVarCharInParam(string.Empty, befOrgUnit != null ? befOrgUnit.Code : string.Empty, 200),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "入司日期")))),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "入部门日期")))),
                DbUtils.MakeGuidInParam(string.Empty, redployid),
                DbUtils.MakeDateTimeInParam(string.Empty, dBeginOfHeldTitleDate),
                DbUtils.MakeDateTimeInParam(string.Empty, dEffGradeDate),
                DbUtils.MakeGuidInParam("FB_PositionPropertyID", FB_PositionPropertyID),
                DbUtils.MakeNVarCharInParam("FB_PositionPropertyName", FB_PositionPropertyName, 50),
                DbUtils.MakeGuidInParam("FA_PositionPropertyID", FA_PositionPropertyID),
                DbUtils.MakeNVarCharInParam("FA_PositionPropertyName", FA_PositionPropertyName, 50)
                , DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟生效日期")));


            // Runs after the insert and uses the same business ID pId as the row.
            SaveUserField(pId, processIns.ProcessId, data);

        }

		/// <summary>
		/// Handles an instance under an explicit business ID. The steps run in this order: queue
		/// the apply job, write the pending row, save related employee info, update the out
		/// counters of the before position, update the in counters of the after position, link a
		/// payroll batch, then log. The out call must come first, because it fills the cached
		/// counts that the in call reuses.
		/// </summary>
		public override void Handle(
			ProcessInstance processIns,
			IProcessData data, System.Guid pId)
		{
            // 添加调配计划任务
             SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

			// The job is queued before the row is written. GetJobEntry reads '拟生效日期' from
			// processIns.ProcessData, which is not necessarily the data argument passed here.
			TempSaveData(processIns, data, pId);

            // The key table is read again here, with the same empty-table check as in
            // TempSaveData.
            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processIns.ProcessId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            ProcessFormKeyData keyEmp = GetKeyData(vtable, "异动对象");

            SaveRefEmpInfo(data.GetID(keyEmp), processIns.ProcessId, processIns.Id, data);

            // With isAudit false, this call reads the counts for the before position, caches them,
            // and adds them to the position's redployOut columns.
            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动前的职位")), data.GetID(keyEmp), false, "redployOutInNumberOwner", "redployOutOwner");

            // Reuses the counts cached by the previous call and adds them to the redployIn columns
            // of the after position.
            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")), data.GetID(keyEmp), false, "redployInInNumberOwner", "redployInOwner");


            #region 人员异动传送工资
            Guid affID = data.GetID(keyEmp);
            String tempbatchid = data.GetTempValue("批次");
            // The payroll temp rows are linked to pId only when the '批次' temp value is non-null,
            // non-empty and not the text of Guid.Empty.
            if (tempbatchid != null && tempbatchid != "" && tempbatchid != "00000000-0000-0000-0000-000000000000")
                UpdatePaItemInfo(affID, new Guid(tempbatchid), pId);
            #endregion


            Guid empid = data.GetID(keyEmp);
            // The employee and after position are loaded only to build the log line from name,
            // code and the position's full name.
            Employee emp = Employee.GetEmployee(empid);
            Position pos = Position.GetPosition(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")));
            LogProxy.Info("HRC00015", string.Format(
                HRResource.GetResource("申请异动：{0}({1})，异动到：{2}", "009004054764"), emp.Name, emp.Code, pos.FullName));
		}

		/// <summary>
		/// Handles an instance whose business ID is the instance ID itself, and is the overload
		/// DoAfterProcessComplate calls. It writes the row inline rather than through TempSaveData.
		/// It therefore skips the '入部门日期' format check, the inherited name fields, SaveUserField,
		/// SaveRefEmpInfo and the payroll batch link.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data)
		{
            Guid pID = processIns.Id;
            // 添加调配计划任务
             SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pID));

            // Removes any earlier row for this ID first, so handling the same instance again
            // replaces the row rather than adding a second one.
            DeleteBusinissData(pID);
            string sql = @"
INSERT INTO Wf_biz_RedployInfo
      (ID, EM_ID, EmployeeName, RedployType, 
		B_OrgUnitID, B_OrgUnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
		B_JobLevelID, B_JobLevelName, B_TitleID,B_TitleName,  B_JobGradeID, B_JobGradeName, B_Salary,
		A_OrgUnitID, A_OrgUnitName, A_PositionID,A_PositionName,A_JobID, A_JobName, 
		A_JobLevelID, A_JobLevelName,  A_TitleID, A_TitleName, A_JobGradeID , A_JobGradeName  ,	A_Salary,
		RedployDate, Reason, ProcessInsID, ApplicationDate, ApproveDate,IsValidStatus,A_orgUnitCode,B_orgUnitCode,A_EnterCompanyDate,
		A_EnterDepartmentDate,redeployid,InJobDate,FInJobLevelDate,FB_PositionPropertyID,FB_PositionPropertyName,
		FA_PositionPropertyID,FA_PositionPropertyName,FPAEffectiveDate)
		VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?,?,?,0,?,?,?,?,?,?,?,?,?,?,?,?)	

				";

            ProcessFormKeyData keyEmp, keyAfterPosition, keyAfterTitle, keyAfterJobLevel;
            ProcessFormKeyData keyBeforePosition, keyBeforeTitle, keyBeforeJobLevel;
            Process pd = processIns.Definition;
            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processIns.ProcessId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            keyEmp = GetKeyData(vtable, "异动对象");
            keyAfterPosition = GetKeyData(vtable, "异动对象异动后的职位");
            keyBeforePosition = GetKeyData(vtable, "异动对象异动前的职位");

            Guid FA_PositionPropertyID = Guid.Empty;
            Guid FB_PositionPropertyID = Guid.Empty;

            String FA_PositionPropertyName = null;
            String FB_PositionPropertyName = null;

            Position positionBeforeObj = GetPosition(keyAfterPosition, data);
            Position positionAfterObj = GetPosition(keyBeforePosition, data);

            if (positionBeforeObj != null)
            {
                if (positionBeforeObj.PositionTypeID != null && "" != positionBeforeObj.PositionTypeID.Trim())
                    FA_PositionPropertyID = new Guid(positionBeforeObj.PositionTypeID);

                if (positionAfterObj.PositionTypeID != null && "" != positionAfterObj.PositionTypeID.Trim())
                    FB_PositionPropertyID = new Guid(positionAfterObj.PositionTypeID);

                FA_PositionPropertyName = positionBeforeObj.PositionTypeName;
                FB_PositionPropertyName = positionAfterObj.PositionTypeName;
            }

            keyAfterTitle = GetKeyData(vtable, "异动对象异动后的职称");
            keyBeforeTitle = GetKeyData(vtable, "异动对象异动前的职称");

            keyAfterJobLevel = GetKeyData(vtable, "异动对象异动后的职级");
            keyBeforeJobLevel = GetKeyData(vtable, "异动对象异动前的职级");

            IDbDataParameter paramBJobGradeId, paramBJobGradeName;
            if (data.GetID(keyBeforeJobLevel) != Guid.Empty)
            {
                JobLevel jobLevel = new JobLevel(data.GetID(keyBeforeJobLevel));
                Grade grade = jobLevel.Grade;
                paramBJobGradeId = DbUtils.MakeGuidInParam("PositionID",
                    grade != null ? grade.ID : System.Guid.Empty);
                paramBJobGradeName = DbUtils.MakeNVarCharInParam("PositionName",
                    grade != null ? grade.Name : null, 50);
            }
            else
            {
                paramBJobGradeId = DbUtils.MakeGuidInParam("PositionID", System.Guid.Empty);
                paramBJobGradeName = DbUtils.MakeNVarCharInParam("PositionName", null, 50);
            }
            IDbDataParameter paramAJobGradeId, paramAJobGradeName;
            if (data.GetID(keyAfterJobLevel) != Guid.Empty)
            {
                JobLevel jobLevel = new JobLevel(data.GetID(keyAfterJobLevel));
                Grade grade = jobLevel.Grade;
                paramAJobGradeId = DbUtils.MakeGuidInParam("PositionID",
                    grade != null ? grade.ID : System.Guid.Empty);
                paramAJobGradeName = DbUtils.MakeNVarCharInParam("PositionName",
                    grade != null ? grade.Name : null, 50);
            }
            else
            {
                paramAJobGradeId = DbUtils.MakeGuidInParam("PositionID", System.Guid.Empty);
                paramAJobGradeName = DbUtils.MakeNVarCharInParam("PositionName", string.Empty, 50);
            }
            OrganizationalUnit aftOrgUnit, befOrgUnit;
            Job aftJob, befJob;
            aftOrgUnit = GetOrgUnit(keyAfterPosition, data, out aftJob);
            befOrgUnit = GetOrgUnit(keyBeforePosition, data, out befJob);

            string strBeforeSalary = data.GetString(GetKeyData(vtable, "异动对象异动前的薪资"));
            IDbDataParameter paramBSalary;
            if (IsNotNull(strBeforeSalary))
            {
                paramBSalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(strBeforeSalary));
            }
            else
            {
                paramBSalary = DbUtils.MakeDecimalInParam(string.Empty);
            }

            string strAterSalary = data.GetString(GetKeyData(vtable, "异动对象异动后的薪资"));
            IDbDataParameter paramASalary;
            if (IsNotNull(strAterSalary))
            {
                paramASalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(strAterSalary));
            }
            else
            {
                paramASalary = DbUtils.MakeDecimalInParam(string.Empty);
            }
            DateTime applicationDate;
            if (data is ProcessFormData)
            {
                applicationDate = processIns.CreationTime;
            }
            else
            {
                applicationDate = DateTime.Parse(data.GetTempValue("申请日期"));
            }
            ProcessFormKeyData keyRedployType = GetKeyData(vtable, "异动类型");
            string RedployType = data.GetString(keyRedployType);
            System.Guid redployid = data.GetID(keyRedployType);
            #region
            DateTime dBeginOfHeldTitleDate = DateTime.MinValue;
            string dtBeginOfHeldTitleDate = data.GetString(GetKeyData(vtable, "开始担任当前职务日期"));
            if (dtBeginOfHeldTitleDate != string.Empty)
            {
                try
                {
                    dBeginOfHeldTitleDate = DateTime.Parse(dtBeginOfHeldTitleDate);
                }
                catch
                {
                    dBeginOfHeldTitleDate = DateTime.MinValue;
                }
            }

            string dtEffGradeDate = data.GetString(GetKeyData(vtable, "担任当前职级日期"));
            DateTime dEffGradeDate = DateTime.MinValue;
            if (dtEffGradeDate != string.Empty)
            {
                try
                {
                    dEffGradeDate = DateTime.Parse(dtEffGradeDate);
                }
                catch
                {
                    dEffGradeDate = DateTime.MinValue;
                }
            }
            #endregion
            // Same 47 arguments in the same order as in TempSaveData, with pID in place of pId.
            // Any change to the column list must be made in both statements.
            Kingdee.ERP.HRMS.Data.DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("Id", pID),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyEmp)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyEmp), 50),
                DbUtils.MakeNVarCharInParam("RedployType", RedployType, 50),

                DbUtils.MakeGuidInParam("OrgUnitID", befOrgUnit != null ? befOrgUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", befOrgUnit != null ? befOrgUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyBeforePosition)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforePosition), 50),
                DbUtils.MakeGuidInParam("JobID", befJob != null ? befJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", befJob != null ? befJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyBeforeJobLevel)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforeJobLevel), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(keyBeforeTitle), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyBeforeTitle), 50),
                paramBJobGradeId,
                paramBJobGradeName,
                paramBSalary,

                DbUtils.MakeGuidInParam("OrgUnitID", aftOrgUnit != null ? aftOrgUnit.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("OrgUnitName", aftOrgUnit != null ? aftOrgUnit.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyAfterPosition)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterPosition), 50),
                DbUtils.MakeGuidInParam("JobID", aftJob != null ? aftJob.ID : System.Guid.Empty),
                DbUtils.MakeNVarCharInParam("JobName", aftJob != null ? aftJob.Name : null, 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(keyAfterJobLevel)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterJobLevel), 50),
                DbUtils.MakeNVarCharInParam("PositionID", data.GetStringID(keyAfterTitle), 50),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(keyAfterTitle), 50),
                paramAJobGradeId,
                paramAJobGradeName,
                paramASalary,

                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "拟生效日期")))),
                DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(vtable, "具体原因")), 2000),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeDateTimeInParam("BeginTime", applicationDate),//申请日期
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),//审批时间
                DbUtils.MakeNVarCharInParam(string.Empty,aftOrgUnit != null ? aftOrgUnit.Code : string.Empty,200),
                DbUtils.MakeNVarCharInParam(string.Empty,befOrgUnit != null ? befOrgUnit.Code : string.Empty,200),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "入司日期")))),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(vtable, "入部门日期")))),
                DbUtils.MakeGuidInParam(string.Empty, redployid),
                DbUtils.MakeDateTimeInParam(string.Empty, dBeginOfHeldTitleDate),
                DbUtils.MakeDateTimeInParam(string.Empty, dEffGradeDate),
                DbUtils.MakeGuidInParam("FB_PositionPropertyID", FB_PositionPropertyID),
                DbUtils.MakeNVarCharInParam("FB_PositionPropertyName", FB_PositionPropertyName, 50),
                DbUtils.MakeGuidInParam("FA_PositionPropertyID", FA_PositionPropertyID),
                DbUtils.MakeNVarCharInParam("FA_PositionPropertyName", FA_PositionPropertyName, 50),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟生效日期"))
);



            // Counter updates keep the same out-then-in order as the other overloads, because the
            // second call depends on the counts cached by the first.
            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动前的职位")), data.GetID(keyEmp), false, "redployOutInNumberOwner", "redployOutOwner");

            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")), data.GetID(keyEmp), false, "redployInInNumberOwner", "redployInOwner");

            Guid empid = data.GetID(keyEmp);
            Employee emp = Employee.GetEmployee(empid);
            Position pos = Position.GetPosition(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")));
            LogProxy.Info("HRC00015", string.Format(
                HRResource.GetResource("申请异动：{0}({1})，异动到：{2}", "009004054764"), emp.Name, emp.Code, pos.FullName));

		}

        /// <summary>
        /// Variant for a caller that names the acting user by account. The scheduled job's operator
        /// in field 0 becomes that account's user ID instead of CurrentUser, and the business ID is
        /// the instance ID. This variant links no payroll batch.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
		{
            Guid pID = processIns.Id;
            // 添加调配计划任务
           SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, userAccount, pID));

			TempSaveData(processIns, data,pID);

            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processIns.ProcessId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            ProcessFormKeyData keyEmp = GetKeyData(vtable, "异动对象");

            SaveRefEmpInfo(data.GetID(keyEmp), processIns.ProcessId, processIns.Id, data);

            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动前的职位")), data.GetID(keyEmp), false, "redployOutInNumberOwner", "redployOutOwner");

            UpdateEmpContInfo(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")), data.GetID(keyEmp), false, "redployInInNumberOwner", "redployInOwner");


            Guid empid = data.GetID(keyEmp);
            Employee emp = Employee.GetEmployee(empid);
            Position pos = Position.GetPosition(data.GetID(GetKeyData(vtable, "异动对象异动后的职位")));
            LogProxy.Info("HRC00015", string.Format(
                HRResource.GetResource("申请异动：{0}({1})，异动到：{2}", "009004054764"), emp.Name, emp.Code, pos.FullName));

        }


		/// <param name="data">不能为null</param>
		public override bool DoCheckData(Guid processId, IProcessData data, out string message)
		{
            // Returns false with a localized message on the first rule that fails. The rules are
            // checked in this order: equal before and after positions, another pending transfer,
            // an open transfer-out record, no room in the after position, an empty type, an
            // effective date before the current position start, and a payroll sync date before the
            // effective date.
            DataTable dataTable = ProcessFormKeyData.GetProcessVariants(processId);
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                throw new Exception("");
            }
			// 异动前后职位不能相同
			Guid beforePost = data.GetID(GetKeyData(dataTable, "异动对象异动前的职位"));
			Guid afterPost = data.GetID(GetKeyData(dataTable, "异动对象异动后的职位"));
			// The IDs are compared as GUIDs, so two empty selections count as equal and also fail
			// here.
			if (beforePost == afterPost)
			{
				message = HRResource.GetResource("异动前后的职位不能相同！", "009004025759");
				return false;
			}

			// 进行有效性检查
            ProcessFormKeyData keyEmp = GetKeyData(processId, "异动对象");
			string sql="";
			// A new application (no instance yet) is blocked by any pending row of the employee.
			// For an existing instance, the row whose ID equals the instance ID is excluded, so
			// resubmitting the same application passes.
			if(data.ProcessInstance==null)
			{
				sql="select count(1) from Wf_biz_RedployInfo where isValidStatus = 0 and EM_ID = ?";
                // Pending rows are the isValidStatus 0 rows written by Handle and not yet closed
                // by SaveWithTrans. COUNT yields an int, which is the type the cast expects.
                int cnt = (int)DbUtils.RunScalarCommand(sql,
                    DbUtils.MakeGuidInParam(string.Empty, data.GetID(keyEmp)));//员工Id
				if(cnt > 0)
				{
					message = HRResource.GetResource("该职员尚有未生效的异动工作流，不能提交新的异动申请！", "009004025758");
                    return false;
				}
			}
			else
			{
				sql="select count(1) from Wf_biz_RedployInfo where isValidStatus = 0 and EM_ID = ? and ID <> ?";
                int cnt = (int)DbUtils.RunScalarCommand(sql,
                    DbUtils.MakeGuidInParam(string.Empty,data.GetID(keyEmp)),
                    DbUtils.MakeGuidInParam(string.Empty,data.ProcessInstance.Id));//员工Id
				if(cnt > 0)
				{
					message = HRResource.GetResource("该职员尚有未生效的异动工作流，不能提交新的异动申请！", "009004025758");
                    return false;
				}
			}

			// 判断该职员是否已经在借调
			sql = "select count(*) from wf_biz_transferoutinfo where istransferin=0 and em_id=?";
            // A wf_biz_transferoutinfo row with istransferin 0 for the employee blocks the
            // transfer, as the message returned below states.
            int intCount = (int)DbUtils.RunScalarCommand(sql,
                DbUtils.MakeGuidInParam(string.Empty, data.GetID(keyEmp)));

			if(intCount > 0)
			{
				message = HRResource.GetResource("该职员处于借调期间，不能提交异动申请，请在借调调回后进行异动！", "009004025761");
                return false;
			}

			// 判断是否能够再新增人员
			message = Position.IsEnableToAddEmp(
				data.GetID(GetKeyData(dataTable,"异动对象异动后的职位")),
				data.GetID(keyEmp).ToString(),"","");
			// IsEnableToAddEmp reports a problem as non-empty message text, while an empty string
			// lets the check pass.
			if(message.Length > 0)
			{
				return false;
			}

			// 异动类型不能为空
			string redployType = data.GetString(GetKeyData(dataTable, "异动类型"));
			// A type made of whitespace alone counts as empty.
			if(redployType == null || redployType.Trim() == string.Empty)
			{
				message = HRResource.GetResource("异动类型不能为空!", "009004025729");
				return false;
			}
            #region 判断异动生效日期是否可以生效
            // An effective date that does not parse falls back to today, so the date checks below
            // still run.
            DateTime dateEff;
            try
            {
                dateEff = DateTime.Parse(data.GetString(GetKeyData(dataTable, "拟生效日期")));
            }
            catch
            {
                dateEff = DateTime.Now.Date;
            }
            string PFEmployeeId = data.GetString(keyEmp);
            // Runs only when the employee field has display text, and that text is also put into
            // the message.
            if (PFEmployeeId != string.Empty)
            {
                // The employee ID is passed wrapped in single quotes. Any returned row fails the
                // check, and the message shows the first row's InPositionDate formatted as
                // yyyy-MM-dd.
                String StrBossEmpId = "'" + data.GetID(keyEmp).ToString() + "'";
                DataTable tbDate = Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetCheckEmployeePositionDateInfo(StrBossEmpId,dateEff);
                if (tbDate != null && tbDate.Rows.Count > 0)
                {
                    message = HRResource.GetResource("生效日期不能早于异动前职位的入职日期！", "009004025762") +
                        "   " + PFEmployeeId + "   " + HRResource.GetResource("异动前入职日期", "009004025763") + "  " +
                        (DateTime.Parse(tbDate.Rows[0]["InPositionDate"].ToString())).Date.ToString("yyyy-MM-dd");
                    return false;
                }
            }
            #endregion

            // The payroll sync date is optional. With no such key, or an empty value, the check
            // passes. A set value must not be earlier than the effective date, and a non-empty
            // value that fails to parse throws instead of returning a message.
            ProcessFormKeyData paData = GetKeyData(processId, "同步工资生效日期");
            DateTime dt_Pa = dateEff;
            if (paData != null)
            {
                string str_Pa = data.GetString(paData);
                if (!string.IsNullOrEmpty(str_Pa))
                {
                    dt_Pa = DateTime.Parse(str_Pa);
                    if (dt_Pa < dateEff)
                    {
                        message = HRResource.GetResource("同步工资生效日期必须大于等于生效日期！", "009004052343");
                        return false;
                    }
                }
            }
            message = null;
            return true;
		}

		/// <param name="data">不能为null</param>
		public override Guid GetProcessEmpID(Guid processID, IProcessData data)
		{
            // Resolves the '异动对象' key by process ID and returns the ID selected in it.
            return data.GetID(GetKeyData(processID,
                "异动对象")); 
		}

		/// <param name="data">不能为null</param>
		public override bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message)
		{
			// Performs no check, so the form is shown for any data.
			message = null;
			return true;
		}

		public override User GetBizObject(ProcessInstance processIns)
		{
			// The business object is the user bound to the '异动对象' field.
			return GetBizObject(processIns, "异动对象");
		}

		/// <summary>
		/// Sends the approval request for the new instance through SendTask before the base class
		/// runs its own handling.
		/// </summary>
		public override void DoAfterProcessInsCreated(ProcessInstance processIns)
		{
			// 给该流程审批人员发送信.
            SendTask(processIns
            , HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的异动申请！", "009004025740")
            , HRResource.GetResource("异动申请!", "009004025741")
            , HRResource.GetResource("查看审批", "009004025644"));

			base.DoAfterProcessInsCreated(processIns);
		}

		public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
		{
            // On a send-back, receivers configured for the NoAgree condition get the message, and
            // without any such receiver it goes to the starters. The body fills GetMessageFrame
            // with the notice text, the restart URL and a link label.
            String subject = HRResource.GetResource("答复: 请审批 ", "009004025645") +GetBizObjectName(processIns) + HRResource.GetResource(" 的异动申请！", "009004025740");

			string msgBody = string.Format(GetMessageFrame(), GetBizObjectName(processIns) + HRResource.GetResource("的异动申请被打回", "009004025742"), GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));
			
            ArrayList llist = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id,
                new Conditions[] { Conditions.NoAgree, default(Conditions) });
		   if (llist != null && llist.Count > 0)
            {
                foreach(ProcessOverReceiver receiver in llist)
                {
                    // Each receiver is bound to this instance before sending, and CurrentUser is
                    // passed along with the message.
                    receiver.ProcessInstance = processIns;
                    receiver.SendMessage(subject, msgBody, CurrentUser); 
                }
            }
			else
            {
                SendMessage(GetStarters(processIns), subject, msgBody);
            }
		}

		/// <summary>
		/// On approval, notifies the receivers configured for Agree, or the starters when there are
		/// none. It then calls Handle with the instance's own data, which queues the apply job and
		/// writes the pending row. The messages are sent before Handle runs.
		/// </summary>
		public override void DoAfterProcessComplate(ProcessInstance processIns)
		{
            string subject = GetStarter(processIns).EmployeeName + HRResource.GetResource("的关于 ", "009004025744") + GetBizObjectName(processIns) + HRResource.GetResource(" 的异动申请已审批通过", "009004025745");

            string msgBody = MakeMessageBody(
				processIns.StartActivityInstance, GetBizObjectName(processIns) + HRResource.GetResource("的异动申请已审批通过!", "009004025746"), HRResource.GetResource("查看结果", "009004025651"));
			
			ArrayList llist = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, 
				new Conditions[] { Conditions.Agree, default(Conditions) });
			if (llist != null && llist.Count > 0)
            {
                foreach(ProcessOverReceiver receiver in llist)
                {
                    receiver.ProcessInstance = processIns;
                    receiver.SendMessage(subject, msgBody, CurrentUser); 
                }
            }
                
			else
            {
                SendMessage(GetStarters(processIns), subject, msgBody);
            }

			// Uses the overload that takes the instance ID as the business ID.
			Handle(processIns, processIns.ProcessData);
		}

		/// <summary>
		/// Each time the instance moves to another step, the people of that step get the same
		/// approval request as at creation.
		/// </summary>
		public override void DoAfterActivityInsTrans(
			ProcessInstance processIns,
			ActivityInstance from)
		{
			// 给该环节人员发送信息
            SendTask(processIns
            , HRResource.GetResource("请审批 ", "009004025641") + GetBizObjectName(processIns) + HRResource.GetResource(" 的异动申请！", "009004025740")
            , HRResource.GetResource("异动申请!", "009004025741")
            , HRResource.GetResource("查看审批", "009004025644"));
		}

        /// <summary>
        /// Fills display info with the employee name, the before-unit name and the before-position
        /// text. Any failure is swallowed and leaves the outputs not yet assigned as empty strings.
        /// For example, with no before position, GetOrgUnit returns null and empName is already
        /// set, so reading befOrgUnit.Name throws and the unit and position stay empty.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                ProcessFormKeyData keyEmp = GetKeyData(processIns.ProcessId, "异动对象");

                ProcessFormKeyData keyBefPosition = GetKeyData(processIns.ProcessId, "异动对象异动前的职位");
                OrganizationalUnit befOrgUnit;
                Job befJob;
                befOrgUnit = GetOrgUnit(keyBefPosition, data, out befJob);

                empName = data.GetString(keyEmp);
                empUnitName = befOrgUnit.Name;
                empPosition = data.GetString(keyBefPosition);
            }
            catch
            {
                
            }
        }

        
        /// <summary>
        /// Appends an entry to a text file at a fixed path. The file is opened or created and the
        /// writer seeks to its end. It then writes a localized header, the time and date, the input
        /// and a separator before flushing and closing.
        /// </summary>
        public static void Trace(string input)
        {
          
         System.IO.FileStream file = new System.IO.FileStream("e:\\log.txt",System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.ReadWrite);

         System.IO.StreamWriter sw = new System.IO.StreamWriter(file);
         sw.BaseStream.Seek(0, System.IO.SeekOrigin.End);
            sw.Write(HRResource.GetResource( "日志项 : ", "009004025747"));
            sw.WriteLine();
            sw.Write("{0} {1} ", System.DateTime.Now.ToLongTimeString(),
               System.DateTime.Now.ToLongDateString());
            sw.WriteLine();
            sw.Write(input);
            sw.Write("------------------------------------");
            sw.WriteLine();
            sw.Flush();
            sw.Close();
        }


        /// <summary>
        /// Job entry point: runs SaveWithTrans through RunInTransaction with the job as its only
        /// argument, then disposes the runner.
        /// </summary>
        public void Execute(JobEntry job)
        {
            RunInTransaction run = new RunInTransaction();
            RunInTransactionWithParamsDelegate fun = new RunInTransactionWithParamsDelegate(SaveWithTrans);
            run.Run(fun, new object[] { job });
            run.Dispose();

        }

        /// <summary>
        /// Applies a scheduled transfer, using values from job.ArgsString read by position through
        /// GetStringFromArgs plus the pending row's job IDs. It returns without writing anything
        /// unless the employee is an active hm_employees row. The position block runs only for a
        /// new position and the title block only for a new title. Closing pending rows, history,
        /// rights cleanup, counter reversal, the job-level update and the salary sync run whenever
        /// the employee is active.
        /// </summary>
        private void SaveWithTrans(params object[] paramsList)
        {
            JobEntry job = (JobEntry)paramsList[0];
            // Field 1 holds the employee ID and fields 4 and 8 the before and after positions. new
            // Guid throws if any of them is empty.
            string argsString = job.ArgsString;
            string tableName = string.Empty;
            Guid EmpId = new Guid(GetStringFromArgs(argsString, "异动对象"));
            Guid BefPosID = new Guid(GetStringFromArgs(argsString, "异动前的职位"));
            Guid AftPosID = new Guid(GetStringFromArgs(argsString, "异动后的职位"));
            // The default effective date is the job's start time cut to its date by formatting and
            // reparsing. Field 16 replaces it when the string has at least 19 fields and the field
            // is non-empty.
            DateTime dInPositionDate = DateTime.Parse(job.StartAtTime.ToString("yyyy-MM-dd")); 
            
            string sEffDate = GetStringFromArgs(argsString, "拟生效日期");
            if (sEffDate != "" && sEffDate != null)
            {
                DateTime dSEffDate = DateTime.Parse(sEffDate);
                dInPositionDate = DateTime.Parse(dSEffDate.ToString("yyyy-MM-dd"));
            }

            // Company and department entry dates are cut to the date the same way. An empty field
            // comes back as the date text of default(DateTime), which parses to DateTime.MinValue.
            DateTime dInOrgDate = DateTime.Parse(DateTime.Parse(GetStringFromArgs(argsString, "入司日期")).ToString("yyyy-MM-dd"));
            DateTime dEntrantDate = DateTime.Parse(DateTime.Parse(GetStringFromArgs(argsString, "入部门日期")).ToString("yyyy-MM-dd"));
            
            // COUNT(sex) skips rows where sex is NULL, and a zero count ends the job with nothing
            // written.
            tableName = "select count(sex) from hm_employees where EM_ID= ? and status=1";
            object objCountby = DbUtils.RunScalarCommand(tableName, DbUtils.MakeGuidInParam(string.Empty, EmpId));
             if (DbUtils.GetInt32Value(objCountby, 0) <= 0)
                 return;
             tableName = " select id from Wf_biz_RedployInfo  where EM_ID =? and isvalidstatus = 0";
             // Takes the ID of the employee's pending row. That ID drives the job-ID lookup below
             // and the history record at the end.
             Guid ID = (Guid)DbUtils.RunScalarCommand(tableName, DbUtils.MakeGuidInParam(string.Empty, EmpId));
            //是否修改职等
            Guid JobBefId = System.Guid.Empty;
            Guid JobAftId = System.Guid.Empty;
             tableName = "SELECT B_JobID, A_JobID from Wf_biz_RedployInfo WHERE ID = ?";
            DataTable tbJobId;
            // Job IDs come from the pending row, not from the arguments, and a NULL column keeps
            // Guid.Empty.
            DbUtils.RunSelectCommand(tableName, out tbJobId, DbUtils.MakeGuidInParam(string.Empty, ID));
            if (tbJobId.Rows.Count >= 1)
            {
                if (tbJobId.Rows[0]["B_JobID"] != System.DBNull.Value)
                {
                    JobBefId = (Guid)tbJobId.Rows[0]["B_JobID"];
                }
                if (tbJobId.Rows[0]["A_JobID"] != System.DBNull.Value)
                {
                    JobAftId = (Guid)tbJobId.Rows[0]["A_JobID"];
                }
            }
            // A change to or from no job counts as a change, since Guid.Empty differs from any set
            // ID.
            bool bChangeJob = JobBefId != JobAftId;

            // Example: with field 14 empty, the lookup returns default(DateTime)'s text, which
            // parses to MinValue. If the job changed to a set job, dInJobDate then becomes the
            // effective date. A given date is kept unless the after job is empty, which resets it
            // to MinValue. Text that does not parse lands in catch and takes the effective date
            // only for a change to a set job.
            DateTime dInJobDate =System.DateTime.MinValue;
            try
            {
                DateTime dBeginOfHeldTitleDate = DateTime.Parse(GetStringFromArgs(argsString, "开始担任当前职务日期"));
                dInJobDate = DateTime.Parse(dBeginOfHeldTitleDate.ToString("yyyy-MM-dd"));
                if (dInJobDate == System.DateTime.MinValue && bChangeJob != false && JobAftId != System.Guid.Empty)
                {
                    dInJobDate = dInPositionDate;
                }
                else if (JobAftId == System.Guid.Empty)
                {
                    dInJobDate = DateTime.MinValue;
                }
            }
            catch
            {
                if (bChangeJob && JobAftId != System.Guid.Empty)
                {
                    dInJobDate = dInPositionDate;
                }
            }

            //职级
            string sBefJobGradeId=(GetStringFromArgs(argsString, "异动前的职级"));
            // Levels are compared as the raw strings of fields 5 and 9. A different non-empty
            // after level counts as a change only if its ID exists in Org_JobClass. A different
            // after level that IsNotNull rejects counts as a change, since the level is being
            // cleared.
            string sAftJobGradeId = (GetStringFromArgs(argsString, "异动后的职级"));
            bool bChangeJobLevel = false;
            Guid gAftJobGradeId = Guid.Empty;
            if (sAftJobGradeId!=sBefJobGradeId)
            {
                if (IsNotNull(sAftJobGradeId))
                {
                    gAftJobGradeId = new Guid(sAftJobGradeId);
                    if (gAftJobGradeId != System.Guid.Empty)
                    {
                        tableName = @"SELECT count(Name)  FROM Org_JobClass WHERE (id = ?) ";
                        object objCount = DbUtils.RunScalarCommand(tableName,DbUtils.MakeGuidInParam("id",gAftJobGradeId));
                        bChangeJobLevel = DbUtils.GetInt32Value(objCount, 0) > 0 ? true : false; 
                    }
                }
                else
                {
                    bChangeJobLevel = true;
                }

            }
            // The level date follows the same rules as the job date, using field 15 and the level
            // change. It defaults to MinValue and becomes the effective date when the level
            // changed to a set level with no date given. It is reset to MinValue when the after
            // level is empty.
            DateTime dEffJobLevelDate = DateTime.MinValue;

            try
            {
                dEffJobLevelDate = DateTime.Parse(DateTime.Parse(GetStringFromArgs(argsString, "担任当前职级日期")).ToString("yyyy-MM-dd"));
                if (dEffJobLevelDate == DateTime.MinValue && bChangeJobLevel != false && IsNotNull(sAftJobGradeId))
                {
                    dEffJobLevelDate = dInPositionDate;
                }
                else if (!IsNotNull(sAftJobGradeId))
                {
                    dEffJobLevelDate= DateTime.MinValue;
                }
            }
            catch
            { 
                if (bChangeJobLevel && IsNotNull(sAftJobGradeId))
                {
                    dEffJobLevelDate = dInPositionDate;
                }
            }



            string BefTitleId = GetStringFromArgs(argsString, "异动前的职称");
            string AftTitleId = GetStringFromArgs(argsString, "异动后的职称");

            // Runs only for a move to a non-empty position other than the before one. It records
            // the change through EmployeeRecorder and rewrites the work info dates, the primary
            // assignment and the skills.
            if (IsNotNull(AftPosID.ToString()) && AftPosID != BefPosID && AftPosID != Guid.Empty)
            {
                EmployeeRecorder empRecoder = new EmployeeRecorder();
                // The language is the '#' lookup, which falls back to zh-chs, and the operator ID
                // is parsed from field 0.
                empRecoder.CurrentLanguage = GetStringFromArgs(argsString, "#");
                empRecoder.OperatorID = new Guid(GetStringFromArgs(argsString, "操作人"));
                Employee emp = Employee.GetEmployee(EmpId);
                Position befPos = Position.GetPosition(new Guid(GetStringFromArgs(argsString, "异动前的职位")));
                Position aftPos = Position.GetPosition(new Guid(GetStringFromArgs(argsString, "异动后的职位")));
                empRecoder.TakeEffectDate= dInPositionDate;
                empRecoder.ChangePosition(emp, befPos, aftPos, HRResource.GetResource("异动", "009004025760",GetStringFromArgs(argsString, "#")));

                //员工数据全部采用数字签名校验，故将数据修改修改标记初始化
                tableName = @"
							update hm_employees 
								set IsDataChange = ? 
									where em_id = ?
						";
                DbUtils.RunCommand(tableName,
                    DbUtils.MakeBitInParam("@isChange", true),
				    DbUtils.MakeGuidInParam("@em_id", EmpId));

                ////修改入职日期
                int flag;
                // flag picks which entry dates move. It is 0 when the org unit is unchanged (only
                // InPositionDate), 1 when GetCompanyID differs (company entry, department entry
                // and position dates), and 2 for another unit of the same company (department
                // entry and position dates). For example, a move between two units of one company
                // sets enterdeptdate to field 13 and InPositionDate to the effective date.
                if (befPos.OrgUnitID == aftPos.OrgUnitID)
                {
                    flag = 0;
                }
                else
                {
                    if (Position.GetCompanyID(BefPosID) != Position.GetCompanyID(AftPosID))
                    {
                        flag = 1;
                    }
                    else
                    {
                        flag = 2;
                    }
                }
                // The level date is written only when the level changed, and a cleared level
                // writes MinValue.
                if (bChangeJobLevel)
                {
                    tableName = "update hm_em_workinfo set FInJobLevelDate =? where em_id=?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeDateTimeInParam("@FInJobLevelDate", dEffJobLevelDate), DbUtils.MakeGuidInParam(string.Empty, EmpId));
                }
                if (flag == 0)
                {
                    tableName = @"update hm_em_workinfo set InPositionDate = ?  where em_id=?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeDateTimeInParam("@InPositionDate", dInPositionDate), DbUtils.MakeGuidInParam(string.Empty, EmpId));
                }
                else if (flag == 1)
                {
                    tableName = @"update hm_em_workinfo set enterdate=?,enterdeptdate=?,InPositionDate = ?  where em_id=?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeDateTimeInParam(string.Empty, dInOrgDate), DbUtils.MakeDateTimeInParam(string.Empty, dEntrantDate), DbUtils.MakeDateTimeInParam("@InPositionDate", dInPositionDate), DbUtils.MakeGuidInParam(string.Empty, EmpId));
                }
                else if (flag == 2)
                {
                    tableName = @"update hm_em_workinfo set enterdeptdate=?,InPositionDate = ?  where em_id=?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeDateTimeInParam(string.Empty, dEntrantDate), DbUtils.MakeDateTimeInParam("@InPositionDate", dInPositionDate), DbUtils.MakeGuidInParam(string.Empty, EmpId));
                }
                // InJobDate is written only when the job ID changed, and by the rules above the
                // value may be MinValue.
                if (bChangeJob)
                {
                    tableName = "update hm_em_workinfo set InJobDate=? where em_id=?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeDateTimeInParam("@InJobDate", dInJobDate), DbUtils.MakeGuidInParam(string.Empty, EmpId));
                }

                // Only the primary assignment moves; rows with IsPrimary other than 1 keep their
                // positions.
                tableName = @"
							update ORG_Position_Employee 
								set PositionID = ? 
									where EmID = ? 
										and IsPrimary = 1
						";
                DbUtils.RunCommand(tableName,
                    DbUtils.MakeGuidInParam("@PositionID", AftPosID),
				    DbUtils.MakeGuidInParam("@EM_ID", EmpId));

                // Removes every skill of the employee that no description of the new position
                // lists, inherited or not. The insert below then adds the position's missing
                // skills with IsInherits 1 and Level_ 1. Running the pair twice leaves the same
                // set.
                tableName = @"
							DELETE HM_EmployeeSkillSet
								WHERE Skillid not in(
									SELECT A.SkillId
										FROM ORG_PDescriptionSkillSet AS A, ORG_PositionDescription AS B
										WHERE A.PositionDescriptionID = B.ID
											AND	B.PositionID = ?)
								AND EMID = ?
						";
                DbUtils.RunCommand(tableName,
				    DbUtils.MakeGuidInParam("@PositionID", AftPosID),
				    DbUtils.MakeGuidInParam("@EM_ID", EmpId));

                tableName = @"
							INSERT INTO HM_EmployeeSkillSet
								(EMID,Skillid,IsInherits,Level_) 
							SELECT ?, A.SkillId, 1 ,1
								FROM ORG_PDescriptionSkillSet AS A,ORG_PositionDescription AS B
									WHERE A.PositionDescriptionID = B.ID
									AND B.PositionID = ?
									AND A.Skillid NOT IN(
											SELECT Skillid 
												from HM_EmployeeSkillSet 
												where EMID = ?)
						";
                // The markers are filled in order: employee ID, position ID, then the employee ID
                // again for the NOT IN subquery.
                DbUtils.RunCommand(tableName,
				    DbUtils.MakeGuidInParam("@EM_ID", EmpId),
				    DbUtils.MakeGuidInParam("@PositionID", AftPosID),
				    DbUtils.MakeGuidInParam("@EM_ID", EmpId));

                // Record runs after every update of the block, with the TakeEffectDate set above.
                empRecoder.Record();
            }
            // Titles are compared as the raw strings of fields 6 and 10. The employee's speciality
            // rows are replaced by a single row only when the after title ID exists in
            // HM_EM_Speciality, with the effective date as AwardDate.
            if (IsNotNull(AftTitleId) && AftTitleId != BefTitleId)
            {
                tableName =@"SELECT Count(ISNULL(Index_,0))
				       FROM HM_EM_Speciality
				          WHERE ID=?";
                object objCount;
                objCount = DbUtils.RunScalarCommand(tableName, DbUtils.MakeNVarCharInParam(string.Empty, AftTitleId, 50));
                if (DbUtils.GetInt32Value(objCount, 0) > 0)
                {
                    tableName = "DELETE HM_EM_Speciality_Employee Where EM_ID = ?";
                    DbUtils.RunCommand(tableName, DbUtils.MakeGuidInParam(string.Empty, EmpId));
                    tableName = "Insert into HM_EM_Speciality_Employee(EM_ID,SpecialityID,AwardDate) values(?,?,?)";
                    DbUtils.RunCommand(tableName,
                        DbUtils.MakeGuidInParam(string.Empty, EmpId),
                        DbUtils.MakeNVarCharInParam(string.Empty, AftTitleId, 50),
                        DbUtils.MakeDateTimeInParam(string.Empty, dInPositionDate.Date));
                }
            }

            // Closes every pending row of the employee, which lifts the block DoCheckData puts on
            // new applications. It runs even when the position did not change.
            tableName = " Update Wf_biz_RedployInfo set isvalidstatus = 1 where EM_ID =? and isvalidstatus = 0";
            DbUtils.RunCommand(tableName, DbUtils.MakeGuidInParam(string.Empty, EmpId));
            //插入历史记录信息
            string tempSql = "SP_HR_InPositionhistoryInfo";
            // Adds a history entry through the stored procedure with the fixed operation and entry
            // type values shown, dated with the effective date.
            DbUtils.RunStoredProcedure(tempSql,
                    DbUtils.MakeInt32InParam("@OptType", 22),
				    DbUtils.MakeGuidInParam("@EmpID", EmpId),
				    DbUtils.MakeDateTimeInParam("@AppDate", dInPositionDate),
                    DbUtils.MakeGuidInParam("@EnterType", new Guid("AF2D1A08-A838-47D0-9C17-F3B68D1F226F")));

            tableName = @"
            delete from HRMS_EmployeeRight_Table
	                where em_id  = ?";
            // Removes all rows for the employee from both HRMS_EmployeeRight tables.
            DbUtils.RunCommand(tableName,
				 DbUtils.MakeGuidInParam(string.Empty, EmpId));

            tableName = @"delete from HRMS_EmployeeRight_Field
	                where em_id = ?";
            DbUtils.RunCommand(tableName,
				 DbUtils.MakeGuidInParam(string.Empty, EmpId));


            // With isAudit true, this call reads and caches fresh counts for the after position,
            // the next call reuses them, and both calls negate them. For example, counts of 1 and
            // 0 subtract 1 from redployInInNumberOwner of the after position and from
            // redployOutInNumberOwner of the before position.
            UpdateEmpContInfo(AftPosID, EmpId, true, "redployInInNumberOwner", "redployInOwner");

            UpdateEmpContInfo(BefPosID, EmpId, true, "redployOutInNumberOwner", "redployOutOwner");

            // The operator ID is parsed again from field 0 for the level history and the employee
            // history record.
            Guid operaterID = new Guid(GetStringFromArgs(argsString, "操作人"));
            #region 修改职级并保存
            // Level data and its history are written only when bChangeJobLevel is set, using the
            // level date and effective date computed above.
            if (bChangeJobLevel)
            {
                UpdateEmpJobLevelInfo(EmpId, sAftJobGradeId);
                string language = GetStringFromArgs(argsString, "#");
                
                UpdateJobLevelHistoryRecord(EmpId, sAftJobGradeId, dEffJobLevelDate, AftPosID, dInPositionDate, language, operaterID);
            }
            #endregion
            // History is saved against the pending row's ID. The employee record is keyed by ID
            // card number, or by passport when the card number is null or empty.
            HistoryControl fieldRecoder = new HistoryControl(HistoryControl.RedeployType, ID, EmpId);
            fieldRecoder.Save();
            Employee employee = Employee.GetEmployee(EmpId);
            string empCardID = employee.IDCardID;

            if (empCardID == null || empCardID.Length == 0)
               empCardID = employee.Passport;
            
            fieldRecoder.RecordEmp(EmpId, empCardID, 
                HistoryControl.RedeployType, 
                operaterID);

            // Queues the salary sync for this employee. AffairID is field 18 (the business ID), or
            // Guid.Empty when that field is empty. StartTime is field 17 when it is non-empty,
            // otherwise the effective date. Both fields are read only from strings of 21 fields.
            SalarySyncJob sSalarySyncJob = new SalarySyncJob();
            string strLanguage = GetStringFromArgs(job.ArgsString, "#");

            #region 根据流程传送薪酬
            string CurrentAffairID = GetStringFromArgs(argsString, "事务ID");
            sSalarySyncJob.AffairID = String.IsNullOrEmpty(CurrentAffairID)?Guid.Empty:new Guid(CurrentAffairID); 
            sSalarySyncJob.SynObjID = EmpId;
            sSalarySyncJob.Language = strLanguage;
            sSalarySyncJob.OpType = AffairOperationType.Redeploy;
            string sPASalaryDate = GetStringFromArgs(argsString, "同步工资生效日期");
            DateTime dt_PaSalaryDate = dInPositionDate;
            if (!string.IsNullOrEmpty(sPASalaryDate))
            {
                dt_PaSalaryDate = DateTime.Parse(sPASalaryDate); 
            }
            sSalarySyncJob.StartTime = dt_PaSalaryDate;
            sSalarySyncJob.SyncType = SalarySyncType.ChangeRelation;
            SynchronizeSalaryAffair ssSalaryAffair = new SynchronizeSalaryAffair();
            ssSalaryAffair.AddSalaryJobAfterAffair(sSalarySyncJob);
            #endregion
        }

		/// <summary>
		/// Resolves the position selected in keyData and returns its unit, with its Job through the
		/// out parameter. An empty selection returns null for both without a lookup.
		/// </summary>
		OrganizationalUnit GetOrgUnit(ProcessFormKeyData keyData, IProcessData data, out Job job)
		{
			Guid aftId = data.GetID(keyData);
			if(aftId == System.Guid.Empty)
			{
				job = null;
				return null;
			}

			Position aftPosInfo = Position.GetPosition(aftId);
			job = aftPosInfo.Job;

			return aftPosInfo.OrganizationalUnit;
		}
        /// <summary>
        /// Same empty-selection rule as GetOrgUnit, but returns the Position itself.
        /// </summary>
        Position GetPosition(ProcessFormKeyData keyData, IProcessData data)
        {
            Guid aftId = data.GetID(keyData);
            if (aftId == System.Guid.Empty)
            {
                return null;
            }
            return Position.GetPosition(aftId);
        }
		/// <summary>
		/// Builds a collection holding the one user of the employee selected in the named key. A
		/// key the process does not have throws ArgumentException with the key name in the message.
		/// </summary>
		UserCollection GetReciever(
			Process process,
			FormData data,
			string name)
		{
			ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(process, name);
			if(keyData == null)
			{
				throw new ArgumentException(HRResource.GetResource("流程关键数据 ", "009004025755") + name + HRResource.GetResource(" 不存在!", "009004025756"));
			}

            Guid empId = data.GetID(keyData);
			Employee empObj = Employee.GetEmployee(empId);

			UserCollection us = new UserCollection();
			us.Add(empObj.User);

			return us;
		}
        private void ExecuteJobLevelChange(JobEntry job)
        { 
        }


        private void ExecuteTitleChange(JobEntry job)
        { 
        }

        private void ExecutePositionChange(JobEntry job)
        {
        }


        private void SetVariable(Process process, DataType type, string name)
		{
			ProcessVariantFactory varFactory =
				ProcessVariantFactory.Instance;
			varFactory.CreateProcessVariant( 
				process, type, name, String.Empty);
		}
        /// <summary>
        /// 创建计划任务时调用
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="pId"></param>
        /// <returns></returns>
        private JobEntry GetJobEntry(ProcessInstance processIns , Guid pId)
        {
            // The job starts at '拟生效日期' parsed from the instance's data, so an unreadable date
            // throws before anything is queued. The arguments carry CurrentUser as the operator.
            IProcessData data = processIns.ProcessData;
            //获取职位异动流程关键数据
            DateTime dtInPositionDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(
                   processIns.ProcessId, "拟生效日期")));
            return new JobEntry(dtInPositionDate,
              GetType(), MakeJobEntryArgs(data, processIns.ProcessId,pId));
        }

        /// <summary>
        /// Same as the overload above, except that field 0 holds the user of userAccount.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount,Guid pId)
        {
            IProcessData data = processIns.ProcessData;
            //获取职位异动流程关键数据
            DateTime dtInPositionDate = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(
                   processIns.ProcessId, "拟生效日期")));
            return new JobEntry(dtInPositionDate,
              GetType(), MakeJobEntryArgs(data, processIns.ProcessId, userAccount,pId));
        }

        /// <summary>
        /// Appends the selected ID of the named field as text plus a comma, so each call adds
        /// exactly one field to the argument string.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, DataTable dt, string name)
        {
            args.Append(data.GetStringID(GetKeyData(dt, name)));
            args.Append(',');
        }

        /// <summary>
        /// Appends the field's display text. With base64 true, the text is encoded as Base64 of its
        /// UTF-8 bytes, which leaves it free of commas, and null is first replaced by an empty
        /// string. With base64 false, the text is appended as it is.
        /// </summary>
        private void AddArgs(StringBuilder args, IProcessData data, DataTable dt, string name, bool base64)
        {
            string data1;
            if (base64)
            {
                string tmp = data.GetString(GetKeyData(dt, name));
                if (tmp == null)
                {
                    tmp = string.Empty;
                }

                data1 = Convert.ToBase64String(
                    new UTF8Encoding().GetBytes(tmp));
            }
            else
            {
                data1 = data.GetString(GetKeyData(dt, name));
            }

            args.Append(data1);
            args.Append(',');
        }

        /// <summary>
        /// Builds the arguments that GetStringFromArgs reads back. Fields 0 to 10 hold the
        /// operator, employee ID, type text, before salary text, before position, level and title
        /// IDs, after salary via GetStringID, and after position, level and title IDs. Field 11 is
        /// left empty. Fields 12 to 19 hold the company entry, department entry, job start, level
        /// start and effective date texts, then the sync date, the business ID and the language.
        /// The final comma adds an empty field 20, so split yields 21 fields; the other two
        /// overloads build the same layout.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, string userAccount, Guid pId)
        {
            StringBuilder args = new StringBuilder();
            args.Append(this.GUIUser(userAccount).ID.ToString());
            args.Append(',');

            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            AddArgs(args, data, vtable, "异动对象");
            AddArgs(args, data, vtable, "异动类型", false);
            AddArgs(args, data, vtable, "异动对象异动前的薪资", false);
            AddArgs(args, data, vtable, "异动对象异动前的职位");
            AddArgs(args, data, vtable, "异动对象异动前的职级");
            AddArgs(args, data, vtable, "异动对象异动前的职称");
            AddArgs(args, data, vtable, "异动对象异动后的薪资");
            AddArgs(args, data, vtable, "异动对象异动后的职位");
            AddArgs(args, data, vtable, "异动对象异动后的职级");
            AddArgs(args, data, vtable, "异动对象异动后的职称");

            // This extra comma leaves field 11 empty, which GetStringFromArgs reads as an empty
            // reason.
            args.Append(',');

            AddArgs(args, data, vtable, "入司日期", false);
            AddArgs(args, data, vtable, "入部门日期", false);
            AddArgs(args, data, vtable, "开始担任当前职务日期", false);
            AddArgs(args, data, vtable, "担任当前职级日期", false);
            AddArgs(args, data, vtable, "拟生效日期", false);
            // Field 17 is formatted as yyyy-MM-dd, which keeps it free of commas.
            args.Append(GetSynPaDate(processId, data, "拟生效日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(pId);
            args.Append(',');
            args.Append(CurrentLanguage);
            args.Append(',');
            return args.ToString();
        }
		/// <summary>
		/// Same layout with CurrentUser as operator, with variables read through process.Id.
		/// </summary>
		private string MakeJobEntryArgs(IProcessData data,Process process,Guid pId)
		{
			StringBuilder args = new StringBuilder();
			args.Append(CurrentUser.ID.ToString());
			args.Append(',');

            DataTable vtable = ProcessFormKeyData.GetProcessVariants(process.Id);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

			AddArgs(args,data,vtable,"异动对象");
			AddArgs(args,data,vtable,"异动类型", false);
            AddArgs(args, data, vtable, "异动对象异动前的薪资", false);
			AddArgs(args,data,vtable,"异动对象异动前的职位");
			AddArgs(args,data,vtable,"异动对象异动前的职级");
			AddArgs(args,data,vtable,"异动对象异动前的职称");
			AddArgs(args,data,vtable,"异动对象异动后的薪资");
			AddArgs(args,data,vtable,"异动对象异动后的职位");
			AddArgs(args,data,vtable,"异动对象异动后的职级");
			AddArgs(args,data,vtable,"异动对象异动后的职称");

			args.Append(',');
			
			AddArgs(args,data,vtable,"入司日期", false);
			AddArgs(args,data,vtable,"入部门日期", false);
			AddArgs(args,data,vtable,"开始担任当前职务日期", false);
			AddArgs(args,data,vtable,"担任当前职级日期", false);
			AddArgs(args,data,vtable,"拟生效日期", false);
            args.Append(GetSynPaDate(process.Id, data, "拟生效日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(pId);
            args.Append(',');
			args.Append(CurrentLanguage);
			args.Append(',');
			return args.ToString();
		}

        /// <param name="pId">业务id</param>
        private string MakeJobEntryArgs(IProcessData data, Guid processId,Guid pId)
        {
            // Overload used by GetJobEntry when no account is given: CurrentUser is the operator
            // and the layout matches the overloads above.
            StringBuilder args = new StringBuilder();
            args.Append(CurrentUser.ID.ToString());
            args.Append(',');

            DataTable vtable = ProcessFormKeyData.GetProcessVariants(processId);
            if (vtable == null || vtable.Rows.Count == 0)
            {
                throw new Exception("");
            }

            AddArgs(args, data, vtable, "异动对象");
            AddArgs(args, data, vtable, "异动类型", false);
            AddArgs(args, data, vtable, "异动对象异动前的薪资", false);
            AddArgs(args, data, vtable, "异动对象异动前的职位");
            AddArgs(args, data, vtable, "异动对象异动前的职级");
            AddArgs(args, data, vtable, "异动对象异动前的职称");
            AddArgs(args, data, vtable, "异动对象异动后的薪资");
            AddArgs(args, data, vtable, "异动对象异动后的职位");
            AddArgs(args, data, vtable, "异动对象异动后的职级");
            AddArgs(args, data, vtable, "异动对象异动后的职称");

            args.Append(',');

            AddArgs(args, data, vtable, "入司日期", false);
            AddArgs(args, data, vtable, "入部门日期", false);
            AddArgs(args, data, vtable, "开始担任当前职务日期", false);
            AddArgs(args, data, vtable, "担任当前职级日期", false);
            AddArgs(args, data, vtable, "拟生效日期", false);
            
            args.Append(GetSynPaDate(processId, data, "拟生效日期").ToString("yyyy-MM-dd"));
            args.Append(',');
            args.Append(pId);
            args.Append(',');
            args.Append(CurrentLanguage);
            args.Append(',');
            return args.ToString();
        }
        /// <summary>
        /// Reads one named field from the argument string by its fixed position. The names differ
        /// from the key data names, for example '异动前的职位' instead of '异动对象异动前的职位'. Fields 0 to 10
        /// are read without a length check, so the string needs at least 11 fields, and an unknown
        /// name returns an empty string.
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            string[] argsArray = argsString.Split(',');
            switch (argName)
            {
                case "操作人": return argsArray[0];
                case "异动对象": return argsArray[1];
                case "异动类型": return argsArray[2];
                case "异动前的薪资": return argsArray[3];
                case "异动前的职位": return argsArray[4];
                case "异动前的职级": return argsArray[5];
                case "异动前的职称": return argsArray[6];
                case "异动后的薪资": return argsArray[7];
                case "异动后的职位": return argsArray[8];
                case "异动后的职级": return argsArray[9];
                case "异动后的职称": return argsArray[10];
                case "具体原因":
                    {
                        // The reason field holds Base64 of UTF-8 text, and an empty or missing
                        // field returns an empty string. MakeJobEntryArgs leaves this field empty.
                        if (argsArray.Length >= 12 && argsArray[11] != null && argsArray[11] != string.Empty)
                            return new UTF8Encoding().GetString(Convert.FromBase64String(argsArray[11]));
                        else
                            return string.Empty;
                    }
                // An absent or empty date comes back as the yyyy-MM-dd text of default(DateTime).
                // SaveWithTrans parses that text to DateTime.MinValue and treats it as no date
                // given.
                case "入司日期":
                    {
                        if (argsArray.Length >= 13 && argsArray[ 12] != "")
                            return argsArray[ 12];
                        else
                        {
                            DateTime dt = new DateTime();
                            return dt.ToString("yyyy-MM-dd");
                        }
                    }
                case "入部门日期":
                    {
                        if (argsArray.Length >= 14 && argsArray[13] != "")
                            return argsArray[13];
                        else
                        {
                            DateTime dt = new DateTime();
                            return dt.ToString("yyyy-MM-dd");
                        }
                    }
                case "开始担任当前职务日期":
                    {
                        if (argsArray.Length >= 15 && argsArray[14] != "")
                            return argsArray[14];
                        else
                        {
                            DateTime dt = new DateTime();
                            return dt.ToString("yyyy-MM-dd");
                        }
                    }
                case "担任当前职级日期":
                    {
                        if (argsArray.Length >= 16 && argsArray[15] != "")
                            return argsArray[15];
                        else
                        {
                            DateTime dt = new DateTime();
                            return dt.ToString("yyyy-MM-dd");
                        }
                    }
                
                // The effective date is field 16 only when the string has at least 19 fields. A
                // shorter string returns an empty string, and SaveWithTrans then keeps the job's
                // start time.
                case "拟生效日期":
                    {
                        if (argsArray.Length >= 19 )
                            return argsArray[16];
                       else
                           return "";


                    }
                // Fields 17 and 18 are read only from strings of 21 or more fields, and any other
                // string returns an empty string.
                case "同步工资生效日期":
                    {
                        if (argsArray.Length >= 21)
                            return argsArray[17];
                        else
                            return "";
                    }
                case "事务ID":
                    {
                        if (argsArray.Length >= 21)
                            return argsArray[18];
                        else
                            return "";
                    }
                // The language field's position depends on the field count: 16 for fewer than 19
                // fields, 17 for 19 or 20, and 19 for 21 or more. An empty value returns zh-chs,
                // and a string from MakeJobEntryArgs splits into 21 fields, so field 19 is read.
                case "#":
                    {
                        if (argsArray.Length < 19)
                        {
                            if (argsArray.Length >= 17 && argsArray[16] != null && argsArray[16] != string.Empty)
                                return argsArray[16];
                            else
                                return "zh-chs";
                        }
                        if (argsArray.Length < 21)
                        {
                            if (argsArray[17] == null || argsArray[17] == string.Empty)
                                return "zh-chs";
                            else
                                return argsArray[17];
                        }
                        if (argsArray[19] == null || argsArray[19] == string.Empty)
                            return "zh-chs";
                        else
                            return argsArray[19];
                    }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Adjusts the transfer counters of one position. It first inserts a counter row for the
        /// position if none exists, then adds number1 to the strNumberOwner column and number2 to
        /// the strOwner column. Both names are spliced into the SQL text, so they must be column
        /// names of ORG_Position_EmpCountChangeInfo.
        /// </summary>
        protected override void UpdateEmpContInfo(Guid positionid, Guid emid,
          bool isAudit, string strNumberOwner, string strOwner)
        {
            string sql = "if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) \r\n " +
                "insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            DbUtils.RunCommand(sql,
                 DbUtils.MakeGuidInParam(string.Empty, positionid),
                 DbUtils.MakeGuidInParam(string.Empty, Guid.NewGuid()),
				 DbUtils.MakeGuidInParam(string.Empty, positionid));

            int number1, number2;
            number1 = 0;
            number2 = 0;
            // Which call of a pair computes the counts depends on the mode. Outside audit, the
            // 'redployOutInNumberOwner' call computes and caches them and the other call reuses
            // them; in audit mode the roles are swapped. Callers must keep out-then-in order when
            // handling and in-then-out order when applying, or a call picks up counts left by an
            // earlier pair or the initial zeros.
            if (!isAudit)
            {
                if (strNumberOwner == "redployOutInNumberOwner")
                {
                    GetConditionValue(positionid, emid, out number1, out number2);
                    oldPositionCount1 = number1;
                    oldPositionCount2 = number2;
                }
                else
                {
                    number1 = oldPositionCount1;
                    number2 = oldPositionCount2;
                }
            }
            else
            {
                if (strNumberOwner != "redployOutInNumberOwner")
                {
                    GetConditionValue(positionid, emid, out number1, out number2);
                    oldPositionCount1 = number1;
                    oldPositionCount2 = number2;
                }
                else
                {
                    number1 = oldPositionCount1;
                    number2 = oldPositionCount2;
                }        
            }
            
            // In audit mode the counts are subtracted instead of added.
            if (isAudit)
            {
                number1 =-number1;
                number2 =-number2;
            }

            sql = "update ORG_Position_EmpCountChangeInfo set " + strNumberOwner +
                " = " + strNumberOwner + " + ?," + strOwner + " = " + strOwner +
                " + ? where positionid=?";
            DbUtils.RunCommand(sql,
                 DbUtils.MakeInt32InParam(string.Empty, number1),
                 DbUtils.MakeInt32InParam(string.Empty, number2),
                 DbUtils.MakeGuidInParam(string.Empty, positionid));
        }

        /// <summary>
        /// Returns the ID of the transfer type with the given name, read under Serializable
        /// isolation and parsed from its text. When no row matches, it returns Guid.Empty.
        /// </summary>
        private Guid GetRedeployTypeIDByName(string name)
        {
            Guid id = System.Guid.Empty;

            string sql = "select id from dbo.Wf_biz_RedeployType where name = ?";
            object value = DbUtils.RunScalarCommand(sql, Isolation.Serializable,
                DbUtils.MakeNVarCharInParam(string.Empty, name, 50));

            if (value != null)
            {
                id = new Guid(value.ToString());
            }
            return id;
        }

        #endregion

        /// <summary>
        /// Sets FAffairID to the business ID on the HR_PA_ItemTempData rows of one batch and one
        /// employee. Rows of other employees in the batch are left unchanged.
        /// </summary>
        private void UpdatePaItemInfo(Guid emid, Guid patchID, Guid affairID)
        {
            string sql = "Update HR_PA_ItemTempData SET FAffairID=? Where FBatchID=? And EM_ID=?";

            DbUtils.RunCommand(sql,
                 DbUtils.MakeGuidInParam("FAffairID", affairID),
                 DbUtils.MakeGuidInParam("FBatchID", patchID),
                 DbUtils.MakeGuidInParam("EM_ID", emid)
                              );
        }
    }
}
