/*
 * Records a leave-confirmation request that moves through a workflow, and applies its effect on
 * leave data. Each write path first deletes the business data kept for the process instance. It
 * then inserts a Wf_biz_ConfirmVacationInfo row built from form fields looked up by their labels:
 * name, position, department, leave type, start, end and length. The Handle overloads also copy
 * the leave type's ID onto that row, subtract the length from the employee's matching limited
 * quota, and point the original Wf_biz_VacationInfo record at the new row. DoCheckData validates
 * the form before this happens, the DoAfter hooks send tasks and notices, and the static
 * GetAnnualVacationList overloads list leave records filtered by unit code prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem;
using Kingdee.ERP.HRMS.BusinessFacade.SysMgr;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// Workflow business handler; DeleteBusinissData, GetKeyData, SaveUserField, SendTask and the
	/// m_ fields used here are not declared in this class, so they come from DefaultHandler.
	/// </summary>
	public class VocationConfirmHandler : DefaultHandler
	{
        /// <summary>
        /// Fixed value reported by Index; being static, every instance of the handler reports the
        /// same number.
        /// </summary>
        private static readonly int INDEX = 7;
        /// <summary>
        /// Localized key under which the process data keeps the ID of the leave record being
        /// confirmed; the Handle overloads read it with GetTempValue and use it to link that record
        /// to the new row.
        /// </summary>
        public static string VacationInfoIDName = HRResource.GetResource("请假记录ID", "009004025898");

        #region 构造函数
        /// <summary>
        /// Constructor is protected internal, so code outside the assembly and its subclasses
        /// obtains instances through NewInstance.
        /// </summary>
        protected internal VocationConfirmHandler()
		{
		}
        #endregion

        #region 属性
        #region NewInstance
		/// <summary>
		/// Builds a new handler on every read rather than returning this instance.
		/// </summary>
		public override IBizInfoHandler NewInstance
		{
			get
			{
				return new VocationConfirmHandler();
			}
        } 
        #endregion
        #region Index
		public override int Index
		{
			get
			{
				return INDEX;
			}
        } 
        #endregion
        #region Name
		public override string Name
		{
			get
			{
                return HRResource.GetResource("销假业务处理", "009004025899");
			}
        } 
        #endregion
        #region TableName
        /// <summary>
        /// Table receiving one business row per save; every insert below targets it.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "Wf_biz_ConfirmVacationInfo";
            }
        }
        #endregion
        #endregion

        #region 系统方法

        #region TempSaveData
        /// <summary>
        /// 记录流程中临时数据到业务处理表
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="pId">principle Key</param>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
		{
            // Clears business data already stored for this process instance, so repeated temporary
            // saves replace the earlier row instead of adding another.
            DeleteBusinissData(processIns.Id);

            // The fourteen placeholders are filled in the order the parameters are passed, which
            // matches the column list; ApplicationDate therefore receives the instance creation
            // time and ApproveDate the current time.
            string strSql =
				@"
			INSERT INTO Wf_biz_ConfirmVacationInfo
				(ID, EM_ID, EmplyeeName, PositionID, PositionName, OrgUnitID, OrgUnitName, 
				VacationType, BeginTime, EndTime, VacationInterval,ProcessInsID,
				ApplicationDate, ApproveDate)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?)
				";
            //姓名
            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "姓名");
            //职位
            ProcessFormKeyData potisionkeyData = GetKeyData(processIns.ProcessId, "职位");
            //部门
            ProcessFormKeyData unitKeyData = GetKeyData(processIns.ProcessId, "部门");

            // Copies name, department and position from the form into the inherited fields before
            // the insert, so they reflect this save.
            m_employeeName = data.GetString(keyData);
            m_employeeUnitName = data.GetString(unitKeyData);
            m_employeePositionName = data.GetString(potisionkeyData);

			// All arguments are evaluated before the command runs, so a missing or malformed start
			// time, end time or length makes DateTime.Parse or float.Parse throw and no row is
			// inserted.
			DbUtils.RunCommand(strSql, 
				DbUtils.MakeGuidInParam("Id", pId),
				DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData)),
				DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
				DbUtils.MakeGuidInParam("PositionID", data.GetID(potisionkeyData)),
				DbUtils.MakeNVarCharInParam("PositionName", data.GetString(potisionkeyData), 50),
				DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
				DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50),
				DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(processIns.ProcessId, "请假类型")), 50),
				DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假开始时间")))),
                DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假结束时间")))),
				DbUtils.MakeFloatInParam("VacationInterval", float.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假时间长度")))),
				DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
				DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
				);

            // Stores the process's user-defined form fields under the same key as the inserted
            // row.
            SaveUserField(pId, processIns.ProcessId, data);  
		}
        #endregion

        #region Handle
        /// <summary>
        /// 处理销假录入/新建
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="pId">业务表ID</param>
        /// <param name="data">流程数据</param>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
		{
            // Removes earlier business data for this process instance, such as a row written by
            // TempSaveData, before the final row is inserted.
            DeleteBusinissData(processIns.Id);

            Guid BusID = pId;
            string sqlSelect="";

            // The leave record ID comes from the session value VacationID when present, otherwise
            // from the process temp value; with neither, an ArgumentException is thrown before the
            // insert.
            if (HttpContext.Current.Session["VacationID"] == null)
            {
                sqlSelect =data.GetTempValue(VacationInfoIDName);
                if (sqlSelect == null || sqlSelect == "")
                {
                    throw new ArgumentException(HRResource.GetResource("此销假信息没有对应的请假记录信息!", "009004025900"));
                }
            }
            else
            {
                // The session value is cast to string, so anything else stored under VacationID
                // raises an InvalidCastException here.
                sqlSelect = (string)HttpContext.Current.Session["VacationID"];
            }

            string strSql =
				@"
INSERT INTO Wf_biz_ConfirmVacationInfo
      (ID, EM_ID, EmplyeeName, PositionID, PositionName, OrgUnitID, OrgUnitName, 
      VacationType, BeginTime, EndTime, VacationInterval,ProcessInsID,
	  ApplicationDate, ApproveDate)
VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?)
				";
            //姓名
            ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "姓名");
            //职位
            ProcessFormKeyData potisionkeyData = GetKeyData(processIns.ProcessId, "职位");
            //部门
            ProcessFormKeyData unitKeyData = GetKeyData(processIns.ProcessId, "部门");
            Guid employeeID = data.GetID(keyData);
            // Same column layout as TempSaveData, keyed by the passed pId; the employee ID read
            // above is reused later for SaveRefEmpInfo.
            DbUtils.RunCommand(strSql ,
				DbUtils.MakeGuidInParam("Id", BusID),
                DbUtils.MakeGuidInParam("EmplyeeID", employeeID),
				DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
				DbUtils.MakeGuidInParam("PositionID", data.GetID(potisionkeyData)),
				DbUtils.MakeNVarCharInParam("PositionName", data.GetString(potisionkeyData), 50),
				DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
				DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50),
				DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(processIns.ProcessId, "请假类型")), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假开始时间")))),
                DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假结束时间")))),
                DbUtils.MakeFloatInParam("VacationInterval", float.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假时间长度")))),
				DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
				DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
				);
            //假期类型ID赋给销假表
            string vacationTypeName =data.GetString(GetKeyData(processIns.ProcessId, "请假类型")).Trim();
            // Finds the leave type's ID by its trimmed name; the insert above stored the untrimmed
            // text, while this lookup and the quota query both use the trimmed one.
            strSql = "select VocationTypeID from HRMS_VocationTypes where Name=?";
            DataTable myTable;
            DbUtils.RunSelectCommand(strSql, out myTable, DbUtils.MakeNVarCharInParam("Name", vacationTypeName, 50));
            // Only the first match is used; with no match the row's VocationTypeID column is left
            // as the insert set it.
            if (myTable.Rows.Count > 0)
            {
                string vocationTypeID = myTable.Rows[0]["VocationTypeID"].ToString();
                string updateSql =
                "update Wf_biz_ConfirmVacationInfo Set VocationTypeID='" + vocationTypeID + "' where id='"
                    + BusID.ToString() + "'";
                DbUtils.RunCommand(updateSql);
            }

            // Re-reads the employee, dates and length because the quota query needs them as typed
            // values; the length is parsed as decimal here, while the insert stored it as float.
            Guid empID = data.GetID(keyData);
            DateTime vStartTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假开始时间")));
            DateTime vEndTime = DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假结束时间")));
            decimal vBalanceDay = decimal.Parse(data.GetString(GetKeyData(processIns.ProcessId, "请假时间长度")));
            // Selects quota rows of this employee for a limited leave type of the same name whose
            // period covers the whole leave, BeginDate on or before the start date and EndDate on
            // or after the end date, with both dates written as yyyy-MM-dd in invariant culture.
            strSql =
                @"select * from hrms_vocationtypequota a
	                         JOIN hrms_vocationtypes b on a.vocationtypeid = b.vocationtypeid and a.em_id ='" + empID.ToString() + @"'
                                where b.islimited=1 
                                AND a.BeginDate <='" + vStartTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + @"'                                 
                                AND a.EndDate >='" + vEndTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + @"'
                                AND b.Name=?";
            DbUtils.RunSelectCommand(strSql, out myTable, DbUtils.MakeNVarCharInParam("Name", vacationTypeName, 50));
            // Nothing is deducted when no quota covers the leave or the remaining days are null;
            // only the first matching row is changed.
            if (myTable.Rows.Count > 0)
            {
                string quotaId = myTable.Rows[0]["ID"].ToString();
                if (myTable.Rows[0]["VocationTypeRemainDays"] != DBNull.Value)
                {
                    decimal OldRemainDays = decimal.Parse(myTable.Rows[0]["VocationTypeRemainDays"].ToString());
                    // Worked example: 5 remaining days and a length of 1.5 store 3.5; nothing here
                    // stops the result going below zero, since DoCheckData is what rejects a
                    // length above the remaining days.
                    decimal NewRemainDays = OldRemainDays - vBalanceDay;
                    string updateSql =
                    "update hrms_vocationtypequota Set VocationTypeRemainDays=" + NewRemainDays.ToString() + " where id='"
                        + quotaId + "'";
                    DbUtils.RunCommand(updateSql);
                }
            }

			// Links the confirmed leave record to the new row by writing its ID into
			// ConfirmVacationID.
			strSql =
			@"
Update Wf_biz_VacationInfo
set ConfirmVacationID = ?
where ID = ?  ";

			// new Guid throws a FormatException if the stored leave record ID is not a GUID; by
			// then the insert and quota update have already run.
			DbUtils.RunCommand(strSql,  
				DbUtils.MakeGuidInParam("ConfirmVacationID",BusID),
                DbUtils.MakeGuidInParam("ID",new Guid(sqlSelect)));

            // Saves user fields and employee reference information after all table writes, keyed
            // by pId and the employee from the name field.
            SaveUserField(pId, processIns.ProcessId, data);
            SaveRefEmpInfo(employeeID, processIns.ProcessId, processIns.Id, data);   
        }
        #endregion

        #region Handle
        /// <summary>
        /// 流程审批完成后处理业务信息
        /// </summary>
        /// <param name="processIns">流程实例</param>
        /// <param name="data">流程数据</param>
        public override void Handle(ProcessInstance processIns, IProcessData data)
		{
            // Unlike the three-argument overload, the business row here is keyed by the process
            // instance ID itself.
            Guid pId = processIns.Id;
            DeleteBusinissData(pId);

            // Only the process temp value is consulted here; the session value used by the other
            // overload is not read.
            string sqlSelect = data.GetTempValue(VacationInfoIDName);

            if (sqlSelect == null || sqlSelect == string.Empty)
            {
                throw new ArgumentException(HRResource.GetResource("此销假信息没有对应的请假记录信息!", "009004025900"));
            }
            string strSql =
                @"
INSERT INTO Wf_biz_ConfirmVacationInfo
      (ID, EM_ID, EmplyeeName, PositionID, PositionName, OrgUnitID, OrgUnitName, 
      VacationType, BeginTime, EndTime, VacationInterval,ProcessInsID,
	  ApplicationDate, ApproveDate)
VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?)
				";
            // Form keys are resolved against the process definition object rather than the process
            // ID.
            Process process = processIns.Definition;
            //姓名
            ProcessFormKeyData keyData = GetKeyData(process, "姓名");
            //职位
            ProcessFormKeyData potisionkeyData = GetKeyData(process, "职位");
            //部门
            ProcessFormKeyData unitKeyData = GetKeyData(process, "部门");

            // Same fourteen values in column order as the other inserts, with the instance ID as
            // the row ID.
            DbUtils.RunCommand(strSql,
                DbUtils.MakeGuidInParam("Id", pId),
                DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(keyData)),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyData), 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(potisionkeyData)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(potisionkeyData), 50),
                DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitKeyData)),
                DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitKeyData), 50),
                DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(process, "请假类型")), 50),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(process, "请假开始时间")))),
                DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(GetKeyData(process, "请假结束时间")))),
                DbUtils.MakeFloatInParam("VacationInterval", float.Parse(data.GetString(GetKeyData(process, "请假时间长度")))),
                DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id),
                DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime),
                DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                );
            //假期类型ID赋给销假表
            string vacationTypeName = data.GetString(GetKeyData(process, "请假类型")).Trim();
            // Looks up the leave type ID by trimmed name and copies it onto the row, as in the
            // other Handle overload.
            strSql = "select VocationTypeID from HRMS_VocationTypes where Name=?";
            DataTable myTable;
            DbUtils.RunSelectCommand(strSql, out myTable, DbUtils.MakeNVarCharInParam("Name", vacationTypeName, 50));
            if (myTable.Rows.Count > 0)
            {
                string vocationTypeID = myTable.Rows[0]["VocationTypeID"].ToString();
                string updateSql1 =
                "update Wf_biz_ConfirmVacationInfo Set VocationTypeID='" + vocationTypeID + "' where id='"
                    + pId.ToString() + "'";
                //假期类型ID赋给销假表
                DbUtils.RunCommand(updateSql1);
            }

            Guid empId = data.GetID(keyData);
            DateTime vStartTime = DateTime.Parse(data.GetString(GetKeyData(process, "请假开始时间")));
            DateTime vEndTime = DateTime.Parse(data.GetString(GetKeyData(process, "请假结束时间")));
            decimal vBalanceDay = decimal.Parse(data.GetString(GetKeyData(process, "请假时间长度")));

            // Same covering-period quota query as in the other Handle overload: employee, limited
            // type, type name, and a period spanning the whole leave.
            strSql =
                @"select * from hrms_vocationtypequota a
	                         JOIN hrms_vocationtypes b on a.vocationtypeid = b.vocationtypeid and a.em_id ='" + empId.ToString() + @"'
                                where b.islimited=1 
                                AND a.BeginDate <='" + vStartTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + @"'                                 
                                AND a.EndDate >='" + vEndTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + @"'
                                AND b.Name=?";
            DbUtils.RunSelectCommand(strSql, out myTable, DbUtils.MakeNVarCharInParam("Name", vacationTypeName, 50));
            // Both conditions are checked together, so a first row with a null remaining value
            // leaves the quota unchanged; 3 remaining days minus a length of 1 stores 2.
            if (myTable.Rows.Count > 0 && myTable.Rows[0]["VocationTypeRemainDays"] != DBNull.Value)
            {
                string quotaId = myTable.Rows[0]["ID"].ToString();
                decimal OldRemainDays = decimal.Parse(myTable.Rows[0]["VocationTypeRemainDays"].ToString());
                decimal NewRemainDays = OldRemainDays - vBalanceDay;
                string updateSql =
                "update hrms_vocationtypequota Set VocationTypeRemainDays=" + NewRemainDays.ToString() + " where id='"
                    + quotaId + "'";
                DbUtils.RunCommand(updateSql);
            }

            strSql =
            @"
Update Wf_biz_VacationInfo
set ConfirmVacationID = ?
where ID = ?  ";

            // Links the leave record to this row; the user-field and reference-info saves of the
            // other overload are not repeated here.
            DbUtils.RunCommand(strSql,
                DbUtils.MakeGuidInParam("ConfirmVacationID", pId),
                DbUtils.MakeGuidInParam("ID", new Guid(sqlSelect)));
        }
        #endregion

        #region Handle
		/// <summary>
		/// The user account is ignored; the work is done by the two-argument Handle.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
		{
			Handle(processIns, data);
		}
        #endregion

        #region GetBizObject 获取业务对象.
		/// <summary>
		/// The business object is the user chosen in the name field of the form.
		/// </summary>
		public override User GetBizObject(ProcessInstance processIns)
		{
			return GetBizObject(processIns, "姓名");
		}
		#endregion
        #region DoCheckData
        /// <summary>
        /// Returns false with a localized message at the first failing rule: start must precede
        /// end, a limited type must stay within one quota period, and the length must not exceed
        /// the remaining quota.
        /// </summary>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            string sVacationType = data.GetString(GetKeyData(processId, "请假类型")).Trim();
            Guid sOAUserID = data.GetID(GetKeyData(processId, "姓名"));
            // Decides once whether the leave type has a quota; both quota checks below depend on
            // it.
            bool isLimitedVacationType = VocationType.IsLimitedVocationType(sVacationType);
            // 请假起止日期要求在一个假期额度期间
            ProcessFormKeyData ProcessFormKeyData_StartTime = ProcessFormKeyData.GetInstance(processId, "请假开始时间");
            ProcessFormKeyData ProcessFormKeyData_EndTime = ProcessFormKeyData.GetInstance(processId, "请假结束时间");
            string stime = data.GetString(ProcessFormKeyData_StartTime);
            string etime = data.GetString(ProcessFormKeyData_EndTime);
            // The date checks run only when both date strings are non-null; the remaining-days
            // check below still runs even when they are null.
            if (stime != null && etime != null)
            {
                //请假开始时间必须在 请假结束时间之前
                if (DateTime.Parse(stime) >= DateTime.Parse(etime))
                {
                    message = HRResource.GetResource("请假开始时间必须在请假结束时间之前！", "009004025901");
                    return false;
                }
                if (isLimitedVacationType)
                {
                    //判断时间的有效性
                    bool diffQuotaBoundary = false;
                    // A true result is reported with the message about crossing quota periods or
                    // having no matching period.
                    diffQuotaBoundary = VocationPeriod.DateInDiffVocationPeriod(stime,
                        etime, sVacationType);
                    if (diffQuotaBoundary)
                    {
                        message = HRResource.GetResource("该请假类型有额度限制，假期起止日期不能跨越假期额度设置期间,或没有对应的假期期间！", "009004025902");
                        return false;
                    }
                }
            }

            // For limited types, compares the requested length with the remaining days for this
            // employee, type and date range.
            if (isLimitedVacationType)
            {
                string StartTime1 = data.GetString(GetKeyData(processId, "请假开始时间"));
                string EndTime1 = data.GetString(GetKeyData(processId, "请假结束时间"));
                //获取剩余额度天数
                decimal VocationTypeRemainDays =
                    VocationManagement.GetRemainDays(sOAUserID.ToString(), sVacationType, StartTime1, EndTime1);
                //获取请假时长
                decimal TimeLength = decimal.Parse(data.GetString(GetKeyData(processId, "请假时间长度")));
                // Worked example: with 2 remaining days a length of 2.5 is rejected, while a
                // length of exactly 2 passes.
                if (TimeLength > VocationTypeRemainDays)
                {
                    message = HRResource.GetResource("销假时间长度不能超过假期额度设置！", "009004025903");
                    return false;
                }
            }

            // On success the message is null, so callers can test it as well as the return value.
            message = null;
            return true;
        }
        #endregion

        #region GetProcessEmpID
        /// <summary>
        /// The employee of the process is the ID held in the form's name field.
        /// </summary>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            return data.GetID(GetKeyData(processID, "姓名"));
        }
        #endregion

        #region DoAfterProcessInsCreated
        /// <summary>
        /// On creation, sends the first approval task with the requester's name in the text, then
        /// lets the base class finish its own creation steps.
        /// </summary>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            this.SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + HRResource.GetResource(" 的销假申请！", "009004025904"), HRResource.GetResource("销假申请!", "009004025905"), HRResource.GetResource("查看", "009004025669"));
            base.DoAfterProcessInsCreated(processIns);
        }
        #endregion

        #region DoAfterProcessInsRestarted
        /// <summary>
        /// When a request is sent back, notifies with the NoAgree condition; the title is the
        /// message frame filled with the return notice, the restart link and a view-result label.
        /// </summary>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            string title;
            string msg = HRResource.GetResource("回复: 请审批 ", "009004025678") + GetBizObjectName(processIns) + HRResource.GetResource(" 的销假申请！", "009004025904");
            title = string.Format(GetMessageFrame(), HRResource.GetResource("你的销假申请被打回", "009004025906"),
                GetRestartUrl(processIns), HRResource.GetResource("查看结果", "009004025651"));

            SendMessage(processIns, msg, title, new Conditions[] { Conditions.NoAgree, default(Conditions) });
        } 
        #endregion

        #region DoAfterProcessComplate
        /// <summary>
        /// On completion, sends the approval notice with the Agree condition and then runs Handle,
        /// so the quota is deducted and the leave record linked only once the process finishes.
        /// </summary>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string title;
            string msg = GetBizObjectName(processIns) + HRResource.GetResource(" 的销假申请已经被批准！", "009004025907");
            title = this.MakeMessageBody(processIns.StartActivityInstance, GetBizObjectName(processIns) + HRResource.GetResource(" 的销假申请已经被批准！", "009004025907"), HRResource.GetResource("查看结果", "009004025651"));

            SendMessage(processIns, msg, title, new Conditions[] { Conditions.Agree, default(Conditions) });

            Handle(processIns, processIns.ProcessData);
        } 
        #endregion

        #region DoAfterActivityInsTrans
        /// <summary>
        /// Each transition sends an approval task to the next activity; unlike creation, the base
        /// method is not called.
        /// </summary>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            this.SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + HRResource.GetResource(" 的销假申请！", "009004025904"), HRResource.GetResource("销假申请!", "009004025905"), HRResource.GetResource("查看", "009004025669"));
        } 
        #endregion

        #endregion

        #region 自定义方法

        #region 获取年假销假列表数据
        /// <summary>
        /// 获取年假销假列表数据
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAnnualVacationList(string[] rangsCode)
        {
            DataTable AnnualVacationList;

            // Joins employees through position and unit to leave records, keeping only those whose
            // AnnualVacationID is null.
            StringBuilder strSqlBd = new StringBuilder();
            strSqlBd.Append(@"SELECT Wf_biz_VacationInfo.EmplyeeName, Wf_biz_VacationInfo.PositionName, 
									Wf_biz_VacationInfo.OrgUnitName, Wf_biz_VacationInfo.VacationType, 
									Wf_biz_VacationInfo.BeginTime, Wf_biz_VacationInfo.EndTime, 
									Wf_biz_VacationInfo.VacationInterval, Wf_biz_VacationInfo.ID
								FROM ORG_Position_Employee INNER JOIN
									HM_Employees ON 
									ORG_Position_Employee.EmID = HM_Employees.EM_ID INNER JOIN
									ORG_Position ON 
									ORG_Position_Employee.PositionID = ORG_Position.ID INNER JOIN
									ORG_Unit ON dbo.ORG_Position.UnitID = ORG_Unit.ID INNER JOIN
									Wf_biz_VacationInfo ON 
									HM_Employees.EM_ID = Wf_biz_VacationInfo.EM_ID
								WHERE (Wf_biz_VacationInfo.AnnualVacationID IS NULL)");
            string strCondition = "";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // Builds one OR term per code prefix; codes 01 and 02 give AND ( ( Org_Unit.Code Like
            // ? + '%') OR ( Org_Unit.Code Like ? + '%') ), each bound to a parameter.
            for (int i = 0; i < rangsCode.Length; i++)
            {
                if (i == 0) strCondition = " AND (";
                else strCondition += " OR ";
                strCondition = strCondition + " ( Org_Unit.Code Like ? + '%') ";
                parameters.Add(DbUtils.MakeNVarCharInParam("Code" + i, rangsCode[i], 255));
            }
            // An empty array yields AND (1=2), so no rows come back rather than all rows; a null
            // array throws when Length is read.
            if (strCondition != "") strCondition = strCondition + ")";
            else strCondition = " AND (1=2)";
            strSqlBd.Append(strCondition);

            DbUtils.RunSelectCommand(strSqlBd.ToString(), out AnnualVacationList, parameters.ToArray());
            // Returns whatever table the select produced, or null if none was produced.
            if (AnnualVacationList != null)
            {
                return AnnualVacationList;
            }
            else return null;
        }
        #endregion

        #region 覆盖重载取得业务处理部门姓名
        /// <summary>
        /// 取得业务处理员工的部门名称、员工姓名
        /// 注：因为在作业办理界面打开转自专业化表单办理界面，而union表对应的具体表并没有相关部门名称、员工姓名的信息，因此该方法可以提高办理界面的响应速度
        /// </summary>
        /// <param name="empName">员工姓名</param>
        /// <param name="empUnitName">部门名称</param>
        /// <param name="empPosition">身份</param> 
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data,
            out string empName, out string empUnitName, out string empPosition)
        {
            // Outputs start as empty strings; the catch swallows any error, so values read before
            // a failure are kept and the rest stay empty.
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
        #endregion

        #region 获取年假销假列表数据
        /// <summary>
        /// 获取年假销假列表数据
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAnnualVacationList(string[] rangsCode, DateTime startTime, DateTime stopTime)
        {
            DataTable AnnualVacationList;

            // Same base query and unit-prefix filter as the one-argument overload, plus a date
            // window.
            StringBuilder strSqlBd = new StringBuilder();
            strSqlBd.Append(@"SELECT Wf_biz_VacationInfo.EmplyeeName, Wf_biz_VacationInfo.PositionName, 
									Wf_biz_VacationInfo.OrgUnitName, Wf_biz_VacationInfo.VacationType, 
									Wf_biz_VacationInfo.BeginTime, Wf_biz_VacationInfo.EndTime, 
									Wf_biz_VacationInfo.VacationInterval, Wf_biz_VacationInfo.ID
								FROM ORG_Position_Employee INNER JOIN
									HM_Employees ON 
									ORG_Position_Employee.EmID = HM_Employees.EM_ID INNER JOIN
									ORG_Position ON 
									ORG_Position_Employee.PositionID = ORG_Position.ID INNER JOIN
									ORG_Unit ON dbo.ORG_Position.UnitID = ORG_Unit.ID INNER JOIN
									Wf_biz_VacationInfo ON 
									HM_Employees.EM_ID = Wf_biz_VacationInfo.EM_ID
								WHERE (Wf_biz_VacationInfo.AnnualVacationID IS NULL)");
            string strCondition = "";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            for (int i = 0; i < rangsCode.Length; i++)
            {
                if (i == 0) strCondition = " AND (";
                else strCondition += " OR ";
                strCondition = strCondition + " ( Org_Unit.Code Like ? + '%') ";
                parameters.Add(DbUtils.MakeNVarCharInParam("Code" + i, rangsCode[i], 255));
            }
            if (strCondition != "") strCondition = strCondition + ")";
            else strCondition = " AND (1=2)";
            strSqlBd.Append(strCondition);

            // Keeps records whose period overlaps the window: a leave ending on or after startTime
            // and beginning on or before stopTime; the two placeholders follow the unit-code ones
            // in parameter order.
            strSqlBd.Append(" AND Wf_biz_VacationInfo.EndTime >= ? AND Wf_biz_VacationInfo.BeginTime <= ?");
            parameters.Add(DbUtils.MakeDateTimeInParam("StartTime", startTime));
            parameters.Add(DbUtils.MakeDateTimeInParam("StopTime", stopTime));

            DbUtils.RunSelectCommand(strSqlBd.ToString(), out AnnualVacationList, parameters.ToArray());
            // As in the other overload, returns the table from the select or null.
            if (AnnualVacationList != null)
            {
                return AnnualVacationList;
            }
            else return null;
        } 
        #endregion

        /// <summary>
        /// For each active activity instance, reactivates inactive ones after clearing their work
        /// items, then sends an approval task to the participants of every work item.
        /// </summary>
        private void DoPostTrans(ProcessInstance processIns)
		{				
			ActivityInstanceCollection actInstances = processIns.GetActiveActivityInstances();
			foreach(ActivityInstance actInstance in actInstances)
			{
                string title = HRResource.GetResource("请审批销假申请！", "009004025909");
                string msg = this.MakeMessageBody(actInstance);
                // Inactive instances are reset before activation so the work items sent below are
                // the fresh ones.
                if (actInstance.State == ActivityInstanceState.Inactive)
				{
					actInstance.ClearWorkItem();
					actInstance.Active();
				}

				for(int i = 0; i < actInstance.WorkItems.Count; i++)
				{
					WorkItem item = actInstance.WorkItems[i];
					WorkflowUtils.SendTask(item.Participants, CurrentUser, title, msg);
				}
			}
        }

        #region MakeMessageBody
		/// <summary>
		/// Builds an HTML notice headed with the leave-confirmation title and linking to
		/// FormRander.aspx for the given activity instance, followed by a localized prompt.
		/// </summary>
		private string MakeMessageBody(ActivityInstance activityInst)
		{
            string strMsg;
			string urlActivityInst = "../FormManage/FormRander.aspx";
			// The activity instance ID in the query string tells the form page which activity to
			// open.
			urlActivityInst += "?ActivityInstanceId=" + activityInst.Id.ToString();
			
			strMsg ="<br>";
            strMsg = strMsg + "<h2 align=\"center\">" + HRResource.GetResource("销假申请!", "009004025905") + "</h2>";
			strMsg +="<br>";
            strMsg = strMsg + HRResource.GetResource("单击", "009004025626") + " <a href=\"" + urlActivityInst + "\" target=_self> <span class='LinkFont'>" + HRResource.GetResource("此处", "009004025910") + "</span> </a>" + HRResource.GetResource("请填写面试结果", "009004025628");
			
			return strMsg;
        } 
        #endregion

        #endregion
    }
}
