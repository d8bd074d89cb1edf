/*
 * Writes the outcome of workflow callbacks back into the business records of several HR modules.
 * OnServiceProcessBreak and OnServiceProcessComplete switch on an upper-cased service identifier
 * and update the matching bill, position, plan, training or attendance record, usually writing 3
 * on a break and 2 on completion. OnAssignmentSubmitted runs after a task is submitted and acts
 * only once the run object is closed.completed. It then hands the result either to a service's
 * business-info handler or to OnServiceProcessComplete. Private helpers run the SQL for attendance
 * and salary bills, position plan status, training notes and holiday-limit recalculation, and use
 * the current web user where one is needed.
 */
using System;
using System.Collections.Generic;
using Kingdee.ERP.HRMS.BusinessFacade.RCSystem;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.BusinessFacade.TRSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.ATSSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 工作流业务回调方法实现
    /// </summary>
    public class WorkflowWebUtils
    {

        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public WorkflowWebUtils()
        {

        }


        #region 工作流服务方法中断工作流回调
        /// <summary>
        /// 工作流服务方法中断
        /// </summary>
        /// <param name="serviceId">方法标识</param>
        /// <param name="dataId">流程实例Id</param>
        public static void OnServiceProcessBreak(string serviceId, Guid dataId)
        {
            // ToUpper lets a lower-case identifier match the upper-case literals, and an unknown
            // identifier reaches default and changes nothing; a null serviceId throws
            // NullReferenceException here.
            switch (serviceId.ToUpper())
            {
                case "B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48": //年度人力资源规划
                    //更新单据状态
                    HRPlan hrplan = new HRPlan(dataId);
                    // The positions are loaded with the same dataId as the plan, and each position
                    // is saved before the plan header.
                    HRPlanPositionCollection pols = new HRPlanPositionCollection(dataId);
                    foreach (HRPlanPosition s in pols)
                    {
                        // The break path writes 3 to positions and plan, where the completion path
                        // writes 2 and also stamps ApproveDate.
                        s.ApproveStatus = 3;
                        s.Save();
                    }
                    hrplan.ApproveStatus = 3;
                    hrplan.Save();
                    break;

                case "2260C7D0-9A6B-4905-A277-31DCAC29E4E1"://人才需求申请 - 新增 和 修改
                    //更新单据状态
                    ReqApplication reqApp = new ReqApplication(dataId);
                    reqApp.Status = (int)ReqAppStatus.Rejected;
                    reqApp.Save();
                    // The application and its requested positions are updated by two separate
                    // calls, both using the Rejected value.
                    ReqApplication.UpdateReqPositionStatus(reqApp.ID, Convert.ToInt32(ReqAppStatus.Rejected));
                    break;

                case "063CC463-F5B4-4865-ADD7-963206A57EE8"://人才缺口分期解决计划 - 新增和修改
                    //更新单据状态
                    RecruitPlan recuitplan = new RecruitPlan(dataId);
                    recuitplan.ApproveStatus = 3;
                    recuitplan.Save();
                    break;

                case "060A37FE-E993-49AB-A382-DFCAFF8EAD86"://培训申请
                    //更新单据状态
                    TrainApplication.UpdateStatus(dataId.ToString(),3);
                    break;

                case "847AE1BB-F261-4C74-B2DB-766812011B2C"://培训总结
                    //更新单据状态
                    ActivitySummary.UpdateStatus(dataId.ToString(), 3);
                    break;

                case "1C879F98-047A-4F52-9169-A2735DDE5EE6"://培训通知
                    //更新单据状态
                    TrainActivity train = new TrainActivity(dataId);
                    train.RunStatus = 3;
                    train.Save();
                    break;

                case "CC23E83E-4E41-42B1-82BA-4C113949D92E"://培训计划
                    //更新单据状态
                    TrainPlan.UpdateStatus(dataId, 3);
                    break;

                case "BE2C4910-6C78-4094-9C2A-4EC4B502E755"://计划任务批量评价
                    //更新单据状态
                    SetWfBillStatus(dataId, 3);
                    break;

                case "289F8476-BE8A-4EB3-8D84-6C1EE86E2516"://进度批量设定
                    //更新单据状态
                    SetWfBillStatus(dataId, 3);
                    break;

                case "753AC3D9-0190-4C87-8020-8933F78F62E9"://下年度计划
                    //更新单据状态
                    SetYearlyHRPlanInfoStatus(dataId, 3);
                    break;

                case "51B0029C-391B-43C1-BAB9-141BA9EA9DB9"://请假应用
                    //更新单据状态
                    UpdateStatus(dataId, 6, 1);
                    ReCalcHolidayLimit(dataId, false);
                    break;
                case "29C816CC-658A-4E89-B19D-2B212FA7280D"://公出应用单
                    //更新单据状态
                    UpdateStatus(dataId, 6, 2);
                    break;
                case "EFBC1D1D-8B93-494F-8D29-354D885996BC"://加班应用
                    //更新单据状态
                    UpdateStatus(dataId, 6, 3);
                    break;
                case "D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F"://员工考勤修改应用
                    //更新单据状态
                    UpdateStatus(dataId, 6, 4);
                    break;
                // Unmatched identifiers are ignored.
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 上调通知
        /// </summary>
        /// <param name="obj"></param>
        private static void DoTrainActivityApp(params object[] obj)
        {
            // The single params argument is the dataId passed through trans.Run, turned back into
            // a Guid from its string form.
            Guid trainActivityID = new Guid(obj[0].ToString());
            TrainActivity trainActivity = new TrainActivity(trainActivityID);
            // Each row is one class of the activity: "Id" is the activity-class key used to load
            // details and participants, and "ClassId" is the value stored on each note.
            DataTable dataTable = TrainActivityClass.GetItemList(trainActivityID.ToString(), "");
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                Guid classID = new Guid(dataTable.Rows[i]["Id"].ToString());
                Guid trainClassID = new Guid(dataTable.Rows[i]["ClassId"].ToString());
                TrainActivityClass tac = new TrainActivityClass(classID);
                DataTable dt = ClassParticipator.GetEmployeeListByActivityClass(classID);

                // Channel and teacher are looked up once per class, and every participant of that
                // class gets the same pair.
                Guid TrainChannelId = TrainActivity.GetTheChanelId(classID, 1);
                Guid TrainTeacherId = TrainActivity.GetTheTeacherId(classID, 1);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    Guid employeeID = new Guid(dt.Rows[j]["EmployeeId"].ToString());
                    // Every participant gets a new EmpTrainNote with a freshly generated ID, so
                    // running this twice for the same activity creates a second set of notes.
                    EmpTrainNote hrTrainNote = new EmpTrainNote();
                   
                   
                    //生成train.EmpTrainNote
                    hrTrainNote.ID = Guid.NewGuid();
                    hrTrainNote.EmployeeID = employeeID;
                    hrTrainNote.ActivityID = trainActivityID;
                    hrTrainNote.ClassID = trainClassID;

                    hrTrainNote.CreateDate = DateTime.Now;
                    // New notes start with HasAttended 0, NoteStatus 0 and IsPass -1, and take
                    // dates and hours from the class plan.
                    hrTrainNote.HasAttended = 0;
                    hrTrainNote.StartDate = tac.PlanStartDate;
                    hrTrainNote.EndDate = tac.PlanEndDate;
                    hrTrainNote.NoteStatus = 0;

                    hrTrainNote.ClassType = tac.ClassCharacter;
                    hrTrainNote.TrainType = tac.TrainCharacter;
                    hrTrainNote.ClassHours = tac.PlanHours;
                    hrTrainNote.IsPass = -1;
                    string str = tac.TrainPlace;
                    // TrainPlace is cut to its first 50 characters, so a 60-character place keeps
                    // 50 and a 30-character place is stored whole.
                    hrTrainNote.TrainPlace = str.Length > 50 ? str.Substring(0, 50) : str;
                    // The class's bool flags are stored as 1 or 0 through GetInt.
                    hrTrainNote.HasCertificate = GetInt(tac.HasCertificate);
                    hrTrainNote.HasContract = GetInt(tac.HasContract);

                    hrTrainNote.ChannelID = TrainChannelId;
                    hrTrainNote.TeacherID = TrainTeacherId;

                    hrTrainNote.Save();
                }
            }
            // The activity is set to RunStatus 2 and stamped with the approval time only after
            // every class's notes are saved; the caller runs this method through RunInTransaction.
            trainActivity.RunStatus = 2;
            trainActivity.ApproveDate = DateTime.Now;
            trainActivity.Save();
        }

        /// <summary>
        /// Maps true to 1 and false to 0.
        /// </summary>
        private static int GetInt(bool value_)
        {
            int returnint = 0;
            if (value_)
            {
                returnint = 1;
            }

            return returnint;
        }

        /// <summary>
        /// 工作流服务方法结束
        /// </summary>
        /// <param name="serviceId">方法标识</param>
        /// <param name="dataId">流程实例Id</param>
        /// <param name="applicantId">审批人标识</param>
        /// <param name="feedback">审批意见</param>
        public static void OnServiceProcessComplete(string serviceId, Guid dataId, Guid applicantId, string feedback)
        {
            // The same identifiers as in OnServiceProcessBreak are matched, with completion codes
            // in place of break codes.
            switch (serviceId.ToUpper())
            {
                case "B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48": //年度人力资源规划
                    //更新单据状态
                    HRPlan hrplan = new HRPlan(dataId);
                    HRPlanPositionCollection pols = new HRPlanPositionCollection(dataId);
                    foreach (HRPlanPosition s in pols)
                    {
                        s.ApproveStatus = 2;
                        s.Save();
                    }
                    hrplan.ApproveStatus = 2;
                    // Only the completion path stamps ApproveDate on the plan header.
                    hrplan.ApproveDate = DateTime.Now;
                    hrplan.Save();
                    break;

                case "2260C7D0-9A6B-4905-A277-31DCAC29E4E1"://人才需求申请 - 新增 和 修改
                    //更新单据状态
                    ReqApplication reqApp = new ReqApplication(dataId);
                    // The Approved value goes both to the application and, through
                    // UpdateReqPositionStatus, to its positions.
                    reqApp.Status = (int)ReqAppStatus.Approved;
                    reqApp.Save();
                    ReqApplication.UpdateReqPositionStatus(reqApp.ID, Convert.ToInt32(ReqAppStatus.Approved));
                    break;

                case "063CC463-F5B4-4865-ADD7-963206A57EE8"://人才缺口分期解决计划 - 新增和修改
                    //更新单据状态
                    RecruitPlan recuitplan = new RecruitPlan(dataId);
                    recuitplan.ApproveDate = DateTime.Now;
                    recuitplan.ApproveStatus = 2;
                    recuitplan.Save();
                    break;

                case "060A37FE-E993-49AB-A382-DFCAFF8EAD86"://培训申请
                    //更新单据状态
                    TrainApplication.UpdateStatus(dataId.ToString(), 2);
                    break;

                case "847AE1BB-F261-4C74-B2DB-766812011B2C"://培训总结
                    //更新单据状态
                    ActivitySummary.UpdateStatus(dataId.ToString(), 2);
                    break;

                case "1C879F98-047A-4F52-9169-A2735DDE5EE6"://培训通知
                    //更新单据状态
                    RunInTransaction trans = new RunInTransaction();
                    RunInTransactionWithParamsDelegate doTrainActivityApp = new RunInTransactionWithParamsDelegate(DoTrainActivityApp);
                    trans.Run(doTrainActivityApp,dataId);
                    break;

                case "CC23E83E-4E41-42B1-82BA-4C113949D92E"://培训计划
                    //更新单据状态
                    TrainPlan.UpdateStatus(dataId, 2);
                    break;

                case "BE2C4910-6C78-4094-9C2A-4EC4B502E755"://计划任务批量评价
                    //更新单据状态
                   SetWfBillStatus(dataId,4);
                    break;

                case "289F8476-BE8A-4EB3-8D84-6C1EE86E2516"://进度批量设定
                    //更新单据状态
                    SetWfBillStatus(dataId, 4);
                    break;

                case "753AC3D9-0190-4C87-8020-8933F78F62E9"://下年度计划
                    //更新单据状态
                    SetYearlyHRPlanInfoStatus(dataId, 2);
                    break;
                case "51B0029C-391B-43C1-BAB9-141BA9EA9DB9"://请假应用
                    //更新单据状态
                    UpdateStatus(dataId, 5, 1);
                    // Holiday completion has three steps: the status update, a balance update with
                    // type 1, and a limit recalculation limited to lines with FIsAgree=0.
                    UpdateBalanceInfo(dataId, 1);
                    ReCalcHolidayLimit(dataId,true);
                    break;
                case "29C816CC-658A-4E89-B19D-2B212FA7280D"://公出应用单
                    //更新单据状态
                    UpdateStatus(dataId, 5, 2);
                    // Trips also update balances, with type 2, while overtime and attendance edits
                    // only update status.
                    UpdateBalanceInfo(dataId, 2);
                    break;
                case "EFBC1D1D-8B93-494F-8D29-354D885996BC"://加班应用
                    //更新单据状态
                    UpdateStatus(dataId, 5, 3);
                    break;
                case "D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F"://员工考勤修改应用
                    //更新单据状态
                    UpdateStatus(dataId, 5, 4);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 工作流任务提交后：流程已结束（closed.completed）时把审批结果交给业务。
        /// 服务申请（ServiceOperation.Submit 以流程实例 Id 启动，Wf_ProcessInstances 中有该实例）交给其服务的业务处理类，
        /// 存入批准的业务数据；其他模块的单据交给 OnServiceProcessComplete（流程定义所属服务，单据 Id 即运行对象的键）。
        /// </summary>
        /// <param name="assignmentId">已提交的任务（t_wf_runassignment.FID）</param>
        public static void OnAssignmentSubmitted(string assignmentId)
        {
            DataTable dt;
            // The assignment is joined to its run object by process instance key, and only rows in
            // the closed.completed state are returned. The LEFT joins leave FServiceID or
            // InstanceId NULL when no definition or Wf_ProcessInstances row exists, and those
            // NULLs pick the branch below. The parameter length of 36 fits a hyphenated Guid
            // string.
            DbUtils.RunSelectCommand(@"SELECT o.FKey, o.FProcessID, d.FServiceID, p.Id AS InstanceId
                FROM t_wf_runassignment a INNER JOIN t_wf_runobject o ON o.FKey = a.FProcessInstID
                LEFT JOIN t_Wf_DefProcess d ON d.FProcessID = o.FProcessID
                LEFT JOIN Wf_ProcessInstances p ON p.Id = o.FKey
                WHERE a.FID = ? AND o.FState = 'closed.completed'", out dt, DbUtils.MakeNVarCharInParam("FID", assignmentId, 36));
            // No row means the assignment is unknown or its process is not yet closed.completed,
            // so nothing happens.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            // Only the first returned row is used.
            DataRow row = dt.Rows[0];
            // A non-null InstanceId, meaning the run-object key also exists in
            // Wf_ProcessInstances, takes precedence over FServiceID.
            if (!(row["InstanceId"] is DBNull))
            {
                Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetServiceByProcessId(row["FProcessID"].ToString());
                // When no service matches the process id, nothing is done, and the FServiceID
                // branch is not tried as a fallback.
                if (service != null)
                {
                    // The handler receives the loaded instance, its ProcessData and its Id.
                    ProcessInstance processIns = ProcessInstanceFactory.Instance.GetProcessInstance(new Guid(row["InstanceId"].ToString()));
                    service.BizInfoHandler.Handle(processIns, processIns.ProcessData, processIns.Id);
                }
            }
            else if (!(row["FServiceID"] is DBNull))
            {
                // FKey becomes dataId, the current user is passed as applicant and feedback is
                // null. When both InstanceId and FServiceID are NULL, nothing is called.
                OnServiceProcessComplete(row["FServiceID"].ToString(), new Guid(row["FKey"].ToString()), CurrentUser(), null);
            }
        }

        private static Guid CurrentUser()
        {
            // Without a current user name this returns Guid.Empty; otherwise it returns the ID of
            // the user looked up by name.
            string currentUserName = WebUtils.GetCurrentUserName();

            if (currentUserName != null)
                return User.GetUser(currentUserName).ID;
            else
                return Guid.Empty;
        }

        /// <summary>
        /// 将需求计划状态,设置成指定值
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <param name="status"></param>
        private static void SetYearlyHRPlanInfoStatus(Guid orgUnitId, int status)
        {
            // The unit's Code, not its id, selects the position plan rows, and each row's
            // PositionID receives the same status.
            OrganizationalUnit org = OrganizationalUnit.GetOrganizationalUnit(orgUnitId);
            string strOrgUnitCode = org.Code;
            DataTable dt = Position.GetPositionPlanInfo(strOrgUnitCode);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Guid PositionID = new Guid(dt.Rows[i]["PositionID"].ToString());
                Position.SetHrPlanCheckStatus(PositionID,status);
            }            
        }

        /// <summary>
        /// 将指定报表单据状态，设置成指定值
        /// </summary>
        /// <param name="billId"></param>
        private static void SetWfBillStatus(Guid billId,int status)
        {
            // The batch updates the salary bill's FState and its default-amount rows' FStatus. Its
            // four parameters fill the four ? placeholders in the order they are listed.
            string strSql = "";            
            strSql = @"
						Update HR_PL_WfSalaryBill Set FState=? Where ID=?;
						Update HR_PL_SalaryLayout_DefAmount Set FStatus=? Where FBillID=?;
						";
            DbUtils.RunCommand(strSql, DbUtils.MakeInt32InParam("FState", status),
                                        DbUtils.MakeGuidInParam("FBillID", billId),
                                        DbUtils.MakeInt32InParam("FStatus", status),
                                        DbUtils.MakeGuidInParam("ID", billId));
        }


        /// <summary>
        /// 根据用户ID获取员工ID
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <returns>员工ID</returns>
        private static Guid GetEmployeeIDbyUserID(Guid userid)
        {
            Guid EmplID = Guid.Empty;
            string strSql = "SELECT FEmpID AS Em_ID from HRMS_Users Where ID = ? ";
            object o = DbUtils.RunScalarCommand(strSql, DbUtils.MakeGuidInParam("UserID", userid));
            // Guid.Empty is returned when no user row exists or its FEmpID is empty.
            if (o != null && o.ToString() != "")
                EmplID = new Guid(o.ToString());
            return EmplID;
        }

        /// <summary>
        /// 更新弹性工作制中的请假，公出，加班，考勤单据情况
        /// </summary>
        /// <param name="subBillID">内部单据ID</param>
        /// <param name="status">单据状态,5为单据的审批通过状态，6为单据的驳回状态</param>
        /// <param name="flag">单据类型 1，请假，2 公出，3 加班,4 考勤修改</param>
        private static void UpdateStatus(Guid subBillID, int status, int flag)
        {
            // CurrentUser yields Guid.Empty outside a web user context.
            Guid currentUserID = CurrentUser();
            DateTime currentDateTime = DateTime.Now;
            Guid operatorID = GetEmployeeIDbyUserID(currentUserID);
            string strSql = "";
            string tablename = "";
            // Detail rows receive the raw status (5 or 6), while the HR_WF_Bill header receives 2
            // for 5 and 3 for 6; any other value passes through unchanged.
            int operateStatus = status;
            if (status == 5)
                operateStatus = 2;
            // 当新加工作流流程处理处于驳回或放弃状态
            if (status == 6)
                operateStatus = 3;
            // flag picks the detail table, and the same name is reused by the header update below.
            // A flag outside 1 to 4 leaves strSql and tablename empty.
            switch (flag)
            {
                case 1:
                    // The first statement sets FStatus from FIsAgree: lines with 1 get the passed
                    // status and lines with 0 get 6. The second sets 4 on leaves whose employee
                    // already has an HR_ATS_EmpCalcAttend row with fstatus=2 on a day between
                    // FLeaveDate and FEndTime.
                    strSql = @"
						Update  HR_ATS_Holiday Set  FStatus = case when FIsAgree=1 then ? when FIsAgree=0 then 6 end Where FSubBillID = ?	
					    Update  HR_ATS_Holiday Set FStatus = 4 Where FHolidayID in ( Select Distinct a.FHolidayID From (
							Select  * From hr_ats_Holiday  where FSubBillID = ? ) a
							Inner join HR_ATS_EmpCalcAttend  b on a.fempid=b.fempid 
							And b.FAttendDay between a.FLeaveDate and a.FEndTime and b.fstatus=2 )                         
                        ";
                    tablename = "HR_ATS_Holiday";
                    break;
                case 2:
                    strSql = @"
						Update  HR_ATS_Trip Set FStatus =case when FIsAgree=1 then ? when FIsAgree=0 then 6 end Where FSubBillID = ?;
						Update  HR_ATS_Trip Set FStatus = 4 Where FTripID in ( Select Distinct a.FTripID From (
							Select  * From hr_ats_Trip  where FSubBillID = ? ) a
							Inner join HR_ATS_EmpCalcAttend  b on a.fempid=b.fempid 
							And b.FAttendDay between a.FTripDate and a.FEndTime and b.fstatus=2 )";
                    tablename = "HR_ATS_Trip";
                    break;
                case 3:
                    strSql = @"
						Update  HR_ATS_OvertimeInfo Set FStatus =case when FIsAgree=1 then ? when FIsAgree=0 then 6 end Where FSubBillID = ?;
						Update  HR_ATS_OvertimeInfo Set FStatus = 4 Where FOverTimeID in ( Select Distinct a.FOverTimeID From (
							Select  * From HR_ATS_OvertimeInfo  where FSubBillID = ? ) a
							Inner join HR_ATS_EmpCalcAttend  b on a.fempid=b.fempid 
							And b.FAttendDay between a.FDateTime and a.FEndTime and b.fstatus=2 )";
                    tablename = "HR_ATS_OvertimeInfo";
                    break;
                case 4:
                    // Attendance edits match the calculated day by equality on FAttendDay instead
                    // of by a date range.
                    strSql = @"
						Update  HR_ATS_EmpEditAttend Set FStatus =case when FIsAgree=1 then ? when FIsAgree=0 then 6 end Where FSubBillID = ?;
						Update  HR_ATS_EmpEditAttend Set FStatus = 4 Where FID in ( Select Distinct a.FID From (
							Select  * From HR_ATS_EmpEditAttend  where FSubBillID = ? ) a
							Inner join HR_ATS_EmpCalcAttend  b on a.fempid=b.fempid 
							And b.FAttendDay = a.FAttendDay and b.fstatus=2 )";
                    tablename = "HR_ATS_EmpEditAttend";
                    break;
            }

            // The three parameters fill, in order, the status in the CASE, the sub-bill id in the
            // first WHERE and the sub-bill id in the subquery.
            DbUtils.RunCommand(strSql, DbUtils.MakeInt32InParam("FStatus", status),
                                       DbUtils.MakeGuidInParam("FSubBillID", subBillID),
                                       DbUtils.MakeGuidInParam("FSubBillID", subBillID));
            // The parent FBillID is found through the sub-bill, and HR_WF_Bill is updated only
            // when no row of that bill still has status 1, 2 or 4. For example, if one sibling
            // sub-bill is still 1, or a line was set to 4 above, the header stays unchanged.
            string strSql1 = string.Format
                (@"
            Declare @BillID uniqueidentifier
            Select @BillID = FBillID From {0} Where FSubBillID = ?
            IF NOT Exists(Select 1 From {0} Where FBillID = @BillID And (FStatus = 1 OR FStatus =2 OR FStatus =4 ))
            Begin
              Update HR_WF_Bill Set FStatus = ? Where FBillID = @BillID
            End
            ", tablename);
            // 更新工作流中的当前单据状态
            DbUtils.RunCommand(strSql1, DbUtils.MakeGuidInParam("FSubBillID", subBillID), DbUtils.MakeInt32InParam("FStatus", operateStatus));
        }


        /// <summary>
        /// The balance update is delegated to ATSFlowObjBF.UpdateDetailBalance; callers pass type 1
        /// for holidays and 2 for trips.
        /// </summary>
        private static void UpdateBalanceInfo(Guid subBillID, int type)
        {
            ATSFlowObjBF flowObjBF = new ATSFlowObjBF();
            flowObjBF.UpdateDetailBalance(subBillID, type);
        }

        private static void ReCalcHolidayLimit(Guid subBillID, bool isAgree)
        {
            //查询应用单状态，如果是审批，结果返回重算额度
            string sqlStr = string.Empty;
            // On approval only employees whose lines have FIsAgree=0 are selected; on a break
            // every employee on the sub-bill is.
            if (isAgree)
            {
                sqlStr = @"select FEmpID from  hr_ats_holiday  
                               where FIsAgree=0 AND FSubBillID = ?";
            }
            else
            {
                sqlStr = @"select FEmpID from  hr_ats_holiday  
                               where FSubBillID = ?";
            }
            DataTable databl = new DataTable();
            DbUtils.RunSelectCommand(sqlStr, out databl, DbUtils.MakeGuidInParam("FSubBillID", subBillID));
            // With no matching employees, no recalculation runs.
            if (databl != null&&databl.Rows.Count>0)
            {
                string empIDStr = string.Empty;
                foreach (DataRow dr in databl.Rows)
                {
                    // The ids are joined with commas and the trailing comma is removed, so rows A
                    // and B give "A,B"; duplicate employees are not removed.
                    empIDStr=empIDStr+dr["FEmpID"].ToString()+",";
                }
                empIDStr=empIDStr.Substring(0,empIDStr.Length-1);
                //获取假期额度的汇总公式
                FormulaSetting fs = new FormulaSetting();
                // The recalculation runs only when a holiday-limit formula id greater than 0 is
                // configured.
                int holidayLimitSetID = fs.GetHolidayLimitFormulaAsSysParam();
                if (holidayLimitSetID > 0)
                {
                    Dictionary<int, object> parmList = new Dictionary<int, object>();
                    // The range spans three calendar years: if the current year is Y, it runs from
                    // 1 January of Y-1 to 31 December of Y+1.
                    parmList[1] = DateTime.Parse(DateTime.Now.AddYears(-1).Year + "-01-01");
                    parmList[2] = DateTime.Parse(DateTime.Now.AddYears(1).Year + "-12-31");
                    parmList[3] = empIDStr;
                    // Keys 1, 2 and 3 are converted to the formula's parameter ids before it is
                    // calculated.
                    fs.FormulaCalculate(holidayLimitSetID, fs.ConvertToParameterIDValues(holidayLimitSetID, parmList));
                }
            }
        }
    }
}
