/*
 * Handles the workflow for approving the hire of a job applicant, keyed by the interview ID stored
 * in the process data under the applicant-name field. Each save deletes the business data for the
 * process instance and then inserts a fresh row into HR_WF_Biz_RECEmploymentInfo, filled from the
 * form fields and the applicant's record. TempSaveData marks the interview as Hanlding. The
 * three-argument Handle saves the same way and then marks the interview as hired and Handled.
 * Ending the process by termination or rejection sets the interview back to UnHandle. The
 * notification hooks build their messages from the applicant's name.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.ExceptionSystem;
using Kingdee.ERP.HRMS.BusinessFacade.RCSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.ERP.HRMS.BusinessFacade;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 招聘：录用业务处理类
    /// </summary>
    public class RecEmploymentHandler : DefaultHandler
    {
        public RecEmploymentHandler() : base() { }

        /// <summary>
        /// Index returns this value, which sets this handler apart from the one with index 0.
        /// </summary>
        private static readonly int INDEX = 15;
        public override IBizInfoHandler NewInstance
        {
            get { return new RecEmploymentHandler(); }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        ///<summary>
        ///名称
        ///</summary>
        public override string Name
        {
            get { return HRResource.GetResource("招聘录用业务处理", "009004054387"); }
        }

        ///<summary>
        ///该处理业务对象的关信息表
        ///</summary>
        public override string TableName
        {
            // SaveDate inserts into this same table.
            get { return "HR_WF_Biz_RECEmploymentInfo"; }
        }

        private void SaveDate(ProcessInstance processIns, IProcessData data, Guid viewId)
        {
            // The interview ID leads to the applicant, which supplies Sex; the other columns come
            // from the process data.
            Guid applicantId = new InterView(viewId).ApplicantID;
            Applicant applicant = new Applicant(applicantId);
            // Dates are read as strings. An empty or null string becomes DateTime.MinValue. Any
            // other value goes through DateTime.Parse, which throws on text it cannot read.
            string birthday = data.GetString(GetKeyData(processIns.ProcessId, "出生日期"));
            string toPositionDate = data.GetString(GetKeyData(processIns.ProcessId, "到岗日期"));
            string sql = "";

            sql = @"insert into HR_WF_Biz_RECEmploymentInfo(ID,FInterviewID,FUnitID,FPositionID,FBirthday,
							FSex,FMainDiplomaID,FGraduateSchool,FSpeciality,FToPositionDate)
						   values(?,?,?,?,?,?,?,?,?,?)";
            // Parameters are positional, in the order of the column list. The row ID is the
            // process instance ID, so one instance maps to one row as long as the delete runs
            // first.
            IDbDataParameter[] paras = new IDbDataParameter[]{DbUtils.MakeGuidInParam("",processIns.Id),
															DbUtils.MakeGuidInParam("",viewId),
															DbUtils.MakeGuidInParam("",data.GetID(GetKeyData(processIns.ProcessId, "应聘部门"))),
															DbUtils.MakeGuidInParam("",data.GetID(GetKeyData(processIns.ProcessId, "应聘职位"))),
															DbUtils.MakeDateTimeInParam("",(birthday == null || birthday == ""?DateTime.MinValue:DateTime.Parse(birthday))),
															DbUtils.MakeInt32InParam("",applicant.Sex==""?0:int.Parse(applicant.Sex)),
															DbUtils.MakeInt32InParam("",Applicant.GetMainDiplomaId(data.GetString(GetKeyData(processIns.ProcessId, "最高学历")))),
															DbUtils.MakeNVarCharInParam("",data.GetString(GetKeyData(processIns.ProcessId, "毕业院校")),400),
															DbUtils.MakeNVarCharInParam("",data.GetString(GetKeyData(processIns.ProcessId, "专业")),100),
															DbUtils.MakeDateTimeInParam("",(toPositionDate == null || toPositionDate == ""?DateTime.MinValue:DateTime.Parse(toPositionDate)))
														};
            DbUtils.RunCommand(sql, paras);
        }

        /// <summary>
        /// Changes only the employment workflow status column on the interview row; all other
        /// interview fields stay as they are.
        /// </summary>
        private void UpdateWorkflowStatus(Guid viewId, int status)
        {
            string sql = "update rec_interview set FEmploymentWorkflowStatus=? where id=?";
            IDbDataParameter[] paras = new IDbDataParameter[]{
															DbUtils.MakeInt32InParam("",status),
															DbUtils.MakeGuidInParam("",viewId)
														};
            DbUtils.RunCommand(sql, paras);
        }

        /// <summary>
        /// This overload does nothing, so the call in DoAfterProcessComplate writes no business
        /// data. Storing happens in the pId overload.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {

        }

        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // The applicant-name key gives the display name through GetString and the interview ID
            // through GetID below.
            m_employeeName = data.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            m_employeePositionName = data.GetString(GetKeyData(processIns.ProcessId, "应聘职位"));
            m_employeeUnitName = data.GetString(GetKeyData(processIns.ProcessId, "应聘部门"));
            Guid viewId = data.GetID(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            // Stored rows for this instance are deleted before the insert; otherwise a second save
            // would insert another row with the same ID.
            DeleteBusinissData(processIns.Id);
            SaveDate(processIns, data, viewId);
            UpdateWorkflowStatus(viewId, (int)EmploymentWorkflowStatus.Hanlding);
            SaveUserField(pId, processIns.ProcessId, data);
        }
        /// <summary>
        /// Any exception is swallowed. Values read before the failure are kept and the rest stay as
        /// empty strings.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";

            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "应聘部门"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "应聘职位"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Repeats the TempSaveData storage steps but does not mark Hanlding. It then sets the
        /// interview's hire date to now, its status to hired and its workflow status to Handled,
        /// all saved in one Save.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            Guid viewId = data.GetID(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            DeleteBusinissData(processIns.Id);
            SaveDate(processIns, data, viewId);
            SaveUserField(pId, processIns.ProcessId, data);
            InterView interView = new InterView(viewId);
            interView.HireDate = DateTime.Now;
            interView.Status = (int)Kingdee.ERP.HRMS.Human.ApplicantStatus.hired;
            string toPositionDate = data.GetString(GetKeyData(processIns.ProcessId, "到岗日期"));
            // The interview's to-position date changes only when the form gives a non-empty value;
            // a value that cannot be read throws before Save.
            if (toPositionDate != null && toPositionDate != "")
                interView.ToPositionDate = DateTime.Parse(toPositionDate);
            interView.EmploymentWorkflowStatus = EmploymentWorkflowStatus.Handled;
            interView.Save();
        }

        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {

        }

        /// <summary>
        /// Termination only resets the workflow status; the stored business row and the interview's
        /// applicant status stay unchanged.
        /// </summary>
        public override void HandleOnTerminate(ProcessInstance processIns, IProcessData data)
        {
            Guid viewId = data.GetID(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            UpdateWorkflowStatus(viewId, (int)EmploymentWorkflowStatus.UnHandle);
        }

        /// <summary>
        /// A rejection also sets the applicant status to willingly, saved through the interview
        /// object rather than UpdateWorkflowStatus.
        /// </summary>
        public override void HandleOnNoPass(ProcessInstance processIns, IProcessData data)
        {
            Guid viewId = data.GetID(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            InterView interView = new InterView(viewId);
            interView.Status = (int)Kingdee.ERP.HRMS.Human.ApplicantStatus.willingly;
            interView.EmploymentWorkflowStatus = EmploymentWorkflowStatus.UnHandle;
            interView.Save();
        }

        /// <summary>
        /// No checks are made; every input passes with an empty message.
        /// </summary>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// The employee ID reported for this process is the interview ID, the same value used as
        /// viewId throughout.
        /// </summary>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            return data.GetID(GetKeyData(processID, "应聘人姓名"));
        }

        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            string empName = processIns.ProcessData.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            // Notifies approvers with the applicant's name filled into the resource template, then
            // runs the base hook.
            SendTask(processIns, String.Format(HRResource.GetResource("请审批{0}的录用申请！", "009004054388"), empName), HRResource.GetResource("录用申请", "009004054389"), HRResource.GetResource("查看审批", "009004025644"));
            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {

            string mailBody = "";
            string msgBody = "";
            string empName = processIns.ProcessData.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            msgBody = string.Format(HRResource.GetResource("答复: 请审批{0}的录用申请！", "009004054390"), empName);
            // The mail states that the applicant's application was sent back and links to the
            // restart page of this instance.
            mailBody = string.Format(GetMessageFrame(), string.Format(HRResource.GetResource("{0}的录用申请被打回", "009004054391"), empName), GetRestartUrl(processIns), HRResource.GetResource("查看原因", "009004025647"));
            SendMessage(processIns, msgBody, mailBody, new Conditions[] { Conditions.NoAgree, default(Conditions) });
        }

        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string mailBody = "";
            string msgBody = "";
            string empName = processIns.ProcessData.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            msgBody = string.Format(HRResource.GetResource(HRResource.GetResource("{0}的录用申请已经被批准", "009004054392"), "009004054392"), empName);

            mailBody = MakeMessageBody(processIns.StartActivityInstance, msgBody, HRResource.GetResource("查看结果", "009004025651"));
            SendMessage(processIns, msgBody, mailBody, new Conditions[] { Conditions.Agree, default(Conditions) });
            // The approval message is sent, but this Handle overload is empty, so completion
            // stores nothing further.
            Handle(processIns, processIns.ProcessData);
        }

        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            string empName = processIns.ProcessData.GetString(GetKeyData(processIns.ProcessId, "应聘人姓名"));
            // Approvers at the next activity get the same task as at creation, without the base
            // hook.
            SendTask(processIns, String.Format(HRResource.GetResource(HRResource.GetResource("请审批{0}的录用申请！", "009004054388"), "009004054388"), empName), HRResource.GetResource("录用申请", "009004054389"), HRResource.GetResource("查看审批", "009004025644"));
        }
    }
}
