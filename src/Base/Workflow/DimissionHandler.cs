/*
 * Turns an approved resignation workflow into employee records in two stages. When a workflow
 * instance is handled, the handler clears the employee's other pending leave-type rows, inserts a
 * pending Wf_biz_DimissionInfo row with IsValidStatus 0, and queues a scheduled job. The job's
 * argument string lists, separated by commas, the employee, operator, management unit, row id,
 * position, leave date, language and salary-sync date. Execute later runs SaveWithTrans in a
 * transaction: it reads those arguments back by position, marks the pending row valid, and applies
 * the dimission, rights, history and salary-sync steps. Form fields are found by their Chinese key
 * names, so renaming a form key breaks every lookup that uses it.
 */
using System;
using System.Data;
using System.EnterpriseServices;
using System.Collections;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using EmployeeSpeciality = Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Speciality.EmployeeSpeciality;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 离职业务处理器
	/// </summary>
    public class DimissionHandler : DefaultHandler, IScheduledJob
	{
        public DimissionHandler() { }
        /// <summary>
        /// Constant reported through Index for every instance of this handler; it is never changed
        /// at run time.
        /// </summary>
        private static readonly int INDEX = 3;

        /// <summary>
        /// Each read builds a new handler rather than returning this one, so state set during one
        /// handling does not carry into the next instance.
        /// </summary>
        public override IBizInfoHandler NewInstance
		{
			get	{	return new DimissionHandler();	}
		}

		public override int Index
		{
			get	{	return INDEX;	}
		}

		public override string Name
		{
			get {	return HRResource.GetResource("离职业务处理", "009004025633");	}
		}

		public override string TableName
		{
			// Table that holds this handler's pending and validated resignation rows; the SQL
			// strings below name it literally rather than reading this property.
			get	{ return "Wf_biz_DimissionInfo";	}
		}

		/// <summary>
		/// Completion-path handler, called by DoAfterProcessComplate after the approval message is
		/// sent. The instance id serves as the new row's ID and as the job's "id" argument, and
		/// SaveWithTrans later uses that argument to load the Dimission, to set the management unit
		/// and as the salary-sync AffairID.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data)
		{
            Guid id = processIns.Id;
			// 添加定时作业
			SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns,id));
			
			// Clears data for this instance id before the employee-wide deletes and the insert, so
			// handling the same instance twice leaves one row rather than two.
			DeleteBusinissData(id); // 删除与该流程实例id相关的其它业务表数据
			
			Process process = processIns.Definition;
			// Resolves the name key through the process definition; the other Handle overloads
			// resolve keys by ProcessId instead.
			ProcessFormKeyData keyData = GetKeyData(process, "姓名");
			// The employee found here supplies the ID used by every pending-row delete below and
			// the name and code written to the log.
			Employee employee = ExistingEmployee(data.GetID(keyData));
			string desp = data.GetString(GetKeyData(process,"备注"));
			Kingdee.K3.HR.Common.Log.LogProxy.Info("HRC00022", string.Format("{0}：{1}({2})", HRResource.GetResource("辞职：", "009019031884"), employee.Name, employee.Code));
					
			// The same value is stored in FSourceType and decides whether UpdateEmpContInfo runs
			// at the end (only for LZYY).
			int sourceType = GetSourceType(data);

			// These four deletes remove only the employee's rows that are still pending
			// (IsValidStatus = 0) in the resignation, dismissal, retirement and
			// stopped-social-insurance tables. After this step, the resignation row inserted below
			// is the employee's only pending row across those four tables.
			string delSQL = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
			DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除辞退
            delSQL = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除退休
            delSQL = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除停发社保
            delSQL = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
			
			// The column list names 28 columns but the statement has 27 ? markers, because
			// IsValidStatus is the literal 0; every new row starts pending until SaveWithTrans
			// sets it to 1. Values bind to the markers by order, so a new column needs its
			// parameter at the matching position in the list below.
			string sql = @"
	                    INSERT INTO Wf_biz_DimissionInfo
                        (ID, EM_ID, EmployeeName, PositionID, PositionName, DepartmentID, DeptName, 
                        DimissionDate, Reason, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
	                    JobTitleID, JobTitle,JobTitleClassID, JobTitleClass,
	                    DimissionType, NoticeDate, ApplicationDate, ApproveDate, IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)      
	                    VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, 0,?,?,?,?,?)

					                    ";

			// Reassigned to the same name key as above, then read again for EM_ID and EmployeeName
			// in the insert.
			keyData = GetKeyData(process, "姓名");
			ProcessFormKeyData posKeyData = GetKeyData(process, "职位");
			ProcessFormKeyData deptKeyData = GetKeyData(process, "部门");
			ProcessFormKeyData outManageUnit = GetKeyData(process, "辞职后管理部门");
            // The job comes from the position chosen on the form, and a missing job is written as
            // Guid.Empty with a null name.
            Position position = Position.GetPosition(data.GetID(posKeyData));
            Job job = position.Job;
            // The job level comes from the employee's current work info, not from the chosen
            // position.
            JobLevel jobLevel = employee.WorkInfo.JobLevel;
            // 获取员工的主要职称类型，不用获取职位上的
            EmployeeSpeciality empJobTitleInfo = EmployeeSpeciality.GetEmployeeSpeciality(employee);
            Speciality jobTitleClassEntity = empJobTitleInfo == null ? null : empJobTitleInfo.Title;
            SpecialCategory jobTitleClass = jobTitleClassEntity == null ? null : jobTitleClassEntity.Category;


			ProcessFormKeyData typeKeyData = GetKeyData(process,"辞职类别");
			// The category's ID goes to typeid, and its display text goes to DimissionType.
			Guid typeid =data.GetID(typeKeyData);

			// Order of the values: row id, employee, name, position, department, parsed proposed
			// leave date, reason, instance id, then the job, job level, title and title class as
			// ID/name pairs (Guid.Empty and null when missing). These are followed by the type
			// text, the creation time twice (NoticeDate, ApplicationDate), the current time as
			// ApproveDate, the remarks, the management unit, the type id, the source type and
			// GetSynPaDate's result as FPAEffectiveDate.
			DbHelper.RunCommand(CommandType.Text, sql, 
				DbUtils.MakeGuidInParam("Id",id),
				DbUtils.MakeGuidInParam("EM_ID",data.GetID(keyData)),
				DbUtils.MakeNVarCharInParam("EmployeeName", data.GetString(keyData), 50),                      
                DbUtils.MakeGuidInParam("PositionID",data.GetID(posKeyData)),
				DbUtils.MakeNVarCharInParam("PositionName", data.GetString(posKeyData), 50),
				DbUtils.MakeGuidInParam("OrgUnitID",data.GetID(deptKeyData)),
                DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(deptKeyData), 50),
				DbUtils.MakeDateTimeInParam("DimissionDate", DateTime.Parse(data.GetString(GetKeyData(process, "拟离职日期")))),
				DbUtils.MakeGuidInParam("Reason", data.GetID(GetKeyData(process,"离职原因"))),
				DbUtils.MakeGuidInParam("ProcessInsID",processIns.Id),
                DbUtils.MakeGuidInParam("JobID", job==null? Guid.Empty :job.ID), 
				DbUtils.MakeNVarCharInParam("JobName", job==null? null : job.Name, 50), 
                DbUtils.MakeGuidInParam("JobLevelID", jobLevel == null ? Guid.Empty : jobLevel.ID),
				DbUtils.MakeNVarCharInParam("JobLevelName", jobLevel == null ? null : jobLevel.Name, 50), 
				DbUtils.MakeGuidInParam("JobTitleID",jobTitleClassEntity==null ? Guid.Empty :jobTitleClassEntity.ID),
				DbUtils.MakeNVarCharInParam("JobTitle", jobTitleClassEntity==null? null :jobTitleClassEntity.Name, 50),
				DbUtils.MakeGuidInParam("JobTitleClassID", jobTitleClass == null ? Guid.Empty : jobTitleClass.ID),
				DbUtils.MakeNVarCharInParam("JobTitleClass", jobTitleClass == null ? null : jobTitleClass.Name, 50),
				DbUtils.MakeNVarCharInParam("DimissionType",typeKeyData == null ? null : data.GetString(typeKeyData), 50),
				DbUtils.MakeDateTimeInParam("NoticeDate", processIns.CreationTime),
				DbUtils.MakeDateTimeInParam("ApplicationDate", processIns.CreationTime),
				DbUtils.MakeDateTimeInParam("ApproveDate", DateTime.Now),
				DbUtils.MakeNVarCharInParam("Description",desp,2000),
				DbUtils.MakeGuidInParam("OutOfPositionManageUnitID",data.GetID(outManageUnit)),
				DbUtils.MakeGuidInParam("TypeID",typeid),
				DbUtils.MakeInt32InParam("",sourceType),
				DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟离职日期")));
            // For LZYY sources the contract-count owner info is updated here with false;
            // SaveWithTrans repeats the call with true when the job runs.
            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                UpdateEmpContInfo(data.GetID(posKeyData), employee.ID, false, "dimissionInNumberOwner", "dimissionOwner");
            }
		}
        //暂存
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Draft save: writes the same pending row shape under pId but schedules no job,
            // deletes none of the employee's other pending rows, and stores an empty Description.
            DeleteBusinissData(processIns.Id);
            //判断辞退是调职工作流还是离职工作流
            int sourceType = GetSourceType(data);
            string sql = @"
	                    INSERT INTO Wf_biz_DimissionInfo
                        (ID, EM_ID, EmployeeName, PositionID, PositionName, DepartmentID, DeptName, 
                        DimissionDate,Reason, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
	                    JobTitleID, JobTitle,JobTitleClassID, JobTitleClass,
	                    DimissionType, NoticeDate, ApplicationDate, ApproveDate, IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)      
	                    VALUES (?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, 0,?,?,?,?,?)";

            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "姓名");
            ProcessFormKeyData posKeyData = GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData deptKeyData = GetKeyData(processIns.ProcessId, "部门");
            ProcessFormKeyData outManageUnit = GetKeyData(processIns.ProcessId, "辞职后管理部门");
            // Checked before the insert, so a form without the management-unit key stops with a
            // localized message.
            if (outManageUnit == null)
            {
                throw new Exception(HRResource.GetResource("辞职后管理部门没有设置，请查实！", "009004025652"));
            }
            Position position = Position.GetPosition(data.GetID(posKeyData));
            Job job = position.Job;
            Guid employeeID = data.GetID(keyData);
            Employee employee = Employee.GetEmployee(employeeID);
            // A missing employee stops the draft with a message that includes the GUID that was
            // looked up.
            if (employee == null)
            {
                throw new Exception(string.Format(HRResource.GetResource("Guid为[{0}]的职员不存在，可能已被删除！", "009004053954"), employeeID.ToString()));
            }
            JobLevel jobLevel = employee.WorkInfo.JobLevel;
            // 获取员工的主要职称类型，不用获取职位上的
            EmployeeSpeciality empJobTitleInfo = EmployeeSpeciality.GetEmployeeSpeciality(employee);
            Speciality jobTitleClassEntity = empJobTitleInfo == null ? null : empJobTitleInfo.Title;
            SpecialCategory jobTitleClass = jobTitleClassEntity == null ? null : jobTitleClassEntity.Category;
            ProcessFormKeyData dimissionType = GetKeyData(processIns.ProcessId, "辞职类别");

            // These values are cached here and in the pId overload of Handle; the other overloads
            // do not set them.
            m_employeeName = data.GetString(keyData);
            m_employeeUnitName = data.GetString(deptKeyData);
            m_employeePositionName = data.GetString(posKeyData);

            // Values follow the column order of the SQL above and are identical to Handle's,
            // except that the row ID is pId and Description is always an empty string.
            DbHelper.RunCommand(CommandType.Text, sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(posKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(posKeyData), 50),
                DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(deptKeyData)),
                DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(deptKeyData), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟离职日期")))),
                DbUtils.MakeGuidInParam("VacationType", data.GetID(GetKeyData(processIns.ProcessId, "离职原因"))),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobLevel == null ? Guid.Empty : jobLevel.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobLevel == null ? null : jobLevel.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClassEntity == null ? Guid.Empty : jobTitleClassEntity.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClassEntity == null ? null : jobTitleClassEntity.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClass == null ? Guid.Empty : jobTitleClass.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClass == null ? null : jobTitleClass.Name, 50),
                DbUtils.MakeNVarCharInParam("EmplyeeName", dimissionType == null ? null : data.GetString(dimissionType), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
                DbUtils.MakeNVarCharInParam("Description", "", 2000),
                DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outManageUnit)),
                DbUtils.MakeGuidInParam("", data.GetID(dimissionType)),
                DbUtils.MakeInt32InParam("", sourceType),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟离职日期")));

            // Stores the form's user-defined fields under the row id pId once the row exists.
            SaveUserField(pId, processIns.ProcessId, data);
        }
        
        /// <summary>
        /// Follows the same steps as the completion path, but the row and the job use pId instead
        /// of the instance id. It also saves user fields, saves referenced-employee info and links
        /// pay-item temp data from a batch. DeleteBusinissData still receives the instance id.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // 添加定时作业
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns, pId));

            DeleteBusinissData(processIns.Id); // 删除与该流程实例相关的其它业务表数据

            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "姓名");
            // The employee is resolved before the log and deletes; the employee's ID keys every
            // delete, SaveRefEmpInfo and UpdateEmpContInfo.
            Employee employee = ExistingEmployee(data.GetID(keyData));
            Kingdee.K3.HR.Common.Log.LogProxy.Info("HRC00022", string.Format("{0}：{1}({2})", HRResource.GetResource("辞职：", "009019031884"), employee.Name, employee.Code));
            string desp = data.GetString(GetKeyData(processIns.ProcessId, "备注"));

            int sourceType = GetSourceType(data);

            // Same four pending-row deletes as the completion path, scoped to this employee and to
            // IsValidStatus 0.
            string delSQL = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除辞退
            delSQL = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));

            //删除退休
            delSQL = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除停发社保
            delSQL = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));

            string sql = @"
	                    INSERT INTO Wf_biz_DimissionInfo
                        (ID, EM_ID, EmployeeName, PositionID, PositionName, DepartmentID, DeptName, 
                        DimissionDate, Reason, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
	                    JobTitleID, JobTitle,JobTitleClassID, JobTitleClass,
	                    DimissionType, NoticeDate, ApplicationDate, ApproveDate, IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)      
	                    VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, 0,?,?,?,?,?)

					                    ";

            keyData = GetKeyData(processIns.ProcessId, "姓名");
            ProcessFormKeyData posKeyData = GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData deptKeyData = GetKeyData(processIns.ProcessId, "部门");
            m_employeeName = data.GetString(keyData);
            m_employeeUnitName = data.GetString(deptKeyData);
            m_employeePositionName = data.GetString(posKeyData);
            ProcessFormKeyData outManageUnit = GetKeyData(processIns.ProcessId, "辞职后管理部门");
            Position position = Position.GetPosition(data.GetID(posKeyData));
            Job job = position.Job;
            JobLevel jobLevel = employee.WorkInfo.JobLevel;
            // 获取员工的主要职称类型，不用获取职位上的
            EmployeeSpeciality empJobTitleInfo = EmployeeSpeciality.GetEmployeeSpeciality(employee);
            Speciality jobTitleClassEntity = empJobTitleInfo == null ? null : empJobTitleInfo.Title;
            SpecialCategory jobTitleClass = jobTitleClassEntity == null ? null : jobTitleClassEntity.Category;

            ProcessFormKeyData dimissionType = GetKeyData(processIns.ProcessId, "辞职类别");

            // Same value order as the completion path, but pId is used as the row ID.
            DbHelper.RunCommand(CommandType.Text, sql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(posKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(posKeyData), 50),
                DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(deptKeyData)),
                DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(deptKeyData), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟离职日期")))),
                DbUtils.MakeGuidInParam("VacationType", data.GetID(GetKeyData(processIns.ProcessId, "离职原因"))),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobLevel == null ? Guid.Empty : jobLevel.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobLevel == null ? null : jobLevel.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClassEntity == null ? Guid.Empty : jobTitleClassEntity.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClassEntity == null ? null : jobTitleClassEntity.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClass == null ? Guid.Empty : jobTitleClass.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClass == null ? null : jobTitleClass.Name, 50),
                DbUtils.MakeNVarCharInParam("EmplyeeName", dimissionType == null ? null : data.GetString(dimissionType), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
                DbUtils.MakeNVarCharInParam("Description", desp, 2000),
                DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outManageUnit)),
                DbUtils.MakeGuidInParam("", data.GetID(dimissionType)),
                DbUtils.MakeInt32InParam("", sourceType),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟离职日期")));

            SaveUserField(pId, processIns.ProcessId, data);
            // Saves related employee info keyed by employee, process and instance, after the user
            // fields for pId.
            SaveRefEmpInfo(employee.ID, processIns.ProcessId, processIns.Id, data);

            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                UpdateEmpContInfo(data.GetID(posKeyData), employee.ID, false, "dimissionInNumberOwner", "dimissionOwner");
            }


            // Same employee GUID as EM_ID; pay items are linked for this employee only.
            Guid paId = data.GetID(keyData);
            // The batch id comes from the form's temp values. UpdatePaItemInfo runs only when the
            // batch value is present, non-empty and not Guid.Empty's text, and any other text must
            // parse as a Guid or new Guid throws.
            string strPaPatch = data.GetTempValue("批次");
            if (strPaPatch != null && strPaPatch != "" && strPaPatch != Guid.Empty.ToString())
            {
                UpdatePaItemInfo(paId, new Guid(strPaPatch), pId);
            }

        }


        #region 调库
        /// <summary>
        /// Handles the instance on behalf of a named account. The steps match the completion path,
        /// except that keys resolve by ProcessId and the job's operator comes from
        /// GUIUser(userAccount) rather than the web session's current user. The instance id is the
        /// row ID.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            Guid id = processIns.Id;
            // 添加定时作业
            SimpleSchedulerService.Instance.AddJob(GetJobEntry(processIns,userAccount, id));

            DeleteBusinissData(id); // 删除与该流程实例id相关的其它业务表数据

            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "姓名");
            Employee employee = ExistingEmployee(data.GetID(keyData));
            Kingdee.K3.HR.Common.Log.LogProxy.Info("HRC00022", string.Format("{0}：{1}({2})", HRResource.GetResource("辞职：", "009019031884"), employee.Name, employee.Code));
            string desp = data.GetString(GetKeyData(processIns.ProcessId, "备注"));

            int sourceType = GetSourceType(data);

            string delSQL = " Delete from Wf_biz_DimissionInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除辞退
            delSQL = " Delete from Wf_biz_FireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除退休
            delSQL = " Delete from Wf_biz_RetireInfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));
            //删除停发社保
            delSQL = " Delete from wf_biz_inunactivatedserviceinfo where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(delSQL, DbUtils.MakeGuidInParam(string.Empty, employee.ID));

            string sql = @"
	                    INSERT INTO Wf_biz_DimissionInfo
                        (ID, EM_ID, EmployeeName, PositionID, PositionName, DepartmentID, DeptName, 
                        DimissionDate, Reason, ProcessInsID, JobID, JobName, JobLevelID, JobLevelName, 
	                    JobTitleID, JobTitle,JobTitleClassID, JobTitleClass,
	                    DimissionType, NoticeDate, ApplicationDate, ApproveDate, IsValidStatus,Description,OutOfPositionManageUnitID,typeid,FSourceType,FPAEffectiveDate)      
	                    VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, 0,?,?,?,?,?)

					                    ";

            keyData = GetKeyData(processIns.ProcessId, "姓名");
            ProcessFormKeyData posKeyData = GetKeyData(processIns.ProcessId, "职位");
            ProcessFormKeyData deptKeyData = GetKeyData(processIns.ProcessId, "部门");
            ProcessFormKeyData outManageUnit = GetKeyData(processIns.ProcessId, "辞职后管理部门");
            Position position = Position.GetPosition(data.GetID(posKeyData));
            Job job = position.Job;
            JobLevel jobLevel = employee.WorkInfo.JobLevel;
            // 获取员工的主要职称类型，不用获取职位上的
            EmployeeSpeciality empJobTitleInfo = EmployeeSpeciality.GetEmployeeSpeciality(employee);
            Speciality jobTitleClassEntity = empJobTitleInfo == null ? null : empJobTitleInfo.Title;
            SpecialCategory jobTitleClass = jobTitleClassEntity == null ? null : jobTitleClassEntity.Category;
            ProcessFormKeyData dimissionType = GetKeyData(processIns.ProcessId, "辞职类别");

            // Same value order as the completion path; id here is the instance id.
            DbHelper.RunCommand(CommandType.Text, sql,
                DbUtils.MakeGuidInParam("Id", id),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(posKeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(posKeyData), 50),
                DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(deptKeyData)),
                DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(deptKeyData), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟离职日期")))),
                DbUtils.MakeGuidInParam("VacationType", data.GetID(GetKeyData(processIns.ProcessId, "离职原因"))),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeGuidInParam("JobID", job == null ? Guid.Empty : job.ID),
                DbUtils.MakeNVarCharInParam("JobName", job == null ? null : job.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobLevel == null ? Guid.Empty : jobLevel.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobLevel == null ? null : jobLevel.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClassEntity == null ? Guid.Empty : jobTitleClassEntity.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClassEntity == null ? null : jobTitleClassEntity.Name, 50),
                DbUtils.MakeGuidInParam("JobID", jobTitleClass == null ? Guid.Empty : jobTitleClass.ID),
                DbUtils.MakeNVarCharInParam("JobName", jobTitleClass == null ? null : jobTitleClass.Name, 50),
                DbUtils.MakeNVarCharInParam("EmplyeeName", dimissionType == null ? null : data.GetString(dimissionType), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now),
                DbUtils.MakeNVarCharInParam("Description", desp, 2000),
                DbUtils.MakeGuidInParam("OutOfPositionManageUnitID", data.GetID(outManageUnit)),
                DbUtils.MakeGuidInParam("", data.GetID(dimissionType)),
                DbUtils.MakeInt32InParam("", sourceType),
                DbUtils.MakeDateTimeInParam("FPAEffectiveDate", GetSynPaDate(processIns.ProcessId, data, "拟离职日期")));
            // For LZYY sources, the contract-count update runs at submission with false, as in the
            // other overloads.
            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                UpdateEmpContInfo(data.GetID(posKeyData), employee.ID, false, "dimissionInNumberOwner", "dimissionOwner");
            }
        }
        #endregion

        /// <summary>
        /// 保存之前从流程中获取员工所对应的信息
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">流程数据</param>
        /// <param name="empName">员工姓名</param>
        /// <param name="empPosition">员工职位</param>
        /// <param name="empUnitName">员工部门</param>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data,
            out string empName, out string empUnitName, out string empPosition)
        {
            // The outputs start empty so each is set even if a lookup throws. The empty catch
            // keeps whatever was read before the failure: if the department lookup throws, the
            // name stays set while the department and position stay empty.
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "姓名"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "部门"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "职位"));
            }
            catch
            {
            }
        }
        #region 工作流处理器接口实现
        /// <summary>
        /// 处理前检查
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        /// <remarks>
        /// 检查"拟离职日期"是否已输入
        /// </remarks>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // An empty or missing proposed leave date is rejected before any parsing. The sync
            // date is compared only when the form has that key and it holds text, and equality
            // passes because the test is strictly less-than: a sync date one day before the leave
            // date is rejected, and the same day is accepted. A parse failure of either date goes
            // to the catch and returns the format message.
            string applyDate = data.GetString(GetKeyData(processId, "拟离职日期"));
            if (applyDate == null || applyDate == System.String.Empty)
            {
                message = HRResource.GetResource("拟离职日期必须必须填写！", "009004025638");
                return false;
            }
            // 校验同步调整日期，需要大于等于拟离职日期
            try
            {
                DateTime DimissionDate = DateTime.Parse(data.GetString(GetKeyData(processId, "拟离职日期")));
                DateTime intervalDate;
                // 同步工资的生效日期
                ProcessFormKeyData synKey = GetKeyData(processId, "同步工资生效日期");
                if (synKey != null)
                {
                    string strSynDate = data.GetString(synKey);
                    // 存在同步工资生效日期才比较同步日期是否大于拟离职日期，否则同步日期以默认拟离职日期同步
                    if(!string.IsNullOrEmpty(strSynDate)){
                        intervalDate = DateTime.Parse(strSynDate);
                        // 当同步工资生效时间小于辞退生效时间时，保存时报错
                        if (intervalDate < DimissionDate)
                        {
                            message = HRResource.GetResource("同步工资生效日期必须大于等于拟离职日期！", "009004052481");
                            return false;
                        }

                    }
                }
            }
            catch (Exception)
            {
                message = HRResource.GetResource("拟离职日期或同步工资生效日期必须输入时间格式！ 如:2002-12-26", "009004052483");
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// 取流程对应的员工
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // The employee GUID comes from the name field, the same field that Handle writes to
            // EM_ID.
            return data.GetID(GetKeyData(processID, "姓名"));
        }

        /// <summary>
        /// 实例化时检查
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="activityInst"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override bool CheckBeforeActivityInsTrans(ProcessInstance processIns, ActivityInstance activityInst, IProcessData data, out string message)
        {
            // Only keys defined on this activity are checked. A null date is skipped, but an empty
            // string fails TryParse and is rejected with the format message; base checks then run
            // only if every date parsed.
            ArrayList formItemList = ProcessFormKeyData.List(activityInst.Definition);
            foreach(ProcessFormKeyData keyData in formItemList)
            {
                if(keyData.Name == "拟离职日期")
                {
                    string applyDate = data.GetString(keyData);
                    if (applyDate != null)
                    {
                        DateTime appDate;
                        if (!DateTime.TryParse(applyDate, out appDate))
                        {
                            message = HRResource.GetResource("拟离职日期或同步工资生效日期必须输入时间格式！ 如:2002-12-26", "009004052483");
                            return false;
                        }
                    }
                }
            }
            return base.CheckBeforeActivityInsTrans(processIns, activityInst, data, out message);
        }
        
        /// <summary>
        /// 取流程中关联的业务对象
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        public override User GetBizObject(ProcessInstance processIns)
        {
            // The business object is the user bound to the name field.
            return GetBizObject(processIns, "姓名");
        }

        /// <summary>
        /// 取流程后续动作
        /// </summary>
        /// <param name="processIns"></param>
        /// <returns></returns>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            // The approval task subject joins a localized prefix, the employee name and a
            // localized suffix; base processing runs after the task is sent.
            SendTask(processIns, HRResource.GetResource("请审批  ", "009004025641")+GetBizObjectName(processIns)+HRResource.GetResource(" 的离职申请！", "009004025642"), 
                HRResource.GetResource("离职申请！", "009004025643"), HRResource.GetResource("查看审批", "009004025644")); 
            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            // When the instance is sent back, the reply subject and a body built from
            // GetMessageFrame with the restart link go out under Conditions.NoAgree.
            string subject = HRResource.GetResource("答复: 请审批 ", "009004025645")+GetBizObjectName(processIns)+HRResource.GetResource(" 的离职申请！", "009004025642");
            string body = string.Format(GetMessageFrame(),
                GetBizObjectName(processIns) + HRResource.GetResource("的离职申请被打回", "009004025648"),
                GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));
            SendMessage(processIns, subject, body, Conditions.NoAgree, default(Conditions));
        }

        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            // The approval notice under Conditions.Agree goes out first; Handle then writes the
            // pending row and queues the job from the instance's own process data.
            string subject =  GetBizObjectName(processIns) + HRResource.GetResource(" 的离职申请已经被批准！", "009004025649");
            string body = MakeMessageBody(processIns.StartActivityInstance, GetBizObjectName(processIns) + HRResource.GetResource(" 的离职申请已经被批准！", "009004025649"), HRResource.GetResource("查看结果", "009004025651"));
            SendMessage(processIns, subject, body, Conditions.Agree, default(Conditions));
            Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// 活动实例化完成后
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns,ActivityInstance from)
        {
            // Each activity transition sends the same approval task as instance creation.
            SendTask(processIns, HRResource.GetResource("请审批  ", "009004025641")+GetBizObjectName(processIns)+HRResource.GetResource(" 的离职申请！", "009004025642"), 
                HRResource.GetResource("离职申请！", "009004025643"), HRResource.GetResource("查看审批", "009004025644")); 
        }

        #endregion

        #region IScheduledJob 接口实现
        /// <summary>
        /// 执行离职业务处理
        /// </summary>
        /// <param name="job">作业描述信息实体</param>
        /// <remarks>
        /// 支持事务
        /// </remarks>
        public void Execute(JobEntry job)
        {
            // The JobEntry is passed as the single parameter through RunInTransaction to
            // SaveWithTrans; the transaction object is disposed once Run returns.
            RunInTransaction trans = new RunInTransaction();
            RunInTransactionWithParamsDelegate deleg = new RunInTransactionWithParamsDelegate(this.SaveWithTrans);
            trans.Run(deleg, job);
            trans.Dispose();
        }

        /// <summary>
        /// 执行离职业务处理with Trans
        /// </summary>
        /// <param name="paramsList">参数数组</param>
        /// <remarks>
        /// 支持事务
        /// </remarks>
        private void SaveWithTrans(params object[] paramsList)
        {
            // Layout of the argument string written by MakeJobEntryArgs: 0 employee, 1 operator, 2
            // management unit, 3 row id, 4 position, 5 empty reason slot, 6 proposed leave date, 7
            // language, 8 salary-sync date.
            JobEntry job = (JobEntry)paramsList[0];

            // SetDimission takes a list, and this one holds only the employee id as a string.
            ArrayList employees = new ArrayList(1);  // 与该职员相关的所有职员ID
            employees.Add(GetStringFromArgs(job.ArgsString, "ToDEleted"));

            // The source type is read from the stored Dimission row, not from the form, and
            // decides which LZYY-only steps below run.
            int sourceType = (new Dimission(new Guid(GetStringFromArgs(job.ArgsString, "id")))).SourceType;
            EmployeeRecorder employeeRecord = new EmployeeRecorder();
            Guid operatorId = new Guid(GetStringFromArgs(job.ArgsString, "操作人"));
            employeeRecord.OperatorID = operatorId;
            employeeRecord.CurrentLanguage = GetStringFromArgs(job.ArgsString,"#");
            Guid employeeId = new Guid(GetStringFromArgs(job.ArgsString, "ToDEleted"));
            Employee employee = Employee.GetEmployee(employeeId);
            // The date argument is returned only when there are at least eight fields. Shorter
            // strings give "", so the job's start time stays as both the entry time and the leave
            // time.
            DateTime enterTime = job.StartAtTime; // 缺省是启动时间
            string DimoissionDate = GetStringFromArgs(job.ArgsString, "拟离职日期");
            if ((DimoissionDate != "") && (DimoissionDate != null))
                enterTime =DateTime.Parse(DimoissionDate);
            DateTime leftTime = enterTime;
            Position position;
            // LZYY only: records leaving the company against the position from the arguments, with
            // reason text localized in the job's language; employeeRecord.Record writes it further
            // down.
            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                position = Position.GetPosition(new Guid(GetStringFromArgs(job.ArgsString, "职位")));
                employeeRecord.OuterCompany(employee, position, leftTime, HRResource.GetResource("辞职", "009004025653", GetStringFromArgs(job.ArgsString,"#")));
            }
            Employee.SetDimission(employees, enterTime);
            // 离职作业实例变为生效
            string sql = " Update Wf_biz_DimissionInfo set IsValidStatus = 1 where EM_ID =? and IsValidStatus = 0";
            DbHelper.RunCommand(sql,DbUtils.MakeGuidInParam(string.Empty,employee.ID));
            // 存储定岗变动历史
           DbHelper.RunStoredProcedure("SP_HR_InPositionhistoryInfo",
                DbUtils.MakeInt32InParam("@OptType", (int)EmployeeOptType.OptTypeDimission),
                DbUtils.MakeGuidInParam("@EmpID", employee.ID),
                DbUtils.MakeDateTimeInParam("@AppDate", leftTime),
                DbUtils.MakeGuidInParam("@EnterType", Guid.Empty));
            // 删除相应权限
            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                employeeRecord.Record();
                TableRight.DeleteTableRightOfEmployee(employee.ID);
                FieldRight.DeleteFieldRightOfEmployee(employee.ID);
                // 记录薪资等级的停止情形
                JobLevelRecorder rr = new JobLevelRecorder();
                rr.OperatorID = operatorId;
                string stopJoblevelCase = HRResource.GetResource("辞职", "009004025653", GetStringFromArgs(job.ArgsString,"#"));
                rr.StopJobLevel(employee, stopJoblevelCase, leftTime);
                rr.Record();
            }
            // 暂时反更新职员的入司日期
            EmployeeWorkInfo.SetIndueDateToNullWhenIsProbation(employee.ID);

            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                UpdateEmpContInfo(new Guid(GetStringFromArgs(job.ArgsString, "职位")), employee.ID, true, "dimissionInNumberOwner", "dimissionOwner");
            }

            // Runs for every source type: sets the post-resignation management unit with the
            // Dimission type, keyed by the row id.
            SetOutOfPositionManageUnit(employee.ID, new Guid(GetStringFromArgs(job.ArgsString, "辞职后管理部门")), OutOfPositionType.Dimission, new Guid(GetStringFromArgs(job.ArgsString, "id")));

            // 辞职时将兼岗置为不生效
            string language = GetStringFromArgs(job.ArgsString, "#");
            if (sourceType == (int)DiamissionSourceType.LZYY)
            {
                // LZYY only: ends part-time posts at the leave time, then saves the history entry
                // and records the employee in it.
                PositionParttime PositionParttimeDim = new PositionParttime();
                PositionParttimeDim.EndPartTimeInfo(employee.ID, leftTime, HRResource.GetResource("辞职", "009004025653", language), operatorId);
                // 记录入离职台帐历史记录
                HistoryControl historyControl = new HistoryControl(HistoryControl.DimissionType, employeeId,  employeeId);
                historyControl.Save();
                // The history record uses the ID-card number and falls back to the passport when
                // that number is null or empty.
                string identity = employee.IDCardID;
                if (identity == null || identity.Length == 0)
                    identity = employee.Passport;
                historyControl.RecordEmp(employeeId, identity, HistoryControl.DimissionType, operatorId);
            }
            
            // 同步工资
            SalarySyncJob syncJob = new SalarySyncJob();
            syncJob.AffairID = new Guid(GetStringFromArgs(job.ArgsString, "id"));
            syncJob.SynObjID = employee.ID;
            syncJob.Language = language;
            syncJob.OpType = AffairOperationType.SalaryDimission;
            string syncDateStr = GetStringFromArgs(job.ArgsString, "同步工资生效日期");
            DateTime syncDate = enterTime;
            if (!string.IsNullOrEmpty(syncDateStr))
            {
                syncDate = DateTime.Parse(syncDateStr);
            }
            syncJob.StartTime = syncDate;
            syncJob.SyncType = SalarySyncType.Discharge;
            SynchronizeSalaryAffair synAff = new SynchronizeSalaryAffair();
            synAff.AddSalaryJobAfterAffair(syncJob);
        }

        /// <summary>
        /// The job start is the parsed proposed leave date, read from the instance's ProcessData
        /// rather than the data passed to Handle; unparseable text throws FormatException.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid id)
        {
            IProcessData data = processIns.ProcessData;
            DateTime appTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "拟离职日期")));
            return new JobEntry(appTime, this.GetType(), MakeJobEntryArgs(data, processIns.ProcessId,id));
        }

        /// <summary>
        /// Same as the overload above, but the operator in the arguments comes from the given
        /// account.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount,Guid id)
        {
            IProcessData data = processIns.ProcessData;
            DateTime appTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "拟离职日期")));
            return new JobEntry(appTime, this.GetType(), MakeJobEntryArgs(data, processIns.ProcessId, userAccount, id));
        }

        /// <summary>
        /// Field order must match the indexes in GetStringFromArgs; index 5 is always empty and the
        /// sync date is formatted as yyyy-MM-dd. Fields are joined with plain commas, so a value
        /// containing a comma would shift every later index.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processid, string userAccount, Guid id)
        {
            return data.GetID(ProcessFormKeyData.GetInstance(processid, "姓名")).ToString() + "," +
                GUIUser(userAccount).ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processid, "辞职后管理部门")).ToString() + "," +
                id.ToString() + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processid, "职位")).ToString() + "," +
                string.Empty + "," +
                data.GetString(ProcessFormKeyData.GetInstance(processid, "拟离职日期")) + "," +
                CurrentLanguage + "," + GetSynPaDate(processid, data, "拟离职日期").ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Same nine-field layout; keys resolve through the Process definition and the operator is
        /// the current web user.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Process process, Guid id)
        {
            return data.GetID(ProcessFormKeyData.GetInstance(process, "姓名")).ToString() + "," +
                CurrentUser.ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(process, "辞职后管理部门")).ToString() + "," +
                id.ToString() + "," +
                data.GetID(ProcessFormKeyData.GetInstance(process, "职位")).ToString() + "," +
                string.Empty + "," +
                data.GetString(ProcessFormKeyData.GetInstance(process, "拟离职日期")) + "," +
                CurrentLanguage + "," + GetSynPaDate(process.Id, data, "拟离职日期").ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Same nine-field layout as the account overload, but index 1 is CurrentUser's ID from the
        /// web session.
        /// </summary>
        private string MakeJobEntryArgs(IProcessData data, Guid processId, Guid id)
        {
            return data.GetID(ProcessFormKeyData.GetInstance(processId, "姓名")).ToString() + "," +
                CurrentUser.ID + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processId, "辞职后管理部门")).ToString() + "," +
                id.ToString() + "," +
                data.GetID(ProcessFormKeyData.GetInstance(processId, "职位")).ToString() + "," +
                string.Empty + "," +
                data.GetString(ProcessFormKeyData.GetInstance(processId, "拟离职日期")) + "," +
                CurrentLanguage + "," + GetSynPaDate(processId, data, "拟离职日期").ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Maps an argument name to its index after splitting on commas; names not listed return
        /// "", and optional fields return "" when the string is too short. For example,
        /// "E,U,M,I,P,,D,en,S" splits into 9 parts, so "#" returns "en" and "同步工资生效日期" returns "S".
        /// </summary>
        private string GetStringFromArgs(string argsString, string argName)
        {
            string[] strings = argsString.Split(',');
            switch (argName)
            {
                case "ToDEleted":
                    return strings[0];
                case "操作人":
                    return strings[1];
                case "辞职后管理部门":
                    return strings[2];
                case "id":
                    return strings[3];
                case "职位":
                    return strings[4];
                case "离职原因":
                    // Index 5 needs at least six fields; MakeJobEntryArgs always writes it empty.
                    if (strings.Length >= 6)
                        return strings[5];
                    else 
                        break;
                case "拟离职日期":
                    // At least eight fields are required even though the date is at index 6, so a
                    // seven-field string returns "" here.
                    if (strings.Length >= 8)
                        return strings[6];
                    else 
                        break;
                // Language lookup: index 7 when there are eight or more fields, index 6 when there
                // are exactly seven, and "zh-chs" when the chosen field is empty or the string is
                // shorter.
                case "#":
                    if (strings.Length >= 8)
                    {
                        if (strings[7] == null || strings[7] == "")
                            return "zh-chs";
                        else
                            return strings[7];
                    }
                    else if (strings.Length >= 7)
                    {
                        if (strings[6] == null || strings[6] == "")
                            return "zh-chs";
                        else
                            return strings[6];
                    }
                    else { return "zh-chs"; }
                case "同步工资生效日期":
                    // The ninth field is optional; shorter strings fall through to "", which makes
                    // SaveWithTrans use enterTime.
                    if (strings.Length >= 9)
                        return strings[8];
                    else
                        break;
                default:
                    return "";
            }
            return "";
        }

        private User CurrentUser
        { 
            get 
            {
                // Resolves the user from the web session's current name, returning null when there
                // is no name.
                string userName = WebUtils.GetCurrentUserName();
                return (userName == null) ? null : User.GetUser(userName);
            }
        }

        #endregion

        #region bug明细表AAA

        /// <summary>
        /// Remarks and the salary-sync date are optional form keys; every other key counts as
        /// needed.
        /// </summary>
        public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            switch (keyData.Name)
            { 
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule as the Process overload, without the process.
        /// </summary>
        public override bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            switch (keyData.Name)
            {
                case "备注":
                    return false;
                case "同步工资生效日期":
                    return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 将临时表中该批次该员工的项目数据关联到业务
        /// </summary>
        /// <param name="emid">员工ID</param>
        /// <param name="patchID">批次ID</param>
        /// <param name="affairID">业务ID</param>
        private void UpdatePaItemInfo(Guid emid, Guid patchID, Guid affairID)
        {
            // Stamps the affair id onto the temp pay-item rows that match both the batch and the
            // employee; rows from other batches or employees are left alone.
            string sql = "Update HR_PA_ItemTempData SET FAffairID=? Where FBatchID=? And EM_ID=?";
            DbHelper.RunCommand(sql,
                DbUtils.MakeGuidInParam("FAffairID", affairID),
                DbUtils.MakeGuidInParam("FBatchID", patchID),
                DbUtils.MakeGuidInParam("EM_ID", emid));
        }

    }
}
