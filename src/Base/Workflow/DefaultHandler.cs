/*
 * Provides the shared base for workflow business handlers. Subclasses supply the identity (Index,
 * Name, TableName) and the abstract process hooks. This class supplies the defaults: start actors,
 * participant checks before instance creation and transitions, row deletion and existence tests on
 * TableName, copying service variants into process variants, and sending messages or tasks to
 * work-item participants. Several helpers write form data back to tables: editable employee
 * fields, custom user fields, position headcount counters, work type, job level and job level
 * history. CurrentUser is resolved from the web context on every access, and equality and hashing
 * depend on Index alone.
 */
using System;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
using Kingdee.ERP.HRMS.BusinessFacade.OutOfPosition;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.Erp.Base.Workflow.Model;
using System.Collections;
using System.Data;
using System.Xml;
using System.Text;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.OutOfPosition;
using Kingdee.ERP.HRMS.BusinessFacade.BizEntity;

using Kingdee.ERP.HRMS.Base.Workflow.BizEntity;



namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Handlers compare equal whenever their Index values match, so Index acts as the identity of a
    /// handler type in any hashed collection.
    /// </summary>
    public abstract class DefaultHandler : IBizInfoHandler
    {
        /// <summary>
        /// The three name fields start empty and are exposed read-only below. Nothing in this class
        /// assigns them afterwards, so they hold values only if a subclass sets them.
        /// </summary>
        protected string m_employeeName = "";
        protected string m_employeeUnitName = "";
        protected string m_employeePositionName = "";

        protected DefaultHandler()
        { }

        #region IBizInfoHandler 成员

        public abstract IBizInfoHandler NewInstance
        {
            get;
        }

        /// <summary>
        /// Index is the only input to Equals and GetHashCode, so two handler types that share an
        /// Index are indistinguishable to those methods.
        /// </summary>
        public abstract int Index
        {
            get;
        }

        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// TableName is concatenated into the SQL of DeleteBusinissData, IsExistBusinissDataById,
        /// SaveUserField and SetWorkflowManageUnit. It is also the lookup key for custom fields in
        /// SaveUserField, so it must name an existing table.
        /// </summary>
        public abstract string TableName
        {
            get;
        }

        public abstract void Handle(ProcessInstance processIns, IProcessData data);

        public abstract void Handle(ProcessInstance processIns, IProcessData data, Guid pId);

        public abstract void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId);

        public abstract void Handle(ProcessInstance processIns, IProcessData data, string userAccount);

        public abstract void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from);

        public abstract void DoAfterProcessComplate(ProcessInstance processIns);

        public abstract void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from);

        public abstract void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition);

        public abstract bool DoCheckData(Guid processId, IProcessData data, out string message);

        public abstract Guid GetProcessEmpID(Guid processID, IProcessData data);

        /// <summary>
        /// Returns the culture name reported by HRResource, read again on each access rather than
        /// cached.
        /// </summary>
        protected string CurrentLanguage
        {
            get
            {
                return HRResource.GetCultureInfo().Name;
            }
        }

        /// <summary>
        /// Resolved on every access from the web request's user name. It is null when there is no
        /// current account name, and otherwise whatever User.GetUser yields. Callers that read
        /// CurrentUser.ID, such as the SendMessage and SendTask helpers, therefore require a
        /// logged-in user.
        /// </summary>
        protected User CurrentUser
        {
            get
            {
                string account = WebUtils.GetCurrentUserName();
                if (account != null)
                {
                    return User.GetUser(account);
                }

                return null;
            }
        }

        /// <summary>
        /// Resolves an explicitly given account instead of the web context. It throws a localized
        /// exception when the account has no user, so the userAccount overloads fail before a null
        /// actor can be added.
        /// </summary>
        protected User GUIUser(string userAccount)
        {
            User user = User.GetUser(userAccount);
            if (user == null)
            {
                throw new Exception(HRResource.GetResource("操作员帐号不是人力资源系统帐号", "009004025623"));
            }

            return user;
        }

        /// <summary>The employee with this id; refuses, with the deleted-employee message, an id that has none.</summary>
        protected Employee ExistingEmployee(Guid employeeID)
        {
            Employee employee = Employee.GetEmployee(employeeID);
            if (employee == null)
            {
                throw new Exception(string.Format(HRResource.GetResource("Guid为[{0}]的职员不存在，可能已被删除！", "009004053954"), employeeID.ToString()));
            }
            return employee;
        }

        public string EmployeeName
        {
            get { return m_employeeName; }
        }

        public string EmployeeUnitName
        {
            get { return m_employeeUnitName; }
        }

        public string EmployeePositionName
        {
            get { return m_employeePositionName; }
        }

        /// <summary>
        /// Deletes the row with the given ID from this handler's TableName. The id is bound as a
        /// parameter, while the table name is part of the SQL text.
        /// </summary>
        public virtual void DeleteBusinissData(Guid id)
        {
            string sql = "delete from " + this.TableName + " where ID = ?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("id", id));
        }

        /// <summary>
        /// Same delete against a table chosen by the caller, for data kept outside TableName.
        /// </summary>
        public virtual void DeleteBusinissData(string tableName, Guid id)
        {
            string sql = "delete from " + tableName + " where ID = ?";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("id", id));
        }

        /// <summary>
        /// A null result table and an empty one both count as not present.
        /// </summary>
        public virtual bool IsExistBusinissDataById(Guid id)
        {
            DataTable table;
            string sql = "select 1 from " + this.TableName + " where ID = ?";
            DbUtils.RunSelectCommand(sql, out table, DbUtils.MakeGuidInParam("id", id));

            return table != null && table.Rows.Count > 0;
        }

        /// <summary>
        /// No-op defaults for update, termination and rejection; subclasses override the ones they
        /// need.
        /// </summary>
        public virtual void UpdateBusinissData(ProcessInstance processIns, IProcessData data)
        { }

        public virtual void HandleOnTerminate(ProcessInstance processIns, IProcessData data)
        { }

        public virtual void HandleOnNoPass(ProcessInstance processIns, IProcessData data)
        { }

        /// <summary>
        /// The web user becomes the start actor. With no logged-in account, CurrentUser is null and
        /// that null is what AddActor receives.
        /// </summary>
        public virtual void SetStartActivityInsActors(ActivityInstance activityIns, IProcessData data)
        {
            activityIns.AddActor(this.CurrentUser);
        }

        /// <summary>
        /// Overload for callers that name the account explicitly; GUIUser throws when the account
        /// is unknown, so no actor is added in that case.
        /// </summary>
        public virtual void SetStartActivityInsActors(ActivityInstance activityIns, IProcessData data, string userAccount)
        {
            activityIns.AddActor(this.GUIUser(userAccount));
        }

        /// <summary>
        /// Both defaults accept every key data item; overrides can narrow the set.
        /// </summary>
        public virtual bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
        {
            return true;
        }

        public virtual bool IsNeededKeyData(ProcessFormKeyData keyData)
        {
            return true;
        }

        /// <summary>
        /// Two checks run in order. First, the process must accept the current user as a starter
        /// with handlers for its nodes. Only if that passes are the form keys that drive the start
        /// activity's participants validated. Both branches assign message, because
        /// CheckActivityParticipant sets it on every return.
        /// </summary>
        public virtual bool CheckBeforeProcessInsCreated(Process process, IProcessData data, out string message)
        {
            if (!process.IsValidToCreateProcessInstance(CurrentUser))
            {
                message = HRResource.GetResource("流程某节点无相应处理人", "009004025624");
                return false;
            }

            return CheckActivityParticipant(process.StartActivity, data, out message);
        }

        /// <summary>
        /// Performs only the first check of CheckBeforeProcessInsCreated; the form's participant
        /// keys are not examined, so success always reports a null message.
        /// </summary>
        public virtual bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message)
        {
            if (!process.IsValidToCreateProcessInstance(CurrentUser))
            {
                message = HRResource.GetResource("流程某节点无相应处理人", "009004025624");
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// Validates the participant-driving form keys of the activity definition this instance was
        /// created from.
        /// </summary>
        public virtual bool CheckBeforeActivityInsTrans(ProcessInstance processIns, ActivityInstance activityInst, IProcessData data, out string message)
        {
            return CheckActivityParticipant(activityInst.Definition, data, out message);
        }

        /// <summary>
        /// The business object is the first actor of the start activity, or null when that activity
        /// has no actors. GetBizObjectName builds on this.
        /// </summary>
        public virtual User GetBizObject(ProcessInstance processIns)
        {
            UserCollection coll = processIns.StartActivityInstance.Actors;
            if (coll.Count > 0)
            {
                return processIns.StartActivityInstance.Actors[0];
            }

            return null;
        }

        /// <summary>
        /// All DefineKeyData overloads follow one flow. They load the variant list registered for
        /// the service's ID, then turn each row into a process variant through the matching
        /// CopyVariant overload.
        /// </summary>
        public virtual void DefineKeyData(Process process, Kingdee.ERP.HRMS.Human.Service service)
        {
            DataTable VariantList = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service.ID);
            CopyVariant(process, VariantList);
        }

        public virtual void DefineKeyData(Kingdee.Erp.Base.Workflow.Model.Process process, Kingdee.ERP.HRMS.Human.Service service)
        {
            DataTable VariantList = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service.ID);
            CopyVariant(process, VariantList);
        }

        public virtual void DefineKeyData(string processId, Kingdee.ERP.HRMS.Human.Service service)
        {
            DataTable VariantList = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service.ID);
            CopyVariant(processId, VariantList);
        }

        /// <summary>
        /// This overload passes connInfo both to the variant list lookup and to variant creation.
        /// </summary>
        public virtual void DefineKeyData(string processId, Kingdee.ERP.HRMS.Human.Service service, string connInfo, string lanType)
        {
            DataTable VariantList = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service.ID, connInfo);
            CopyVariant(processId, VariantList, connInfo, lanType);
        }

        /// <summary>
        /// A null instance throws ArgumentNullException. An instance already completed when this
        /// runs goes straight to DoAfterProcessComplate; otherwise nothing happens here.
        /// </summary>
        public virtual void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            if (processIns == null)
            {
                throw new ArgumentNullException();
            }

            if (processIns.IsCompleted)
            {
                DoAfterProcessComplate(processIns);
            }
        }

        #endregion

        #region Object 成员

        /// <summary>
        /// Any IBizInfoHandler with the same Index is equal, including implementations not derived
        /// from this class. Anything that is not a handler, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IBizInfoHandler)
            {
                if (this.Index == ((IBizInfoHandler)obj).Index)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returning Index keeps GetHashCode consistent with Equals: equal handlers always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Index;
        }

        #endregion

        /// <summary>
        /// Each row must provide the Name, Name_CHT, Name_EN, DataType and DefaultValue columns.
        /// ToString turns DBNull into an empty string. DataType is parsed as an int and cast to the
        /// enum, so a non-numeric value throws FormatException mid-loop; variants made for earlier
        /// rows are not undone here. An empty table creates nothing.
        /// </summary>
        protected void CopyVariant(Process process, DataTable VariantList)
        {
            for (int i = 0; i != VariantList.Rows.Count; i++)
            {
                string name = VariantList.Rows[i]["Name"].ToString();
                string name_cht = VariantList.Rows[i]["Name_CHT"].ToString();
                string name_en = VariantList.Rows[i]["Name_EN"].ToString();
                DataType dataType = (DataType)(int.Parse(VariantList.Rows[i]["DataType"].ToString()));
                string defaultValue = VariantList.Rows[i]["DefaultValue"].ToString();
                ProcessVariantFactory.Instance.CreateProcessVariant(process, dataType, name, name_cht, name_en, defaultValue);
            }
        }

        /// <summary>
        /// Identical row handling for the fully qualified Process parameter type.
        /// </summary>
        protected void CopyVariant(Kingdee.Erp.Base.Workflow.Model.Process process, DataTable VariantList)
        {
            for (int i = 0; i != VariantList.Rows.Count; i++)
            {
                string name = VariantList.Rows[i]["Name"].ToString();
                string name_cht = VariantList.Rows[i]["Name_CHT"].ToString();
                string name_en = VariantList.Rows[i]["Name_EN"].ToString();
                DataType dataType = (DataType)(int.Parse(VariantList.Rows[i]["DataType"].ToString()));
                string defaultValue = VariantList.Rows[i]["DefaultValue"].ToString();
                ProcessVariantFactory.Instance.CreateProcessVariant(process, dataType, name, name_cht, name_en, defaultValue);
            }
        }

        /// <summary>
        /// Identical row handling, but the variant is created by process id rather than by a
        /// Process object.
        /// </summary>
        protected void CopyVariant(string processId, DataTable VariantList)
        {
            for (int i = 0; i != VariantList.Rows.Count; i++)
            {
                string name = VariantList.Rows[i]["Name"].ToString();
                string name_cht = VariantList.Rows[i]["Name_CHT"].ToString();
                string name_en = VariantList.Rows[i]["Name_EN"].ToString();
                DataType dataType = (DataType)(int.Parse(VariantList.Rows[i]["DataType"].ToString()));
                string defaultValue = VariantList.Rows[i]["DefaultValue"].ToString();
                ProcessVariantFactory.Instance.CreateProcessVariant(processId, dataType, name, name_cht, name_en, defaultValue);
            }
        }

        /// <summary>
        /// Identical row handling; connInfo is passed as the factory's first argument so the
        /// variant is created through that connection.
        /// </summary>
        protected void CopyVariant(string processId, DataTable VariantList, string connInfo, string lanType)
        {
            for (int i = 0; i != VariantList.Rows.Count; i++)
            {
                string name = VariantList.Rows[i]["Name"].ToString();
                string name_cht = VariantList.Rows[i]["Name_CHT"].ToString();
                string name_en = VariantList.Rows[i]["Name_EN"].ToString();
                DataType dataType = (DataType)(int.Parse(VariantList.Rows[i]["DataType"].ToString()));
                string defaultValue = VariantList.Rows[i]["DefaultValue"].ToString();
                ProcessVariantFactory.Instance.CreateProcessVariant(connInfo, processId, dataType, name, name_cht, name_en, defaultValue);
            }
        }

        /// <summary>
        /// Gives the employee name of the start activity's first actor, or null when there is no
        /// such actor.
        /// </summary>
        protected string GetBizObjectName(ProcessInstance processIns)
        {
            User user = this.GetBizObject(processIns);
            if (user == null)
            {
                return null;
            }

            return user.EmployeeName;
        }

        /// <summary>
        /// Looks key data up by process and name through ProcessFormKeyData.GetInstance.
        /// </summary>
        protected ProcessFormKeyData GetKeyData(Process process, string name)
        {
            return ProcessFormKeyData.GetInstance(process, name);
        }

        public ProcessFormKeyData GetKeyData(Guid processId, string name)
        {
            return ProcessFormKeyData.GetInstance(processId, name);
        }

        /// <summary>
        /// Filters the given table for rows whose name column equals name, and wraps the first
        /// match as key data. It returns null when nothing matches; the name is inserted between
        /// quotes in the filter expression.
        /// </summary>
        protected ProcessFormKeyData GetKeyData(DataTable dt, string name)
        {
            DataRow[] drs = dt.Select("name='" + name + "'");
            if (drs.Length < 1)
            {
                return null;
            }
            return new ProcessFormKeyData(drs[0]);
        }

        /// <summary>
        /// Relative link to the workflow form in restart mode, keyed by the process instance id.
        /// </summary>
        protected string GetRestartUrl(ProcessInstance processInst)
        {
            return "../MessageCenter/WorkflowForm.aspx?Mode=restart&ProcessInstanceId=" + processInst.Id.ToString();
        }

        /// <summary>
        /// Relative link to the workflow form for one activity instance. MakeMessageBody and
        /// SendTask both use it.
        /// </summary>
        protected string GetFormUrl(ActivityInstance activityInst)
        {
            return "../MessageCenter/WorkflowForm.aspx?ActivityInstanceId=" + activityInst.Id.ToString();
        }

        /// <summary>
        /// The frame is a string.Format template with three slots: {0} is the centred title, {1}
        /// the link target, and {2} the text after the localized click-here link. Overrides must
        /// keep these placeholders because MakeMessageBody fills all three. Any literal braces in
        /// an override need doubling.
        /// </summary>
        protected virtual string GetMessageFrame()
        {
            string frame = "<br>";
            frame += "<h2 align=\"center\">{0}</h2>";
            frame += "<br>";
            frame += HRResource.GetResource("单击", "009004025626") + "<a href=\"{1}\" target=_self> <span class='LinkFont'>" + HRResource.GetResource("此处", "009004025627") + "</span> </a>{2}";
            return frame;
        }

        /// <summary>
        /// For each active activity instance, a body linking to that activity's form is built
        /// first. An inactive instance then has its work items cleared and is activated. Only after
        /// that are its work items read, and every participant of each work item is messaged with
        /// the current user as sender.
        /// </summary>
        protected virtual void SendMessage(ProcessInstance processIns, string subject, string title, string content)
        {
            ActivityInstanceCollection coll = processIns.GetActiveActivityInstances();
            foreach (ActivityInstance activityIns in coll)
            {
                string messageBody = MakeMessageBody(activityIns, title, content);
                if (activityIns.State == ActivityInstanceState.Inactive)
                {
                    activityIns.ClearWorkItem();
                    activityIns.Active();
                }

                for (int i = 0; i < activityIns.WorkItems.Count; i++)
                {
                    WorkItem wi = activityIns.WorkItems[i];
                    Message.SendMessages(wi.Participants, CurrentUser.ID, subject, messageBody);
                }
            }
        }

        /// <summary>
        /// Sends the same content to every given user, with the current user as sender.
        /// </summary>
        protected virtual void SendMessage(UserCollection users, string subject, string content)
        {
            Message.SendMessages(users, CurrentUser.ID, subject, content);
        }

        /// <summary>
        /// conditions are passed to ListReceiversOfProcess to filter the receivers configured for
        /// this process definition. Each configured receiver is bound to this instance before it
        /// sends, and the current user is passed as sender.
        /// </summary>
        protected void SendMessage(ProcessInstance processIns, string subject, string content, params Conditions[] conditions)
        {
            ArrayList processReceivers = ProcessOverReceiver.ListReceiversOfProcess(processIns.Definition.Id, conditions);
            if (processReceivers != null && processReceivers.Count > 0)//如果设置了流程消息接收人，只发给设置的接收人
            {
                foreach (ProcessOverReceiver receiver in processReceivers)
                {
                    receiver.ProcessInstance = processIns;
                    receiver.SendMessage(subject, content, CurrentUser);
                }
            }
            else//如果没有设置流程消息接收人，发给流程发起人
            {
                this.SendMessage(processIns.StartActivityInstance.Actors, subject, content);
            }

        }

        /// <summary>
        /// Follows the same activation and work-item steps as the first SendMessage overload, but
        /// sends tasks instead of plain messages. Each task carries the activity form URL and the
        /// activity instance id, so a recipient's task points at that exact step.
        /// </summary>
        protected virtual void SendTask(ProcessInstance processIns, string subject, string title, string content)
        {
            ActivityInstanceCollection coll = processIns.GetActiveActivityInstances();
            foreach (ActivityInstance activityIns in coll)
            {
                string messageBody = MakeMessageBody(activityIns, title, content);
                if (activityIns.State == ActivityInstanceState.Inactive)
                {
                    activityIns.ClearWorkItem();
                    activityIns.Active();
                }

                for (int i = 0; i < activityIns.WorkItems.Count; i++)
                {
                    WorkItem wi = activityIns.WorkItems[i];
                    Kingdee.ERP.HRMS.BusinessFacade.MessageSystem.Message.SendTasks(wi.Participants,
                                                                                    CurrentUser.ID,
                                                                                    subject,
                                                                                    messageBody,
                                                                                    GetFormUrl(activityIns),
                                                                                    activityIns.Id);
                }
            }
        }

        /// <summary>
        /// Returns the start activity's actor collection itself, not a copy made here.
        /// </summary>
        protected UserCollection GetStarters(ProcessInstance processIns)
        {
            return processIns.StartActivityInstance.Actors;
        }

        /// <summary>
        /// Assumes at least one start actor: unlike GetBizObject it indexes without checking Count.
        /// </summary>
        protected User GetStarter(ProcessInstance processIns)
        {
            return processIns.StartActivityInstance.Actors[0];
        }

        /// <summary>
        /// Resolves the named key data of the process definition and reads the employee id stored
        /// under it in the instance's form data. It returns that employee's user, or null when the
        /// key data or the employee is missing.
        /// </summary>
        protected User GetBizObject(ProcessInstance processIns, string name)
        {
            IProcessData data = processIns.ProcessData;
            ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(processIns.Definition, name);
            if (keyData == null)
            {
                return null;
            }

            Guid empId = data.GetID(keyData);
            Employee employee = Employee.GetEmployee(empId);
            if (employee == null)
            {
                return null;
            }

            return employee.User;
        }

        /// <summary>
        /// Only form keys that the process uses as participant sources are checked. For each such
        /// key the form must hold a non-empty id. Every activity driven by that key must then yield
        /// at least one user from its first participant definition, and those users must pass
        /// HasRelationPositionList. The first failure returns false with a message ending in the
        /// key's name. An activity with no such keys passes with a null message.
        /// </summary>
        protected bool CheckActivityParticipant(Activity activity, IProcessData data, out string message)
        {
            ArrayList formKeyList = ProcessFormKeyData.List(activity);
            if (formKeyList != null && formKeyList.Count > 0)
            {
                foreach (ProcessFormKeyData formKey in formKeyList)
                {
                    Process process = activity.Process;
                    if (formKey.IsUseAsActivityParticipant(process))
                    {
                        Guid id = data.GetID(formKey);
                        if (id == Guid.Empty)
                        {
                            message = HRResource.GetResource("请输入信息:", "009004025630") + formKey.Name;
                            return false;
                        }

                        // All activities whose participants come from this key are checked, not
                        // just the given activity, so a later step with no handler is caught
                        // before the flow reaches it.
                        ActivityCollection acList = ActivityFactory.Instance.GetActivityList(formKey);
                        for (int i = 0; i < acList.Count; i++)
                        {
                            // Only Participants[0] of each activity is resolved, using the same id
                            // that was verified as non-empty above.
                            UserCollection users = ParticipantUtils.GetUserList(acList[i].Participants[0], data.GetID(formKey), formKey);
                            if (users == null || users.Count < 1)
                            {
                                message = HRResource.GetResource("流程某节点无相应处理人。请更改信息:", "009004025625") + formKey.Name;
                                return false;
                            }

                            if (!ParticipantUtils.HasRelationPositionList(users, acList[i]))
                            {
                                message = HRResource.GetResource("流程某节点无相应处理人。请更改信息:", "009004025625") + formKey.Name;
                                return false;
                            }
                        }
                    }
                }
            }

            message = null;
            return true;
        }

        /// <summary>
        /// Fills the frame's slots in order: title, this activity's form URL, then the message
        /// text.
        /// </summary>
        protected string MakeMessageBody(ActivityInstance activityInst, string title, string message)
        {
            return string.Format(GetMessageFrame(), title, GetFormUrl(activityInst), message);
        }

        /// <summary>
        /// For exactly the two built-in names, application date and approval date, builds in-memory
        /// key data of type DateTime. It uses a one-row table with a fresh Id and this process's
        /// Id. Any other name returns null.
        /// </summary>
        protected ProcessFormKeyData GetTmpKeyData(Process process, string name)
        {
            ProcessFormKeyData keyData = null;
            if (name == "申请日期" || name == "审批日期")
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("Id");
                dt.Columns.Add("ProcessID");
                dt.Columns.Add("Name");
                dt.Columns.Add("DataType");
                dt.Rows.Add(Guid.NewGuid(), process.Id, name, (int)DataType.DateTime);
                keyData = new ProcessFormKeyData(dt.Rows[0]);
            }

            return keyData;
        }

        /// <summary>
        /// 保存异动中变动的职员简要信息到相关表中
        /// </summary>
        /// <param name="empId">异动职员ID</param>
        /// <param name="processId">流程ID</param>
        /// <param name="procInstId">流程实例ID</param>
        /// <param name="data"></param>
        public void SaveRefEmpInfo(Guid empId, Guid processId, Guid procInstId, IProcessData data)
        {
            // Selects this process's form items that map to an HM_Employees or HRMS_UserTable
            // column and are editable at one or more activities. Only those items are written back
            // to employee tables.
            string sql = @"select a.Id,a.SystemTableField,a.SystemRefObject from frm_formitems a
					inner join t_wf_defprocess b on a.formid=b.formid
					where b.FProcessID=? and (a.SystemTableField like 'HM_Employees%' or a.SystemTableField like 'HRMS_UserTable%')
					and exists(select * from Frm_FormItemActivities where formitemid=a.id and allowedit=1)";
            DataTable dtMap;
            DbUtils.RunSelectCommand(sql, out dtMap, DbUtils.MakeVarCharInParam("pid", processId.ToString(), 36));
            // With no mapped items, the form data is never converted to XML and nothing is
            // updated.
            if ((dtMap != null) && (dtMap.Rows.Count > 0))
            {
                // Caches the initiator's employee id for items without SystemRefObject. It is
                // loaded on the first such item, and a missing instance becomes Guid.Empty's text,
                // so the query runs at most once.
                string strEmpID = null;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(data.CopyToXmlString());
                foreach (DataRow dr in dtMap.Rows)
                {
                    // Reads the VALUE element of the ITEM whose id attribute equals the form item
                    // Id; items absent from the form XML are skipped entirely.
                    XmlNode node = xmlDoc.SelectSingleNode("/FORMDATA/ITEM[@id='" + dr["Id"].ToString() + "']/VALUE");
                    if (node != null)
                    {
                        string strCurEmpID;
                        // Items without a reference object are written to the process initiator;
                        // items with one are written to the employee passed in as empId.
                        if (dr["SystemRefObject"] is DBNull)
                        {
                            if (strEmpID == null)
                            {
                                string strEmpSql = "select InitiatorEmId from Wf_ProcessInstances where Id=?";
                                object oID = DbUtils.RunScalarCommand(strEmpSql, DbUtils.MakeGuidInParam("id", procInstId));
                                if (oID == null)
                                    strEmpID = Guid.Empty.ToString();
                                else
                                    strEmpID = oID.ToString();
                            }
                            strCurEmpID = strEmpID;
                        }
                        else
                        {
                            strCurEmpID = empId.ToString();
                        }
                        string field = dr["SystemTableField"].ToString();
                        string[] names = field.Split(new char[] { '.' });
                        // SystemTableField must be of the form "Table.Column". Split on the dot
                        // gives the table and column for the update, and any value without exactly
                        // one dot is skipped.
                        if (names.Length == 2)
                        {
                            // The fixed marker value is written as SQL NULL rather than as text.
                            if (node.InnerText == "2FEC90E2-B9B6-4CA7-8FDA-F6869C3A0B6A")//所有值="空"
                            {
                                DbUtils.RunCommand("update " + names[0] + " set " + names[1] + "=null where em_id=?",
                                    DbUtils.MakeVarCharInParam("emid", strCurEmpID, 36));
                            }
                            else
                            {
                                string value = node.InnerText;//默认取到的value属性值是Name
                                // For this one column the node must carry an id attribute; it is
                                // the attribute value, not the text, that gets stored.
                                if (names[0].ToLower() == "hm_employees" && names[1].ToLower() == "reinpostype")
                                {
                                    value = node.Attributes["id"].Value;//由于岗位类别存在同名情况，所以取值时要取到它的ID值
                                }
                                // A value that parses as a date is rewritten in the invariant
                                // pattern yyyy-MM-dd HH:mm:ss. Any other value fails the parse,
                                // the failure is swallowed, and the value is stored unchanged.
                                try
                                {
                                    DateTime date = DateTime.Parse(value);
                                    value = date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                }
                                // Math.Max keeps the parameter size at least 1, so an empty value
                                // still binds with a valid length.
                                DbUtils.RunCommand("update " + names[0] + " set " + names[1] + "=? where em_id=?",
                                    DbUtils.MakeNVarCharInParam("value", value, Math.Max(value.Length, 1)),
                                    DbUtils.MakeVarCharInParam("emid", strCurEmpID, 36));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存自定义字段信息
        /// </summary>
        /// <param name="pId">单据ID</param>
        /// <param name="processId">流程ID</param>
        /// <param name="data"></param>
        public void SaveUserField(Guid pId, Guid processId, IProcessData data)
        {
            // Finds the custom fields (system names starting with HRMS_UserField) of the table
            // registered under TableName. For each one, BuildSql produces a value from the form
            // key whose name matches the field's display name, and that value updates the column
            // on row pId. An empty value skips the column, so a blank form entry never clears a
            // stored value.
            string sql = @"select name ,sys_field_name_ ,datatype from hrms_fields
							where sys_field_name_ like 'HRMS_UserField%' 
									and tableid in (select id from hrms_tables where sys_table_name = ?)";
            DataTable dtMap;
            DbUtils.RunSelectCommand(sql, out dtMap, DbUtils.MakeNVarCharInParam("tablename", this.TableName, 100));
            if ((dtMap != null) && (dtMap.Rows.Count > 0))
            {
                foreach (DataRow dr in dtMap.Rows)
                {
                    string fieldName = dr["sys_field_name_"].ToString();
                    string dataType = dr["datatype"].ToString().ToLower();
                    string str = this.BuildSql(fieldName, dr["name"].ToString(), dataType, processId, data);
                    if (!str.Equals(""))
                    {
                        sql = "update " + this.TableName + " set " + fieldName + "=? where id=?";
                        // Image columns bind as VarChar and all other types as NVarChar, each with
                        // a size of at least 1.
                        if (dataType == "image")
                        {
                            DbUtils.RunCommand(sql, DbUtils.MakeVarCharInParam("value", str, Math.Max(str.Length, 1)),
                                DbUtils.MakeGuidInParam("id", pId));
                        }
                        else
                        {
                            DbUtils.RunCommand(sql, DbUtils.MakeNVarCharInParam("value", str, Math.Max(str.Length, 1)),
                                DbUtils.MakeGuidInParam("id", pId));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text to store for one custom field, or an empty string meaning the field is
        /// skipped. Lookup failures, null or empty values, and values that fail their type's parse
        /// all end as an empty string.
        /// </summary>
        private string BuildSql(string fieldName, string name, string dataType, Guid processId, IProcessData data)
        {
            string sqlString = "";
            try
            {
                // For uniqueidentifier fields, the last two characters of the display name are
                // dropped before the key lookup, so a field named AbcID reads the key Abc. A name
                // shorter than two characters throws and is caught below, and Guid.Empty also
                // yields an empty string.
                if (dataType == "uniqueidentifier")
                {
                    name = name.Substring(0, name.Length - 2);
                    ProcessFormKeyData KeyData = this.GetKeyData(processId, name);
                    Guid id = data.GetID(KeyData);
                    sqlString = id == Guid.Empty ? "" : id.ToString();
                }
                else
                {
                    ProcessFormKeyData KeyData = this.GetKeyData(processId, name);
                    sqlString = data.GetString(KeyData);
                }
            }
            catch
            {
                return "";
            }
            if ((sqlString == null) || (sqlString == ""))
            {
                return "";
            }

            // Text-like types, including image, pass through unchanged. A datetime is normalized
            // to the invariant yyyy-MM-dd HH:mm:ss pattern. int and decimal are parsed and
            // re-rendered, so " 42 " becomes "42". Unknown types pass through, and any failed
            // parse becomes an empty string so the column is skipped.
            switch (dataType)
            {
                case "uniqueidentifier":
                case "nvarchar":
                case "varchar":
                case "char":
                case "nchar":
                case "ntext":
                case "text":
                case "image":
                    break;

                case "datetime":
                    try
                    {
                        sqlString = DateTime.Parse(sqlString).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        sqlString = "";
                    }
                    break;

                case "int":
                    try
                    {
                        sqlString = int.Parse(sqlString).ToString();
                    }
                    catch
                    {
                        sqlString = "";
                    }
                    break;

                case "decimal":
                    try
                    {
                        sqlString = decimal.Parse(sqlString).ToString();
                    }
                    catch
                    {
                        sqlString = "";
                    }
                    break;

                default:
                    break;
            }
            return sqlString;
        }

        /// <summary>
        /// True only for a string that is neither null nor empty, the same test as
        /// !string.IsNullOrEmpty.
        /// </summary>
        protected virtual bool IsNotNull(string name)
        {
            if (name != null && name != string.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the position's counter row if it is missing. It then adds the employee's
        /// primary-position flags, each 0 or 1, to the two columns named by strNumberOwner and
        /// strOwner. When isAudit is true the amounts are negated: flags 1 and 0 add -1 and 0.
        /// GetConditionValue throws when the employee has no primary position, and by then the
        /// counter row may already have been inserted.
        /// </summary>
        protected virtual void UpdateEmpContInfo(Guid positionid, Guid emid, bool isAudit, string strNumberOwner, string strOwner)
        {
            // The existence test and insert run as one command, with positionid bound twice: once
            // for the test and once for the inserted row.
            string sql = @"if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) 
            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionid),
                DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", positionid));

            int positionSetting = 0;
            int unitCount = 0;
            GetConditionValue(positionid, emid, out positionSetting, out unitCount);
            if (isAudit)
            {
                positionSetting = -positionSetting;
                unitCount = -unitCount;
            }

            // Both column names become part of the SQL text, so they must be existing columns of
            // ORG_Position_EmpCountChangeInfo.
            sql = "update ORG_Position_EmpCountChangeInfo set " + strNumberOwner + " = " + strNumberOwner + " + ?,"
                + strOwner + " = " + strOwner + " + ? where positionid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", positionSetting),
                DbUtils.MakeInt32InParam("", unitCount), DbUtils.MakeGuidInParam("", positionid));
        }

        /// <summary>
        /// Reads the employee's primary position row with read-uncommitted isolation. Each flag
        /// becomes 1 only when it is exactly 1; NULL, DBNull or any other value gives 0.
        /// </summary>
        protected virtual void GetConditionValue(Guid positionid, Guid emid, out int positionSetting, out int unitCount)
        {
            string sql = "select isInludedInPositionSetting,isInludedInUnitCount from org_position_employee where emid=? and isPrimary=1";
            DataTable table = null;
            DbUtils.RunSelectCommand(sql, Isolation.ReadUncommitted, out table, DbUtils.MakeGuidInParam("", emid));
            if (table == null || table.Rows.Count < 1)
            {
                throw new Exception(HRResource.GetResource("未找到该职员的任职职位！", "009004025551"));
            }

            if (table.Rows[0][0] == DBNull.Value || table.Rows[0][0] == null)
            {
                positionSetting = 0;
            }
            else if (Convert.ToInt32(table.Rows[0][0]) == 1)
            {
                positionSetting = 1;
            }
            else
            {
                positionSetting = 0;
            }

            if (table.Rows[0][1] == DBNull.Value || table.Rows[0][1] == null)
            {
                unitCount = 0;
            }
            else if (Convert.ToInt32(table.Rows[0][1]) == 1)
            {
                unitCount = 1;
            }
            else
            {
                unitCount = 0;
            }
        }

        /// <summary>
        /// Maps the index to a work type: 3 and 5 give 7, 6 gives 8. Every other index returns
        /// without touching the table.
        /// </summary>
        protected virtual void SetEmployeeWorkType(Guid emid, int index)
        {
            int workType = 0;
            if (index == 3)
            {
                workType = 7;
            }
            if (index == 5)
            {
                workType = 7;
            }
            if (index == 6)
            {
                workType = 8;
            }
            if (workType == 0)
            {
                return;
            }

            string sql = "update hm_em_workinfo set type_=? where em_id=?";
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", workType), DbUtils.MakeGuidInParam("", emid));
        }

        /// <summary>
        /// Updates only the TableName row whose id and em_id both match; if none does, nothing
        /// changes.
        /// </summary>
        public virtual void SetWorkflowManageUnit(Guid processID, Guid em_id,Guid unitID)
        {
            string sql = "update " + this.TableName + " set outofpositionManageUnitID=? where id=? and em_id = ?";

            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("@outofpositionManageUnitID", unitID),
                DbUtils.MakeGuidInParam("@id", processID), DbUtils.MakeGuidInParam("@em_id", em_id));
        }

        /// <summary>
        /// The enum is passed to SetManageUnitForEmp as the text of its integer value.
        /// </summary>
        public virtual void SetOutOfPositionManageUnit(Guid em_id, Guid unitID,OutOfPositionType strOutOfPositionType, Guid processid)
        {

            OutOfPositionManageUnit manageUnit =  new OutOfPositionManageUnit();
            manageUnit.SetManageUnitForEmp(em_id, unitID, System.Convert.ToInt32(strOutOfPositionType).ToString(), processid);
        }

        /// <summary>
        /// A non-empty id sets GradeID from the parameter and copies InPositionDate into
        /// FInJobLevelDate; an empty string clears both. A null id also takes the first branch,
        /// because null differs from string.Empty, and ?? then binds it as an empty string.
        /// </summary>
        protected virtual void UpdateEmpJobLevelInfo(Guid empId, string destinationJobLevelId)
        {
            string temp = string.Empty;
            if (destinationJobLevelId!=string.Empty)
            {
                temp = " GradeID = ?, FInJobLevelDate = InPositionDate";
            }
            else
            {
                temp = " GradeID = NULL, FInJobLevelDate = NULL ";
            }
            string sql = "UPDATE HM_EM_WorkInfo \r\n" +
                                 "SET  " + temp + "\r\n" +
                                      "WHERE EM_ID = ?";

            if (destinationJobLevelId != string.Empty)
            {
                string gradeId = destinationJobLevelId ?? string.Empty;
                DbUtils.RunCommand(sql, DbUtils.MakeNVarCharInParam("", gradeId, Math.Max(gradeId.Length, 1)),
                    DbUtils.MakeGuidInParam("", empId));
            }
            else
            {
                DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", empId));
            }
        }

        /// <summary>
        /// First closes the employee's current job level record with an empty level id. The stop
        /// date is inJobLevelDate, or startTime when that is DateTime.MinValue. Only when
        /// jobLevelAId is non-empty does a second recorder open a new record, using the job data of
        /// positionIDAfter and the unadjusted inJobLevelDate. jobLevelAId must then be Guid text,
        /// or the Guid constructor throws after the stop record was already written.
        /// </summary>
        protected virtual void UpdateJobLevelHistoryRecord(Guid empID, string jobLevelAId, DateTime inJobLevelDate, Guid positionIDAfter,
                                                           DateTime startTime, string currentLanguage, Guid operatorID)
        {
            string jobLevelBId = string.Empty;
            DateTime inPositionDate = startTime;
            DateTime inJlDate = inJobLevelDate;
            Position position = new Position(positionIDAfter);
            string jobName = string.Empty;
            string jobCategoryName = string.Empty;
            string jobLevelRangeName = string.Empty;
            string JobSystem = string.Empty;

            // Job name, category and job system are filled only when the position has a job.
            // jobLevelRangeName stays empty in every case.
            if (position.Job != null)
            {
                jobName = position.Job.Name;
                if (position.Job.Category != null)
                {
                    jobCategoryName = position.Job.Category.Name;
                }
                JobSystem = Position.GetJobSystemName(positionIDAfter);
            }

            if (inJobLevelDate != DateTime.MinValue)
            {
                inPositionDate = inJobLevelDate;
            }

            //保存职员的职级变动关系
            Employee e = new Employee(empID);
            JobLevelRecorder r = new JobLevelRecorder();
            r.CurrentLanguage = currentLanguage;
            r.OperatorID = operatorID;
            r.StopJobLevel(e, jobLevelBId, inPositionDate);
            r.Record();

            if (jobLevelAId != string.Empty)
            {
                //操作之后职级历史记录库记录更改
                JobLevelRecorder recoder = new JobLevelRecorder();
                recoder.CurrentLanguage = currentLanguage;
                recoder.OperatorID = operatorID;
                JobLevel jobLevelAfter = new JobLevel(new Guid(jobLevelAId));
                string jobLevelAName = jobLevelAfter.Name;

                recoder.StartJobLevel(e, jobName, jobLevelAName, inJlDate, jobCategoryName, JobSystem, jobLevelRangeName);
                recoder.Record();
            }
        }

        /// <summary>
        /// Lists the employee's workflow statuses other than the one with this id, and turns the
        /// first remaining row's Type into a localized message. Codes 1 to 8 each select one
        /// message. The result is empty when no other row exists or the code is unknown. The
        /// employee must exist, since emp.Name is read without a null check.
        /// </summary>
        protected virtual string GetEmpInWorkflow(Guid empId, Guid id)
        {
            Employee emp = Employee.GetEmployee(empId);
            DataTable statusOfWorkflow = Employee.GetStatusOfWorkflowByEmpId(empId);
            DataRow[] rows = statusOfWorkflow.Select("ID<>'" + id.ToString() + "'");
            string name = emp.Name;
            string msg = string.Empty;
            if (rows != null && rows.Length > 0)
            {
                string type = rows[0]["Type"].ToString();
                switch (type)
                {
                    case "1":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在辞职业务中", "009004025552"), name);
                        break;
                    case "2":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在辞退业务中", "009004025553"), name);
                        break;
                    case "3":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在在职转不在职业务中", "009004025554"), name);
                        break;
                    case "4":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在异动业务中", "009004025555"), name);
                        break;
                    case "5":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在离退休业务中", "009004025556"), name);
                        break;
                    case "6":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在借调调回业务中", "009004025557"), name);
                        break;
                    case "7":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在借调调出业务中", "009004025558"), name);
                        break;
                    case "8":
                        msg = string.Format(HRResource.GetResource("职员[{0}]正处在职级变动业务中", "009004025559"), name);
                        break;
                    default:
                        break;
                }
            }
            return msg;
        }

        /// <summary>
        /// Returns 1 when the temporary value named 来源类型 equals outofposition, ignoring case, and 0
        /// otherwise, including when it is absent.
        /// </summary>
        protected int GetSourceType(IProcessData data)
        {
            string type = data.GetTempValue("来源类型");
            if (type != null && type.ToLower() == "outofposition")
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 取得并处理同步薪资生效日期
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="data"></param>
        /// <param name="procVariant">业务生效日期</param>
        protected virtual DateTime GetSynPaDate(Guid processId, IProcessData data, string procVariant)
        {
            // The result defaults to the business effective date read from the key named by
            // procVariant, and that value must parse or DateTime.Parse throws. The synchronized
            // salary date replaces it only when its key exists and holds non-empty text. If that
            // field is blank, the business date is returned.
            ProcessFormKeyData fkDt = this.GetKeyData(processId, "同步工资生效日期");
            DateTime effectiveDt = DateTime.Parse(data.GetString(this.GetKeyData(processId, procVariant)));//默认为业务生效日期；

            DateTime effectiveDtSep = effectiveDt;
            if (fkDt != null)
            {
                string strdt = data.GetString(fkDt);
                if (!string.IsNullOrEmpty(strdt))
                {
                    effectiveDtSep = DateTime.Parse(strdt);
                }
            }
            return effectiveDtSep;
        }
    }
}
