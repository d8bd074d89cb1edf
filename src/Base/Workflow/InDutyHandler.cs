/*
 * Runs the onboarding approval business type for the workflow engine. When a process instance is
 * saved, it reads the employee, organisational unit, position and entry date from the form data by
 * their field labels. It replaces the business row in Wf_biz_InDutyInfo with these values, saves
 * custom fields, and writes the employee's ProcessStatus. A temporary save sets the status to 1,
 * and the final Handle path then sets it to 2. DoCheckData reads that status back and refuses to
 * start a new process while it is 1. The lifecycle hooks are empty overrides.
 */
using System;
using System.Data;
using System.Text;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.ERPSystem;
using Kingdee.K3.HR.Common.Modal;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 入职手续审批控制类
    /// </summary>
    public class InDutyHandler : DefaultHandler
    {

        /// <summary>
        /// Business-type number that this handler reports through Index.
        /// </summary>
        private static readonly int INDEX = 12;

        public InDutyHandler()
            : base()
        {

        }

        #region 抽象属性和抽象方法
        /// <summary>
        /// 业务类型
        /// </summary>
        public override int Index
        {
            get { return InDutyHandler.INDEX; }
        }

        /// <summary>
        /// 业务名称
        /// </summary>
        public override string Name
        {
            get { return "入职手续审批"; }
        }
        /// <summary>
        /// 表名
        /// </summary>
        public override string TableName
        {
            get
            {
                return "Wf_biz_InDutyInfo";
            }
        }

        /// <summary>
        /// 创建控制类事例
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            // Returns a new handler on each call, so the employee name, unit and position fields
            // written in TempSaveData are not shared between callers.
            get { return new InDutyHandler(); }
        }

        /// <summary>
        /// 入职时更新职员的流程状态
        /// </summary>
        /// <param name="empId"></param>
        /// <param name="status"></param>
        public void UpdateEmploeePorcessStatus(Guid empId, int status)
        {
            // ProcessStatus is 1 after TempSaveData and 2 after the full Handle; DoCheckData
            // treats 1 as "onboarding approval in progress".
            string exSql = "update hm_employees set ProcessStatus=? where em_id=?";
            DbUtils.RunCommand(exSql,
                DbUtils.MakeInt32InParam("status", status),
                DbUtils.MakeGuidInParam("empid", empId));
        }
        #endregion

        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            // Uses the process instance ID as the business row key, so delete and insert in
            // TempSaveData target the same row.
            Handle(processIns, data, processIns.Id);
        }

        #region 保存业务数据
        /// <summary>
        /// 临时保存业务数据
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="data"></param>
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Deletes any earlier row for this instance first, so saving the same instance again
            // replaces its row instead of adding a second one.
            this.DeleteBusinissData(processIns.Id);
            string exSql = @"
                        INSERT INTO Wf_biz_InDutyInfo
                            (ID, EM_ID, EmployeeName, PositionID, PositionName,	 UnitID, UnitName,InPosDate)  
                        VALUES (?,?,?,?,?,?,?,?)";

            // Form fields are found by their display labels, so these strings must match the field
            // names in the process form definition exactly.
            ProcessFormKeyData emplyeee = GetKeyData(processIns.ProcessId, "职员姓名");
            ProcessFormKeyData ouName = GetKeyData(processIns.ProcessId, "所属组织单元");
            ProcessFormKeyData ouPosition = GetKeyData(processIns.ProcessId, "入职职位");
            Guid empid = data.GetID(emplyeee);
            m_employeeName = data.GetString(emplyeee);
            m_employeeUnitName = data.GetString(ouName);
            m_employeePositionName = data.GetString(ouPosition);

            // Parameters are positional and follow the column order of the INSERT. The three text
            // values are passed with a size of 50.
            DbUtils.RunCommand(exSql,
                 DbUtils.MakeGuidInParam("Id", pId),                 
                DbUtils.MakeGuidInParam("EmplyeeID", empid),
                DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(emplyeee), 50),
                DbUtils.MakeGuidInParam("PositionID", data.GetID(ouPosition)),
                DbUtils.MakeNVarCharInParam("PositionName", data.GetString(ouPosition), 50),
                 DbUtils.MakeGuidInParam("OrgUnitID", data.GetID(ouName)),
                 DbUtils.MakeNVarCharInParam("OrgUnitName", data.GetString(ouName), 50),
                DbUtils.MakeDateTimeInParam("InPosDate", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "入本职位日期"))))
                );

            // Marks the employee as being in onboarding approval, the state DoCheckData blocks on.
            UpdateEmploeePorcessStatus(empid, 1);
            //保存自定义字段
           this.SaveUserField(pId, processIns.ProcessId, data);
        }



        public override void Handle(ProcessInstance processIns, IProcessData data,Guid pId)
        {
            // Order matters: TempSaveData sets the status to 1 and this line then overwrites it
            // with 2. Swapping the two calls would leave the employee stuck at 1.
            this.TempSaveData(processIns, data, pId);
            Guid empID = data.GetID(GetKeyData(processIns.ProcessId, "职员姓名"));
            UpdateEmploeePorcessStatus(empID, 2);
            // Passes the employee, process definition ID and process instance ID on to the base
            // class's related-employee save.
            this.SaveRefEmpInfo(empID, processIns.ProcessId, processIns.Id, data);

        }

        /// <summary>
        /// 保存业务数据
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="data"></param>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            // userAccount is not used; this overload takes the same save path as the others.
            Handle(processIns, data, processIns.Id);
        }
        #endregion

        #region 检查数据
        /// <summary>
        /// 检查是否可以发起流程
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // An empty status is read as 0. A non-numeric status fails the check and returns the
            // raw text as the message. Only 1 blocks. For example, "2" (a finished onboarding)
            // parses to 2 and the check passes with a null message.
            Guid empID = data.GetID(GetKeyData(processId, "职员姓名"));
            string processStatus = Employee.GetEmployeeProcessStatus(empID);
            if (processStatus == "")
            {
                processStatus = "0";
            }
            int t;
            try
            {
                t = int.Parse(processStatus);
            }
            catch
            {
                message = processStatus;
                return false;
            }

            if (t == 1)//1入职手续流程实施中
            {
                message = HRResource.GetResource("当前职员正处于入职手续流程审批中，不能重复发起！", "009004025701");
                return false;
            }
            message = null;
            return true;
        }

        #endregion

        #region 业务控制管理
        /// <summary>
        /// 业务流程受控人员
        /// </summary>
        /// <param name="processID"></param>
        /// <param name="data"></param>
        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            // The controlled employee is the one chosen in the employee-name form field.
            return data.GetID(GetKeyData(processID, "职员姓名"));
        }
        /// <summary>
        /// 工作流实例创建后
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {

        }

        /// <summary>
        /// 工作流重新创建后
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {

        }

        /// <summary>
        /// 工作流完成后
        /// </summary>
        /// <param name="processIns"></param>
        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {

        }

        /// <summary>
        /// 完成一步活动时
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="from"></param>
        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {

        }

        #endregion

        /// <summary>
        /// 工作流进行中列表获取经办人信息
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="data"></param>
        /// <param name="empName"></param>
        /// <param name="empUnitName"></param>
        /// <param name="empPosition"></param>
        public override void GetHandleEmpInfo(ProcessInstance processIns,
            IProcessData data, out string empName,
            out string empUnitName, out string empPosition)
        {
            // The outputs are set to empty strings before the try, so they are always assigned.
            // Because the catch swallows any failure, a lookup error can leave later fields empty
            // while earlier ones are already filled.
            empUnitName = "";
            empName = "";
            empPosition = "";
            try
            {
                empName = data.GetString(GetKeyData(processIns.ProcessId, "职员姓名"));
                empUnitName = data.GetString(GetKeyData(processIns.ProcessId, "所属组织单元"));
                empPosition = data.GetString(GetKeyData(processIns.ProcessId, "入职职位"));
            }
            catch
            {
            }
        }
    }
}
