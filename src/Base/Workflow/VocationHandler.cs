/*
 * Stores leave requests raised through the workflow engine in the Wf_biz_VacationInfo table, and
 * queries that table for leave whose ConfirmVacationID is still null. The workflow base class
 * calls the overrides in turn. DoCheckData checks a submitted form for date order and, for limited
 * leave types, for the remaining quota. Handle and TempSaveData copy form values into one row,
 * first deleting any earlier row for the same process instance; they find each value by its
 * Chinese field label, such as "姓名" or "请假开始时间". The DoAfter callbacks send approval tasks or
 * result messages, and on completion they rewrite the row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.WorkflowSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Leave-request handler plugged into the workflow through DefaultHandler. It declares no
    /// instance fields; the employee texts set in TempSaveData go into fields it inherits.
    /// </summary>
    public class VocationHandler : DefaultHandler
    {
        /// <summary>
        /// Fixed handler number returned by Index; one value shared by every instance.
        /// </summary>
        private static readonly int INDEX = 1;
        public VocationHandler()
            : base()
        {
        }
        /// <summary>
        /// Acts as a factory: each read returns a new VocationHandler rather than this one.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new VocationHandler(); }
        }
        public override int Index
        {
            get { return INDEX; }
        }

        /// <summary>
        /// Resolved through HRResource on every read, not cached.
        /// </summary>
        public override string Name
        {
            get { return Common.HRResource.GetResource("请假业务处理","009004025914"); }
        }

        /// <summary>
        /// The table that Handle, TempSaveData and the static queries below all read or write.
        /// </summary>
        public override string TableName
        {
            get { return "Wf_biz_VacationInfo"; }
        }

        #region 生成新记录
        /// <summary>
        /// Filters on ApplicantID, not EM_ID. A request this employee filed for someone else is
        /// listed, and one filed for them by another user is not.
        /// </summary>
        public static DataTable GetVacationList(Employee em)
        {
            DataTable dt;
            string sqlstr = "select * from Wf_biz_VacationInfo where ConfirmVacationID is null and ApplicantID =?";
            Data.DbUtils.RunSelectCommand(sqlstr, out dt, Data.DbUtils.MakeGuidInParam("", em.ID));
            return dt;
        }
        /// <summary>
        /// Same filter, applied to the row ID. A row that is already confirmed gives an empty
        /// table, not a match.
        /// </summary>
        public static DataTable GetVacationList(Guid id)
        {
            DataTable dt;
            string sqlstr = "select * from Wf_biz_VacationInfo where ConfirmVacationID is null and ID =?";
            Data.DbUtils.RunSelectCommand(sqlstr, out dt, Data.DbUtils.MakeGuidInParam("", id));
            return dt;
        }
        #endregion

        #region IBizInfoHandler 成员

        /// <summary>
        /// Entry point with an explicit row ID. TempSaveData writes the row under pId, then the
        /// employee picked in "姓名" is passed to SaveRefEmpInfo with the process and instance IDs.
        /// </summary>
        public override void Handle(ProcessInstance processIns,
            IProcessData data, Guid pId)
        {
            this.TempSaveData(processIns, data, pId);
            ProcessFormKeyData empData = GetKeyData(processIns.ProcessId, "姓名");
            this.SaveRefEmpInfo(data.GetID(empData), processIns.ProcessId, processIns.Id, data);
        }

        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Deleting by process instance ID first keeps one row per instance, so saving the same
            // draft twice replaces the row instead of adding a second one.
            this.DeleteBusinissData(processIns.Id);
            string sqlValueStr = @"
						INSERT INTO Wf_biz_VacationInfo
							(ID, EM_ID, EmplyeeName, PositionID, PositionName, OrgUnitID, OrgUnitName, 
							VacationType, BeginTime, EndTime, VacationInterval,ProcessInsID,
							ApplicationDate, ApproveDate,ApplicantID)
						VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?)
				";
            Guid processId = processIns.ProcessId;
            ProcessFormKeyData empData = GetKeyData(processId, "姓名");
            ProcessFormKeyData positionData = GetKeyData(processId, "职位");
            ProcessFormKeyData unitData = GetKeyData(processId, "部门");

            Guid empid = data.GetID(empData);
            // Side effect of saving: the name, unit and position texts are copied into inherited
            // fields.
            m_employeeName = data.GetString(empData);
            m_employeeUnitName = data.GetString(unitData);
            m_employeePositionName = data.GetString(positionData);
            // Values go in the order of the column list above. The last three are the instance's
            // creation time as ApplicationDate, the current time as ApproveDate, and the
            // instance's applicant. Start, end and length are parsed from form text, so an
            // unparsable value throws before the insert runs.
            DbUtils.RunCommand(sqlValueStr
                , DbUtils.MakeGuidInParam("Id", pId)
                , DbUtils.MakeGuidInParam("EmplyeeID", empid)
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(positionData))
                , DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionData), 50)
                , DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitData))
                , DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitData), 50)
                , DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(processId, "请假类型")), 50)
                , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(processId, "请假开始时间"))))
                , DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(GetKeyData(processId, "请假结束时间"))))
                , DbUtils.MakeDecimalInParam("VacationInterval", Decimal.Parse(data.GetString(GetKeyData(processId, "请假时间长度"))))
                , DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id)
                , DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime)
                , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                , DbUtils.MakeGuidInParam("ApplicantID", processIns.ApplicantID));
            // Custom form fields are saved under the same pId as the row, after the insert.
            this.SaveUserField(pId, processId, data);
           
        }
        /// <summary>
        /// Same insert as TempSaveData, with three differences: the row is keyed by processIns.Id,
        /// the field keys come from the process definition, and no user fields are saved.
        /// GetApproveDays relies on this ID to leave the current request out of its sum.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            this.DeleteBusinissData(processIns.Id);
            string sqlValueStr = @"
INSERT INTO Wf_biz_VacationInfo
      (ID, EM_ID, EmplyeeName, PositionID, PositionName, OrgUnitID, OrgUnitName, 
      VacationType, BeginTime, EndTime, VacationInterval,ProcessInsID,
	  ApplicationDate, ApproveDate,ApplicantID)
VALUES (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?)
				";
            Process process = processIns.Definition;
            ProcessFormKeyData empData = GetKeyData(process, "姓名");
            ProcessFormKeyData positionData = GetKeyData(process, "职位");
            ProcessFormKeyData unitData = GetKeyData(process, "部门");

            DbUtils.RunCommand(sqlValueStr
                , DbUtils.MakeGuidInParam("Id", processIns.Id)
                , DbUtils.MakeGuidInParam("EmplyeeID", data.GetID(empData))
                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(empData), 50)
                , DbUtils.MakeGuidInParam("PositionID", data.GetID(positionData))
                , DbUtils.MakeNVarCharInParam("PositionName", data.GetString(positionData), 50)
                , DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(unitData))
                , DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(unitData), 50)
                , DbUtils.MakeNVarCharInParam("VacationType", data.GetString(GetKeyData(process, "请假类型")), 50)
                , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Parse(data.GetString(GetKeyData(process, "请假开始时间"))))
                , DbUtils.MakeDateTimeInParam("EndTime", DateTime.Parse(data.GetString(GetKeyData(process, "请假结束时间"))))
                , DbUtils.MakeDecimalInParam("VacationInterval", Decimal.Parse(data.GetString(GetKeyData(process, "请假时间长度"))))
                , DbUtils.MakeGuidInParam("ProcessInsID", processIns.Id)
                , DbUtils.MakeDateTimeInParam("BeginTime", processIns.CreationTime)
                , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                , DbUtils.MakeGuidInParam("ApplicantID", processIns.ApplicantID));
        }

        /// <summary>
        /// The user account is ignored; this behaves exactly like the two-argument Handle.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            this.Handle(processIns, data);
        }

        /// <summary>
        /// The business object is the user picked in the "姓名" field.
        /// </summary>
        public override User GetBizObject(ProcessInstance processIns)
        {
            return GetBizObject(processIns, "姓名");
        }

        /// <summary>
        /// 检查请假数据
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // Returns false with a user message at the first rule that fails, and true with a null
            // message otherwise. Start and end are compared only when both texts are present.
            // Limited leave types must then fall inside one quota period. The requested length,
            // alone and added to other pending requests of that type, must not exceed the
            // remaining balance.
            ProcessFormKeyData beginTimeData = ProcessFormKeyData.GetInstance(processId, "请假开始时间");
            ProcessFormKeyData endTimeData = ProcessFormKeyData.GetInstance(processId, "请假结束时间");
            ProcessFormKeyData empData = GetKeyData(processId, "姓名");
            ProcessFormKeyData VocationTypeData = ProcessFormKeyData.GetInstance(processId, "请假类型");

            string beginTimeStr = data.GetString(beginTimeData);
            string endTimeStr = data.GetString(endTimeData);
            string empIDStr = data.GetID(empData).ToString();
            string VocationTypeDataStr = data.GetString(VocationTypeData);

            // Equal start and end also fail, because the test is >=.
            if (beginTimeStr != null && endTimeStr != null)
            {
                if (DateTime.Parse(beginTimeStr) >= DateTime.Parse(endTimeStr))
                {
                    message = Common.HRResource.GetResource("请假开始时间必须在请假结束时间之前!","009004025915");
                    return false;
                }
            }
            //添加请假限额检查
            bool isLimitedVocationType = BusinessFacade.AttendanceSystem.VocationType.IsLimitedVocationType(VocationTypeDataStr);
            // Leave types that are not limited pass straight after the date check.
            if (isLimitedVocationType)
            {
                bool isdiff = false;
                // A request that spans two quota periods, or matches none, is refused before the
                // balance is read.
                isdiff = BusinessFacade.AttendanceSystem.VocationPeriod.DateInDiffVocationPeriod(beginTimeStr, endTimeStr, VocationTypeDataStr);
                if (isdiff)
                {
                    message = Common.HRResource.GetResource("该请假类型有额度限制，假期起止日期不能跨越假期额度设置期间,或没有对应的假期期间！","009004025902");
                    return false;
                }


                // remaindays is the balance for this employee and type over the requested range.
                // The first check compares the requested length alone: requesting 6 against 5
                // remaining fails, and the message shows 5.
                decimal remaindays = BusinessFacade.AttendanceSystem.VocationManagement.GetRemainDays(empIDStr, VocationTypeDataStr, beginTimeStr, endTimeStr);
                decimal VocationInterval = Decimal.Parse(data.GetString(GetKeyData(processId, "请假时间长度")));
                if (VocationInterval > remaindays)
                {
                    message = Common.HRResource.GetResource("请假时间长度不能大于其剩余假期,剩余假期还有：[", "009004025916") + remaindays + "]！";

                    return false;
                }

                BusinessFacade.AttendanceSystem.VocationPeriod.DateInVocationPeriod(beginTimeStr);

                // empIDStr came from a Guid's ToString, so this conversion back always parses.
                Guid EMID = new Guid(empIDStr);

                ProcessInstance instance = data.ProcessInstance;
                // Other pending requests are summed next. Passing the current instance's ID, or
                // Guid.Empty when the data has no instance, keeps this request's own saved row out
                // of the total.
                decimal vocationDays = GetApproveDays(EMID, VocationTypeDataStr
                    , DateTime.Parse(beginTimeStr), DateTime.Parse(endTimeStr)
                    , instance == null ? Guid.Empty : instance.Id);

                // Worked case: 5 remaining, 3 requested now and 3 pending gives 6 > 5, so the
                // check fails and the message offers 5 - 3 = 2.00. With 2 pending it passes, since
                // 5 is not greater than 5.
                if (vocationDays + VocationInterval > remaindays)
                {
                    decimal realCanApplyDays;
                    realCanApplyDays= remaindays - vocationDays;
                    message = String.Format(Common.HRResource.GetResource("本次请假时间长度与已申请但尚未销假的请假时间长度的和，不能大于其剩余假期！您本次可以申请：[{0}]请假时间长度。","009004025911"), realCanApplyDays.ToString("0.00"));

                    return false;
                }

            }

            message = null;
            return true;
        }

        /// <summary>
        /// Read from the "姓名" field, the same one Handle writes to EM_ID.
        /// </summary>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            return data.GetID(GetKeyData(processID, "姓名"));
        }

        #endregion


        #region 消息发送

        /// <summary>
        /// A new instance sends an approval task whose subject includes the employee's name, then
        /// lets the base class run its own handling.
        /// </summary>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            SendTask(processIns, Common.HRResource.GetResource("请审批 ","009004025369") + GetBizObjectName(processIns) + Common.HRResource.GetResource(" 的请假申请！","009004025912"), Common.HRResource.GetResource("请假申请!","009004025913"), Common.HRResource.GetResource("查看","009004025669"));
            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            //send message
            string message;
            string title = Common.HRResource.GetResource("回复: 请审批 ","009004025678") + GetBizObjectName(processIns) + Common.HRResource.GetResource(" 的请假申请！","009004025912");
            // The body fills GetMessageFrame with the notice text, the restart URL and a link
            // label. It goes out under Conditions.NoAgree, and no base call follows here.
            message = string.Format(this.GetMessageFrame(), Common.HRResource.GetResource("你的请假申请被打回","009004025918"), this.GetRestartUrl(processIns), Common.HRResource.GetResource("查看结果","009004025651"));
            SendMessage(processIns, title, message, Conditions.NoAgree, default(Conditions));
        }

        /// <summary>
        /// The approval message is sent first. Handle then rewrites the row from the final process
        /// data, so ApproveDate becomes the completion time and the row's ID becomes the instance
        /// ID.
        /// </summary>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string title = GetBizObjectName(processIns) + Common.HRResource.GetResource(" 的请假申请已经被批准！","009004025919");
            string message;
            message = this.MakeMessageBody(processIns.StartActivityInstance, GetBizObjectName(processIns) + Common.HRResource.GetResource(" 的请假申请已经被批准！","009004025919"), Common.HRResource.GetResource("查看结果","009004025651"));
            SendMessage(processIns, title, message, Conditions.Agree, default(Conditions));
            this.Handle(processIns, processIns.ProcessData);
        }

        /// <summary>
        /// Each transition to a new activity repeats the creation task text, without the base call
        /// that DoAfterProcessInsCreated makes.
        /// </summary>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            SendTask(processIns, Common.HRResource.GetResource("请审批 ","009004025369") + GetBizObjectName(processIns) + Common.HRResource.GetResource(" 的请假申请！","009004025912"), Common.HRResource.GetResource("请假申请!","009004025913"), Common.HRResource.GetResource("查看","009004025669"));
        }

        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            // All three outputs start empty and any exception is swallowed, so values read before
            // a failure are kept. If the department lookup throws, the name is returned while unit
            // and position stay "".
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
        /// <summary>
        /// 查询符合年假管理员条件的请假
        /// </summary>
        /// <param name="rangsCode"></param>
        /// <returns></returns>
        public static DataTable GetAnnualVacationList(string[] rangsCode)
        {
            DataTable dt;
            string sqlstr = @"SELECT Wf_biz_VacationInfo.ID,Wf_biz_VacationInfo.EmplyeeName, Wf_biz_VacationInfo.PositionName, 
									Wf_biz_VacationInfo.OrgUnitName, Wf_biz_VacationInfo.VacationType, 
									Wf_biz_VacationInfo.BeginTime, Wf_biz_VacationInfo.EndTime, 
									Wf_biz_VacationInfo.VacationInterval, 
									Wf_biz_VacationInfo.EM_ID, Wf_biz_VacationInfo.PositionID, 
									Wf_biz_VacationInfo.OrgUnitID
								from Wf_biz_VacationInfo 
								where (Wf_biz_VacationInfo.ConfirmVacationID IS NULL and
								Wf_biz_VacationInfo.EM_ID in 
								(
								select HM_Employees.EM_ID 
								FROM ORG_Position_Employee INNER JOIN
									HM_Employees ON 
									ORG_Position_Employee.EmID = HM_Employees.EM_ID INNER JOIN
									ORG_Position ON 
									ORG_Position_Employee.PositionID = ORG_Position.ID INNER JOIN
									ORG_Unit ON ORG_Position.UnitID = ORG_Unit.ID 
							    	where ";
            // Builds one LIKE per unit code as a prefix match. For {"01","02"} the clause is " ( (
            // Org_Unit.Code Like ?) OR ( Org_Unit.Code Like ?) )" with parameters "01%" and "02%",
            // so units 01, 0105 and 02 all match.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            string letStr = "";
            for (int rangindex = 0; rangindex < rangsCode.Length; rangindex++)
            {
                if (rangindex == 0)
                {
                    letStr = " (";
                }
                else
                {
                    letStr += " OR ";
                }
                letStr += " ( Org_Unit.Code Like ?) ";
                string codePattern = rangsCode[rangindex] + "%";
                // The parameter size is the pattern's own length, counting the trailing %.
                parameters.Add(DbUtils.MakeNVarCharInParam("", codePattern, codePattern.Length));

            }
            if (letStr != "")
            {
                letStr += ")";
            }
            else
            {
                // An empty array becomes 1=2, which no row satisfies, so the result is an empty
                // table rather than every unit. A null array throws at rangsCode.Length.
                letStr = " (1=2)";
            }
            // The two parentheses close the IN subquery and the outer where group opened in the
            // SQL text above.
            sqlstr += letStr + "))";
            DbUtils.RunSelectCommand(sqlstr, out dt, parameters.ToArray());
            // A null table from RunSelectCommand is passed on as null.
            if (dt != null)
            {
                return dt;
            }
            return null;
        }
        /// <summary>
        /// 指定职员已休假天数
        /// </summary>
        /// <returns></returns>
        public static int GetVacationDays(Guid Empid, string VocationTypeName, DateTime startTime, DateTime stopTime)
        {
            // Selects the not-yet-confirmed requests of the named type for this employee that
            // overlap startTime..stopTime. A request ending before startTime, or starting after
            // stopTime, is left out.
            DataTable dt;
            string sqlstr = @"SELECT Wf_biz_VacationInfo.ID,Wf_biz_VacationInfo.EmplyeeName, Wf_biz_VacationInfo.PositionName, 
									Wf_biz_VacationInfo.OrgUnitName, Wf_biz_VacationInfo.VacationType, 
									Wf_biz_VacationInfo.BeginTime, Wf_biz_VacationInfo.EndTime, 
									Wf_biz_VacationInfo.VacationInterval, 
									Wf_biz_VacationInfo.EM_ID, Wf_biz_VacationInfo.PositionID, 
									Wf_biz_VacationInfo.OrgUnitID
								from Wf_biz_VacationInfo 
                                    join hrms_vocationtypes  on Wf_biz_VacationInfo.VacationType = hrms_vocationtypes.name
								where ConfirmVacationID is null and EM_ID = '" + Empid + "'";

            sqlstr += " AND Wf_biz_VacationInfo.EndTime >= ?  AND Wf_biz_VacationInfo.BeginTime <= ? ";
            sqlstr += " AND hrms_vocationtypes.name=?";
            DbUtils.RunSelectCommand(sqlstr, out dt, DbUtils.MakeDateTimeInParam("", startTime),
                    DbUtils.MakeDateTimeInParam("", stopTime), DbUtils.MakeNVarCharInParam("", VocationTypeName, 50));
            if (dt != null)
            {
                {
                    int days = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DateTime d1 = DateTime.Parse(dt.Rows[i]["BeginTime"].ToString());
                        DateTime d2 = DateTime.Parse(dt.Rows[i]["EndTime"].ToString());

                        // Each row adds only whole days of end minus begin. From 09:00 on one day
                        // to 18:00 two days later is 2 days 9 hours and adds 2; a same-day request
                        // adds 0. The full span counts, even where it runs past the given range.
                        TimeSpan tspan = d2.Subtract(d1);

                        days += tspan.Days;

                    }
                    return days;
                }

            }
            return 0;

        }
        /// <summary>
        /// 求指定员工时间段内尚未销假的请假天数
        /// </summary>
        /// <param name="Empid"></param>
        /// <param name="VocationTypeName"></param>
        /// <param name="startTime"></param>
        /// <param name="stopTime"></param>
        /// <returns></returns>
        private decimal GetApproveDays(Guid Empid, string VocationTypeName, DateTime startTime, DateTime stopTime, Guid id)
        {
            // Unlike GetVacationDays, this sums the stored VacationInterval values, so fractional
            // lengths count, and only types with islimited=1 are included.
            DataTable dt;
            string sqlstr = @"SELECT Wf_biz_VacationInfo.VacationInterval 
								from Wf_biz_VacationInfo 
                                    join hrms_vocationtypes  on Wf_biz_VacationInfo.VacationType = hrms_vocationtypes.name
								where hrms_vocationtypes.islimited=1 AND 
								ConfirmVacationID is null and EM_ID = '" + Empid + "'";


            sqlstr += " AND Wf_biz_VacationInfo.EndTime >= ?  AND Wf_biz_VacationInfo.BeginTime <= ? ";
            sqlstr += " AND hrms_vocationtypes.name=?";
            // With id set, the row with that ID is excluded and four values are bound in
            // placeholder order; otherwise three.
            if (id != Guid.Empty)
            {
                sqlstr += " AND Wf_biz_VacationInfo.ID<>?";
                DbUtils.RunSelectCommand(sqlstr, out dt
                    , DbUtils.MakeDateTimeInParam("", startTime)
                    , DbUtils.MakeDateTimeInParam("", stopTime)
                    , DbUtils.MakeNVarCharInParam("", VocationTypeName,50)
                    , DbUtils.MakeGuidInParam("", id));
            }
            else
            {
                DbUtils.RunSelectCommand(sqlstr, out dt
                    , DbUtils.MakeDateTimeInParam("", startTime)
                    , DbUtils.MakeDateTimeInParam("", stopTime)
                    , DbUtils.MakeNVarCharInParam("", VocationTypeName,50));
            }

            if (dt != null)
            {
                decimal days = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each interval goes through its text form, so a NULL column becomes "" and
                    // Decimal.Parse throws.
                    decimal vocationInterval = Decimal.Parse(dt.Rows[i]["VacationInterval"].ToString());

                    days += vocationInterval;

                }
                return days;
            }
            return 0;

        }
        /// <summary>
        /// 查询符合年假管理员条件的请假
        /// </summary>
        /// <param name="rangsCode"></param>
        /// <returns></returns>
        public static DataTable GetAnnualVacationList(string[] rangsCode, string startTime, string stopTime)
        {
            // Same unit-prefix query as the single-argument overload, plus optional bounds. An
            // empty string skips a bound, while null counts as present.
            DataTable dt;
            string sqlstr = @"SELECT Wf_biz_VacationInfo.ID,Wf_biz_VacationInfo.EmplyeeName,Wf_biz_VacationInfo.OrgUnitName, Wf_biz_VacationInfo.PositionName, 
									 Wf_biz_VacationInfo.VacationType, 
									Wf_biz_VacationInfo.BeginTime, Wf_biz_VacationInfo.EndTime, 
									Wf_biz_VacationInfo.VacationInterval, 
									Wf_biz_VacationInfo.EM_ID, Wf_biz_VacationInfo.PositionID, 
									Wf_biz_VacationInfo.OrgUnitID
								from Wf_biz_VacationInfo 
								where (Wf_biz_VacationInfo.ConfirmVacationID IS NULL and
								Wf_biz_VacationInfo.EM_ID in 
								(
								select HM_Employees.EM_ID 
								FROM ORG_Position_Employee INNER JOIN
									HM_Employees ON 
									ORG_Position_Employee.EmID = HM_Employees.EM_ID INNER JOIN
									ORG_Position ON 
									ORG_Position_Employee.PositionID = ORG_Position.ID INNER JOIN
									ORG_Unit ON ORG_Position.UnitID = ORG_Unit.ID 
							    	where ";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            string letStr = "";
            for (int rangindex = 0; rangindex < rangsCode.Length; rangindex++)
            {
                if (rangindex == 0)
                {
                    letStr = " (";
                }
                else
                {
                    letStr += " OR ";
                }
                letStr += " ( Org_Unit.Code Like ?) ";
                string codePattern = rangsCode[rangindex] + "%";
                parameters.Add(DbUtils.MakeNVarCharInParam("", codePattern, codePattern.Length));

            }
            if (letStr != "")
            {
                letStr += ")";
            }
            else
            {
                letStr = " (1=2)";
            }

            sqlstr += letStr + "))";

            if (startTime != "")
            {
                sqlstr = sqlstr + " AND Wf_biz_VacationInfo.beginTime >= ?";
                // The start bound is passed as an NVarChar string, not a DateTime; its size is its
                // length, at least 1.
                parameters.Add(DbUtils.MakeNVarCharInParam("", startTime, startTime == null ? 50 : Math.Max(startTime.Length, 1)));
            }
            if (stopTime != "")
            {
                // The end bound is pushed to 23:59 so requests ending during that day are kept: a
                // stop at midnight becomes 23:59 the same day. A request ending within the final
                // minute is still left out. If stopTime already carries a time of day, 23:59 is
                // added to it rather than replacing it.
                DateTime d = DateTime.Parse(stopTime);
                d = d.AddHours(23);
                d = d.AddMinutes(59);
                stopTime = d.ToString();
                sqlstr += " AND Wf_biz_VacationInfo.endTime <= ? ";
                parameters.Add(DbUtils.MakeDateTimeInParam("@endTime", d));
                DbUtils.RunSelectCommand(sqlstr, out dt, parameters.ToArray());
            }
            else
            {
                DbUtils.RunSelectCommand(sqlstr, out dt, parameters.ToArray());
            }

            if (dt != null)
            {
                return dt;
            }
            return null;
        }

        private void DoPostTrans(ProcessInstance processIns)
        {
            // For each active activity, an inactive one first has its work items cleared and is
            // then activated. Each work item's participants then receive the approval task, sent
            // as CurrentUser.
            ActivityInstanceCollection activityInstances = processIns.GetActiveActivityInstances();
            string title;
            string message;
            foreach (ActivityInstance activityInst in activityInstances)
            {
                title = Common.HRResource.GetResource("请审批请假申请！","009004025629");
                message = this.MakeMessageBody(activityInst);

                if (activityInst.State == ActivityInstanceState.Inactive)
                {
                    activityInst.ClearWorkItem();
                    activityInst.Active();
                }

                for (int i = 0; i < activityInst.WorkItems.Count; i++)
                {
                    WorkItem item = activityInst.WorkItems[i];
                    WorkflowUtils.SendTask(item.Participants, CurrentUser, title, message);
                }
            }
        }

        private string MakeMessageBody(ActivityInstance activityInst)
        {
            string message;
            // Builds the HTML body: a centred heading and a link to the form page for this
            // activity instance, opened in the same frame. The relative path resolves against the
            // page that shows the message.
            string parameter = "../FormManage/FormRander.aspx";
            parameter += "?ActivityInstanceId=" + activityInst.Id.ToString();
            message = "<br>";
            message = message + "<h2 align=\"center\">" + Common.HRResource.GetResource("请假申请!","009004025913") + "</h2>";
            message += "<br>";
            message += Common.HRResource.GetResource("单击","009004025626") + "<a href=\"" + parameter + "\"" + " target=_self> <span class='LinkFont'>此处</span> </a>填写面试结果";
            return message;
        }
    }
}
