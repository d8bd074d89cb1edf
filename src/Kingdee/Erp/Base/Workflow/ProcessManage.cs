/*
 * Reads, saves, publishes, copies and deletes workflow process definitions, and starts, cancels
 * and checks process instances for an HR system. Each definition operation creates a ProcessInfo
 * or ProcessUpdate for that one call and disposes it when done. The static lookups find the
 * process a sender owns for a service by trying the employee, the primary position, the part-time
 * positions, the job and then the organisational unit. The StartProcess overloads build an
 * approval message and hand off to AssignmentManager, taking the connection from the web session
 * unless one is given. An SMS path parses a '#'-separated leave request, fills the leave form and
 * submits it inside a transaction, then sends the outcome back by SMS.
 */
namespace Kingdee.Erp.Base.Workflow

{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Data;
    using System.Diagnostics;
    using System.EnterpriseServices;
    using System.Xml;
    using System.Globalization;
    using Kingdee.BOS.SystemFramework;
    using Kingdee.ERP.HRMS.Common;
    using Kingdee.ERP.HRMS.Common.Collections;
    using Kingdee.ERP.HRMS.Data;
    using Kingdee.ERP.HRMS.Human;
    using Kingdee.ERP.HRMS.Base.Workflow;
    using Kingdee.ERP.HRMS.Metadata;
    using Kingdee.ERP.HRMS.Config;
    using Kingdee.ERP.HRMS.Base.BFObjects;
    using Kingdee.ERP.HRMS.Form;
    using Kingdee.ERP.HRMS.KDHRWebControls;
    using Kingdee.ERP.HRMS.BusinessFacade;
    using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
    using Kingdee.ERP.HRMS.Human.Application;
    using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
    using Kingdee.ERP.HRMS.WebUI;
    using Kingdee.ERP.HRMS.Cryptography;
    using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.Erp.Base.Workflow.Enactment;
using Kingdee.Erp.Base.Workflow.Model;
using Kingdee.Erp.Base.Workflow.Client.AppInterface;
using Kingdee.ERP.HRMS.BusinessFacade.WorkFlow;


/// <summary>
/// Holds no fields, so instances carry no state between calls; the instance methods only need an
/// object to call them on, and the static members never use one.
/// </summary>
public class ProcessManage
{
	public ProcessManage()
	{

	}

   /// <summary>
    /// 根据流程定义ID得到流程定义XML文件
    /// </summary>
    /// <param name="connInfo"></param>
    /// <param name="sID"></param>
    /// <returns></returns>
    public string GetProcDefXml(KDConnectionInfo connInfo, string sID)
    {
        // Starts empty, but the method returns whatever ProcessInfo gives back, so callers still
        // check for null as well as empty.
        string strXml = "";
        ProcessInfo processInfo = null;
        try
        {
            processInfo = new ProcessInfo();
            strXml = processInfo.GetProcDefXml(connInfo, sID);
        }
        finally
        {
            // The null check covers the case where the ProcessInfo constructor throws before the
            // variable is assigned, so finally does not dereference null.
            if (processInfo != null)
            {
                processInfo.Dispose();
            }
        }

        return strXml;
    }

    /// <summary>
    ///  流程发布
    /// </summary>
    /// <param name="processDefId"></param>
    public void ProceDefRelease(KDConnectionInfo connInfo, string processDefId)
    {
        //根据流程XML得到发布的OBJECTS
        string strProcessXml = GetProcDefXml(connInfo, processDefId);
        // A missing or empty definition ends the call quietly: nothing is loaded into the client
        // and the publish flag is not touched.
        if (strProcessXml == null || strProcessXml.Length == 0)
        {
            return;
        }

        XmlDocument processXmlDoc = new XmlDocument();
        processXmlDoc.LoadXml(strProcessXml);

        // The XPDL is loaded into the workflow client before the record is marked released, so a
        // malformed document throws here and leaves the stored status unchanged.
        WfClientManager wfClient = new WfClientManager();
        wfClient.Client.LoadXpdlDocument(processXmlDoc);

        // The boolean that Release returns is discarded, so a failed status update is not reported
        // to the caller.
        Release(connInfo, processDefId, true);
    }

   /// <summary>
   /// Saves a copy of a definition under fresh identifiers. Both out values are empty strings when
   /// it returns false, which happens only when the source has no XML. On success
   /// duplicateProcessId holds the new Id and xmlString the rewritten XML that was saved.
   /// </summary>
   public bool CopyProcessDefineById(KDConnectionInfo connInfo, string processId, out string duplicateProcessId,out string xmlString)
    {
        duplicateProcessId="";
        xmlString = "";
        string outXml;
        Process process = new Process(connInfo, processId);
        outXml =process.ProcessXml;
        if (outXml == null || outXml.Length == 0)
        {
            return false;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(outXml);
        // The XML must contain this path and the node must carry an Id attribute; otherwise node
        // or attribute is null and the next line throws.
        XmlNode node = doc.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess");
        XmlAttribute attribute = node.Attributes["Id"];
        string strNewId = Guid.NewGuid().ToString();
        attribute.Value = strNewId;
        // The process object and the XML get the same new Id, so the saved row and the document it
        // stores agree.
        process.ProcessID = strNewId;

        XmlNode ndCode = node.SelectSingleNode("ExtendedAttributes/ExtendedAttribute[@Name='Code']");
        // Code gets its own GUID, separate from the Id, so the copy does not share either key with
        // its source.
        string strCode = Guid.NewGuid().ToString();
        ndCode.InnerText = strCode;
        process.Code = strCode;

        process.CreateDate = DateTime.Now;
        // The copy always starts with PublishStatus 0, whatever the source's status was.
        process.PublishStatus = 0;

        // The edited document is written back to the object so that Add stores the new Id and
        // Code, not the source's XML.
        process.ProcessXml = doc.OuterXml;
        xmlString = process.ProcessXml;

        // Add inserts a new record through the GetList parameter dictionary, keyed by the new
        // ProcessID, so the source definition is left as it was.
        Add(connInfo, process);
        duplicateProcessId = process.ProcessID;
        return true;
    }


    /// <summary>
    /// 判断是否已发布
    /// </summary>
    /// <param name="sProcessId"></param>
    /// <returns></returns>
    public bool GetPublishStatus(KDConnectionInfo connInfo, string sProcessId)
    {
        // Same create, use and dispose pattern as GetProcDefXml; the return happens inside try, so
        // the finally block still disposes the ProcessInfo.
        ProcessInfo processInfo = null;
        try
        {
            processInfo = new ProcessInfo();
            return processInfo.GetPublishStatus(connInfo, sProcessId);
        }
        finally
        {
            if (processInfo != null)
            {
                processInfo.Dispose();
            }
        }
    }


    #region "Modify"
    /// <summary>
    /// Sends every Process property to ProcessUpdate.Add as named parameters built by GetList.
    /// </summary>
    public void Add(KDConnectionInfo ConnInfo, Process processRule)
    {

        ProcessUpdate wfProcess = null;

        try
        {
            wfProcess = new ProcessUpdate();
            wfProcess.Add(ConnInfo, GetList(processRule));
        }
        finally
        {
            wfProcess.Dispose();
        }
    }

    /// <summary>
    /// 对流程定义信息进行的比较
    /// </summary>
    /// <param name="ConnInfo"></param>
    /// <param name="processRule"></param>
    /// <returns></returns>
    public bool Update(KDConnectionInfo ConnInfo, Process processRule)
    {
        // The result comes from ProcessUpdate.Update and is returned only after the updater has
        // been disposed.
        bool result;
        ProcessUpdate wfProcess = null;
        try
        {
            wfProcess = new ProcessUpdate();
            result = wfProcess.Update(ConnInfo, GetList(processRule));
        }
        finally
        {
            if (wfProcess != null)
            {
                wfProcess.Dispose();
            }
        }
        return result;
    }

    /// <summary>
    /// 对流程定义信息进行的删除，并删除其相关联的流程
    /// </summary>
    /// <param name="ConnInfo"></param>
    /// <param name="sID"></param>
    /// <returns></returns>
    public bool Delete(KDConnectionInfo ConnInfo, string sID)
    {
        // The order matters: the definition is deleted through ProcessUpdate, then its bound form
        // is dropped, then DeleteProcess removes the process itself. That last call supplies the
        // return value.
        bool result;
        ProcessUpdate wfProcess = null;

        try
        {
            wfProcess = new ProcessUpdate();
            wfProcess.Delete(ConnInfo, sID);
            // Doubling single quotes lets the ID sit inside the SQL literal, and a null ID becomes
            // an empty literal that matches no row.
            string str = "select FormId from t_wf_DefProcess where FProcessID='" + (sID ?? "").Replace("'", "''") + "'";
            DataTable dtForm = KDDataAccess.GetTable(ConnInfo, str);
            // Only the first row is read, and a NULL FormId means there is no form to drop.
            if (dtForm != null && dtForm.Rows.Count > 0 && !(dtForm.Rows[0][0] is DBNull))
            {
                // The stored FormId must be GUID text; anything else makes the Guid constructor
                // throw, and the process is then not deleted.
                Form form = FormFactory.Instance.GetForm(new Guid(dtForm.Rows[0][0].ToString()));
                if (form != null)
                {
                    FormFactory.Instance.DropForm(form);
                }
            }
            // The boolean that Delete returns reflects only this step, not the earlier definition
            // delete or the form drop.
            result = wfProcess.DeleteProcess(ConnInfo, sID);

        }
        finally
        {
            if (wfProcess != null)
            {
                wfProcess.Dispose();
            }
        }
        return result;
    }

    /// <summary>
    /// 发布、取消发布
    /// </summary>
    /// <param name="ConnInfo"></param>
    /// <param name="sID"></param>
    /// <param name="bRelease"></param>
    /// <returns></returns>
    public bool Release(KDConnectionInfo ConnInfo, string sID, bool bRelease)
    {
        // With bRelease true the definition is published, with false it is unpublished; the call
        // returns ProcessUpdate's result unchanged.
        bool result;
        ProcessUpdate wfProcess = null;

        try
        {
            wfProcess = new ProcessUpdate();
            result = wfProcess.Release(ConnInfo, sID, bRelease);
        }
        finally
        {
            if (wfProcess != null)
            {
                wfProcess.Dispose();
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike the other update wrappers this takes no connection info, so ProcessUpdate has to
    /// resolve its own connection.
    /// </summary>
    public void SetProcDefXml(string processDefXml, string processId)
    {
        ProcessUpdate processUpdate = null;

        try
        {
            processUpdate = new ProcessUpdate();
            processUpdate.SetProcDefXml(processDefXml, processId);

        }
        finally
        {
            if (processUpdate != null)
            {
                processUpdate.Dispose();
            }
        }

    }

    /// <summary>
    /// The keys must match the parameter names that ProcessUpdate.Add and Update look up; the
    /// ServiceId property is stored under "ServiceID".
    /// </summary>
    private static ListDictionary GetList(Process processRule)
    {

        ListDictionary list = new ListDictionary();

        // 添加Process查询参数
        list.Add("ProcessID", processRule.ProcessID);
        list.Add("Code", processRule.Code);
        list.Add("Name", processRule.Name);
        list.Add("Description", processRule.Description);
        list.Add("ProcessXml", processRule.ProcessXml);
        list.Add("CreateDate", processRule.CreateDate);
        list.Add("AuthorID", processRule.AuthorID);
        list.Add("PublishStatus", processRule.PublishStatus);
        list.Add("Version", processRule.Version);
        list.Add("ValidFrom", processRule.ValidFrom);
        list.Add("ValidTo", processRule.ValidTo);
        list.Add("SystemVersion", processRule.SystemVersion);
        list.Add("ServiceID", processRule.ServiceId);

        return list;
    }

    /// <summary>
    /// 判断流程是否可以开始
    /// 流程中的活动参与者是否均为空
    /// </summary>
    /// <param name="initiatorId"></param>
    /// <param name="processId"></param>
    /// <returns></returns>
    private static bool ProcessCanRun(string initiatorId, string processId, out string activityName)
    {
        // Asks the workflow client whether the process can start for this initiator. When it
        // cannot, activityName names the activity that CheckProcess puts in its error message.
        WfClientManager clientManager = new WfClientManager();
        return clientManager.Client.ProcessCanRun(initiatorId, processId, out activityName);
    }
    #endregion


    #region "Static Methods"
    /// <summary>
    /// Only a null table counts as "no process"; the result is not checked for having rows.
    /// </summary>
    public static bool ExistProcess(string serviceId, Employee sender)
    {
        return (GetProcessList(serviceId, sender) != null);
    }

    /// <summary>
    /// Same as the three-argument overload with bPrincipalPosition false, so part-time positions
    /// are searched too.
    /// </summary>
    public static DataTable GetProcessList(string serviceId, Employee sender)
    {
        return GetProcessList(serviceId, sender, false);
    }

    /// <summary>
    /// Tries the owners in a fixed order and stops at the first lookup that returns a non-null
    /// table: employee ID, primary position ID, each part-time position ID (skipped when
    /// bPrincipalPosition is true), the primary position's job ID, and finally the organisational
    /// unit. For example, an employee with no owned process whose second part-time position owns
    /// one gets that position's table back straight from the loop.
    /// </summary>
    public static DataTable GetProcessList(string serviceId, Employee sender, bool bPrincipalPosition)
    {
        DataTable dtProcess = ServiceDB.GetOwnedProcess(serviceId, sender.ID.ToString(), false);
        if (dtProcess == null)
        {
            Position position = sender.PrimaryPosition;
            if (position != null)
            {
                dtProcess = ServiceDB.GetOwnedProcess(serviceId, position.ID.ToString(), false);
            }
            if (dtProcess == null)
            {
                //首先查找兼职职位
                if (!bPrincipalPosition)
                {
                    // The loop returns as soon as one part-time position owns a process. If none
                    // does, dtProcess ends up null from the last iteration, so the job lookup
                    // below runs.
                    foreach (Position partTimePosition in sender.PartTimePositions)
                    {
                        dtProcess = ServiceDB.GetOwnedProcess(serviceId, partTimePosition.ID.ToString(), false);
                        if (dtProcess != null)
                        {
                            return dtProcess;
                        }
                    }
                }
                // The job lookup needs a primary position; an employee with only part-time
                // positions skips straight to the organisational unit.
                if (position != null && position.HasJob)
                {
                    dtProcess = ServiceDB.GetOwnedProcess(serviceId, position.Job.ID.ToString(), false);
                }
                if (dtProcess == null && sender.OrganizationalUnit != null)
                {
                    // The organisational unit is matched by its Code rather than an ID, and this
                    // is the only lookup that passes true as the last argument.
                    dtProcess = ServiceDB.GetOwnedProcess(serviceId, sender.OrganizationalUnit.Code, true);
                }
            }
        }

        return dtProcess;
    }


    /// <summary>
    /// 根据serviceid和sender获得我的流程，只取第一条流程记录
    /// </summary>
    /// <param name="serviceId"></param>
    /// <param name="sender"></param>
    /// <returns></returns>
    public static Process GetProcess(KDConnectionInfo connInfo, string serviceId, Employee sender)
    {
        DataTable dtProcess = GetProcessList(serviceId, sender);
        if (dtProcess == null)
        {
            return null;
        }
        else
        {
            return new Process(connInfo, dtProcess.Rows[0]["FProcessID"].ToString());
        }
    }

    /// <summary>
    /// Unlike the single-result overload, this one treats an empty table like null, and it builds
    /// one Process per row, in table order.
    /// </summary>
    public static ArrayList GetProcess(KDConnectionInfo connInfo, string serviceId, Employee sender, bool bPrincipalPos)
    {
        DataTable dtProcess = GetProcessList(serviceId, sender, bPrincipalPos);
        if (dtProcess == null || dtProcess.Rows.Count == 0)
        {
            return null;
        }
        else
        {
            ArrayList processes = new ArrayList();
            foreach (DataRow dr in dtProcess.Rows)
            {
                processes.Add(new Process(connInfo, dr["FProcessID"].ToString()));
            }
            return processes;
        }
    }

    /// <summary>
    /// Looks up the owner id directly, with no fallback to positions, jobs or units, and returns
    /// only the first row's process.
    /// </summary>
    public static Process GetProcess(KDConnectionInfo connInfo, string serviceId, string id)
    {
        DataTable dtProcess = ServiceDB.GetOwnedProcess(serviceId, id, false);
        if (dtProcess == null)
        {
            return null;
        }
        else
        {
            return new Process(connInfo, dtProcess.Rows[0]["FProcessID"].ToString());
        }
    }

    /// <summary>
    /// Owner lookup by a position ID alone; the list is sized to the row count and keeps the
    /// table's row order.
    /// </summary>
    public static ArrayList GetProcess(KDConnectionInfo connInfo, string serviceId, Guid positionId)
    {
        DataTable dtProcess = ServiceDB.GetOwnedProcess(serviceId, positionId.ToString(), false);
        if (dtProcess == null)
        {
            return null;
        }
        else
        {
            ArrayList processes = new ArrayList(dtProcess.Rows.Count);
            foreach (DataRow dr in dtProcess.Rows)
            {
                processes.Add(new Process(connInfo, dr["FProcessID"].ToString()));
            }
            return processes;
        }
    }

    /// <summary>
    /// 分配流程
    /// </summary>
    /// <param name="processId">流程ID</param>
    /// <param name="businessObjId">流程分配的业务ID</param>
    /// <param name="resourceId">分配资源ID（在WF_ProcessInstances中检索为AppResourceId）</param>
    /// <param name="userId">用户ID</param>
    /// <param name="resourceName">资源名称</param>
    /// <returns></returns>
    /// <param name="resoucePosId">资源职位ID</param>
    /// <param name="processInstId">产生出来的流程实例ID</param>
    /// <param name="activitInstanceInforList"></param>
    public static void StartProcess(string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList)
    {
        // Refuses to start when workflow data needs upgrading; this check reads the connection
        // from the web session, not from any argument.
        CheckUpgrad();
        Kingdee.Erp.Base.Workflow.Client.AssignmentManager.StartProcess(processId, businessObjId, resourceId, userId, resourceName, resoucePosId, out processInstId, out activitInstanceInforList);

    }

    /// <summary>
    /// 分配流程
    /// </summary>
    /// <param name="processId">流程ID</param>
    /// <param name="businessObjId">流程分配的业务ID</param>
    /// <param name="resourceId">分配资源ID（在WF_ProcessInstances中检索为AppResourceId）</param>
    /// <param name="userId">用户ID</param>
    /// <param name="resourceName">资源名称</param>
    /// <param name="resoucePosId">资源职位ID</param>
    /// <param name="processInstId">产生出来的流程实例ID</param>
    /// <param name="activitInstanceInforList"></param>
    public static void StartProcess(KDConnectionInfo connectionInfo, string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList)
    {
        // The upgrade check uses a connection built from the string alone, with fixed culture and
        // database type, not the caller's full connection info.
        CheckUpgrad(connectionInfo.ConnectionString);

        AssignmentManager.StartProcess(connectionInfo, processId, businessObjId, resourceId, userId, resourceName, resoucePosId, out processInstId, out activitInstanceInforList);

    }

    /// <summary>
    /// Passes the process definition's name as the instance title and empty url and message values.
    /// The connection comes from the session key "ConnectionInfo".
    /// </summary>
    public static string StartProcess(string processId, Employee sender, Guid bizObjId, string bizObjName)
    {
        CheckUpgrad();
        string procInstId;
        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        AssignmentManager.StartProcess(connInfo, processId, bizObjId.ToString(), bizObjName, new Process(connInfo, processId).Name, "", "", out procInstId);
        return procInstId;
    }

    /// <summary>
    /// Builds the connection itself with the same culture and database type as GetConnectionInfo,
    /// and also sets UserID and UserName from the sender so that the start is recorded against that
    /// employee.
    /// </summary>
    public static string StartProcess(string connstr,string processId, Employee sender, Guid bizObjId, string bizObjName)
    {
        CheckUpgrad(connstr);
        string procInstId;
        KDConnectionInfo connInfo = new KDConnectionInfo();
        connInfo.CurrentCultureInfo = new CultureInfo("zh-CHS");
        connInfo.ConnectionString = connstr;
        connInfo.DataBaseType = DB.SQLServer;
        connInfo.UserID = sender.userID.ToString();
        connInfo.UserName = sender.Name;

        AssignmentManager.StartProcess(connInfo, processId, bizObjId.ToString(), bizObjName, new Process(connInfo, processId).Name, "", "", out procInstId);
        return procInstId;
    }

    /// <summary>
    /// Skips the upgrade check that the other simple overloads make, and passes bizObjId through as
    /// text with empty title, url and message.
    /// </summary>
    public static string StartProcess(string processId, string bizObjId, string bizObjName)
    {
        string procInstId;

        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        AssignmentManager.StartProcess(connInfo, processId, bizObjId, bizObjName, "", "", "", out procInstId);
        return procInstId;
    }

    /// <summary>
    /// The approval message is built from the caller's title first; the title is then replaced by
    /// the process name, so the caller's title only appears inside the message.
    /// </summary>
    public static string StartProcess(Employee sender, string processId, Object bizObj, string url, string title)
    {
        string msg = GetApproveMessageTitle(sender, title);
        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        Process process = new Process(connInfo, processId);
        title = process.Name;
        string procInstId;

        AssignmentManager.StartProcess(connInfo, processId, bizObj, title, url, msg, out procInstId);
        return procInstId;
    }

    /// <summary>
    /// senderName is not used: the message names WebUtils.CurrentEmployee, the employee of the
    /// current web request.
    /// </summary>
    public static string StartProcess(string processId, string senderName, Object bizObj, string url, string title)
    {
        string msg = GetApproveMessageTitle(WebUtils.CurrentEmployee, title);
        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        Process process = new Process(connInfo, processId);
        title = process.Name;
        string procInstId;

        AssignmentManager.StartProcess(connInfo, processId, bizObj, title, url, msg, out procInstId);
        return procInstId;
    }

    /// <summary>
    /// Same as the previous overload, but also returns the assignment id and the next-activity
    /// details as an ArrayList.
    /// </summary>
    public static string StartProcess(string processId, string senderName, Object bizObj, string url, string title, out string assignmentId, out ArrayList nextActivityInfo)
    {
        string msg = GetApproveMessageTitle(WebUtils.CurrentEmployee, title);
        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        Process process = new Process(connInfo, processId);
        title = process.Name;
        string procInstId;

        AssignmentManager.StartProcess(connInfo, processId, bizObj, title, url, msg, out procInstId, out assignmentId, out nextActivityInfo);
        return procInstId;
    }

    /// <summary>
    /// Same as the ArrayList variant, except that the next-activity details come back keyed in a
    /// Hashtable.
    /// </summary>
    public static string StartProcess(string processId, string senderName, Object bizObj, string url, string title, out string assignmentId, out Hashtable htNextActivityInfo)
    {
        string msg = GetApproveMessageTitle(WebUtils.CurrentEmployee, title);
        KDConnectionInfo connInfo = System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo;
        Process process = new Process(connInfo, processId);
        title = process.Name;
        string procInstId;

        AssignmentManager.StartProcess(connInfo, processId, bizObj, title, url, msg, out procInstId, out assignmentId, out htNextActivityInfo);
        return procInstId;
    }

    /// <summary>
    /// 启动流程
    /// </summary>
    /// <param name="serviceId"></param>
    /// <param name="sender"></param>
    /// <param name="bizObj"></param>
    /// <param name="url"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static string StartProcess(string serviceId, Employee sender, Object bizObj, string url, string title)
    {
        string msg = GetApproveMessageTitle(sender, title);
        string procInstId;

        AssignmentManager.StartProcess(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, CheckProcess(serviceId, sender), bizObj, title, url, msg, out procInstId);
        return procInstId;
    }


    /// <summary>
    /// (最新)启动流程，serviceId为服务id，配置分配规则时指定processId为分配空间，sender为发起者
    /// </summary>
    /// <param name="serviceId">服务id</param>
    /// <param name="processId">流程id</param>
    /// <param name="sender">发起者</param>
    /// <param name="bizObjId">业务对象id</param>
    /// <param name="bizObjName">业务对象名称</param>
    /// <param name="url">传递到审批画面的页面路径（相对于审批页面）</param>
    /// <param name="title">审批信息标题文字</param>
    /// <returns>流程实例id</returns>
    public static string StartProcess(string serviceId, string processId, Employee sender, Guid bizObjId, string bizObjName, string url, string title)
    {
        // The title may carry a second part after '^'. For "Leave^Manager", processTitle is
        // "Leave" and personPostion is "Manager", and the message names the organisation, position
        // and sender, "Manager" and "Leave". Without a '^' the message comes from
        // GetApproveMessageTitle.
        CheckUpgrad();

        string[] titleAry = title.Split('^');
        string processTitle = titleAry[0];
        string personPostion = "";
        if (titleAry.Length > 1)
            personPostion = titleAry[1];
        string orgName = sender.OrgUnitName;
        string postionName = "";
        Position position = sender.PrimaryPosition;
        if (position != null)
        {
            postionName = position.Name;
        }
        string titleString;
        if (personPostion != "")
            titleString = string.Format(Kingdee.ERP.HRMS.Common.HRResource.GetResource("请审批 {0} {1} {2} 提交的关于 {3} 的{4}流程", "009004050280"), orgName, postionName, sender.Name, personPostion, processTitle);
        else
            titleString = GetApproveMessageTitle(sender, processTitle);

        // The instance title is always the definition's name, read through the session connection;
        // the parsed processTitle only goes into the message text.
        string processTitle1 = new Process(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId).Name;
        string procInstId;
        AssignmentManager.StartProcess(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId, bizObjId.ToString(), bizObjName, processTitle1, url, titleString, out procInstId);

        return procInstId;
    }


    /// <summary>
    /// Used by the SMS leave path, which has no web session. It takes the caller's connection
    /// throughout and builds the message without the '^' split.
    /// </summary>
    public static string StartProcess(KDConnectionInfo connInfo, string serviceId, string processId, Employee sender, Guid bizObjId, string bizObjName, string url, string title)
    {
        CheckUpgrad(connInfo.ConnectionString);

        string msg = GetApproveMessageTitle(sender, title);
        string procInstId;
        Process process = new Process(connInfo, processId);
        title = process.Name;
        AssignmentManager.StartProcess(connInfo, processId, bizObjId.ToString(), bizObjName, title, url, msg, out procInstId);
        return procInstId;
    }


    /// <summary>
    /// 启动流程，serviceId为服务id，配置分配规则时指定processId为分配空间，sender为发起者
    /// </summary>
    /// <param name="serviceId">服务id</param>
    /// <param name="processId">流程id</param>
    /// <param name="sender">发起者</param>
    /// <param name="bizObjId">业务对象id</param>
    /// <param name="bizObjName">业务对象名称</param>
    /// <param name="url">传递到审批画面的页面路径（相对于审批页面）</param>
    /// <param name="title">审批信息标题文字</param>
    /// <returns>流程实例id</returns>
    public static string StartProcess(string serviceId, string processId, Employee sender, Guid bizObjId, string bizObjName, string url, string title, out string assignmentId, out ArrayList nextActivityInfo)
    {
        // Same title parsing and session connection as the seven-argument overload, but also
        // returns the assignment id and the next-activity list.
        CheckUpgrad();

        string[] titleAry = title.Split('^');
        string processTitle = titleAry[0];
        string personPostion = "";
        if (titleAry.Length > 1)
            personPostion = titleAry[1];
        string orgName = sender.OrgUnitName;
        string postionName = "";
        Position position = sender.PrimaryPosition;
        if (position != null)
        {
            postionName = position.Name;
        }
        string titleString;
        if (personPostion != "")
            titleString = string.Format(Kingdee.ERP.HRMS.Common.HRResource.GetResource("请审批 {0} {1} {2} 提交的关于 {3} 的{4}流程", "009004050280"), orgName, postionName, sender.Name, personPostion, processTitle);
        else
            titleString = GetApproveMessageTitle(sender, processTitle);

        string processTitle1 = new Process(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId).Name;
        string procInstId;
        AssignmentManager.StartProcess(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId, bizObjId.ToString(), bizObjName, processTitle1, url, titleString, out procInstId, out assignmentId, out nextActivityInfo);

        return procInstId;
    }


    /// <summary>
    /// 启动流程，serviceId为服务id，配置分配规则时指定processId为分配空间，sender为发起者
    /// </summary>
    /// <param name="serviceId">服务id</param>
    /// <param name="processId">流程id</param>
    /// <param name="sender">发起者</param>
    /// <param name="bizObjId">业务对象id</param>
    /// <param name="bizObjName">业务对象名称</param>
    /// <param name="url">传递到审批画面的页面路径（相对于审批页面）</param>
    /// <param name="title">审批信息标题文字</param>
    /// <returns>流程实例id</returns>
    public static string StartProcess(string serviceId, string processId, Employee sender, Guid bizObjId, string bizObjName, string url, string title, out string assignmentId, out Hashtable htNextActivityInfo)
    {
        // Same as the ArrayList variant, except that the next-activity details come back in a
        // Hashtable.
        CheckUpgrad();

        string[] titleAry = title.Split('^');
        string processTitle = titleAry[0];
        string personPostion = "";
        if (titleAry.Length > 1)
            personPostion = titleAry[1];
        string orgName = sender.OrgUnitName;
        string postionName = "";
        Position position = sender.PrimaryPosition;
        if (position != null)
        {
            postionName = position.Name;
        }
        string titleString;
        if (personPostion != "")
            titleString = string.Format(Kingdee.ERP.HRMS.Common.HRResource.GetResource("请审批 {0} {1} {2} 提交的关于 {3} 的{4}流程", "009004050280"), orgName, postionName, sender.Name, personPostion, processTitle);
        else
            titleString = GetApproveMessageTitle(sender, processTitle);

        string processTitle1 = new Process(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId).Name;
        string procInstId;
        AssignmentManager.StartProcess(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo, processId, bizObjId.ToString(), bizObjName, processTitle1, url, titleString, out procInstId, out assignmentId, out htNextActivityInfo);

        return procInstId;
    }

    /// <summary>
    /// 作废流程#
    /// </summary>
    /// <param name="wfProcessInstancesId"></param>
    /// <param name="bizObjId"></param>
    /// <param name="bizObjName"></param>
    /// <param name="processInstId"></param>
    public void CancelStartProcess(string wfProcessInstancesId, string bizObjId, string bizObjName, string processInstId)
    {
        // Sets the instance State to 0 first. This update has already run when either of the table
        // or key exceptions below is thrown.
        string sql = "UPDATE Wf_ProcessInstances SET State = 0 WHERE ID = ?";
        DbUtils.RunCommand(sql, 
            DbUtils.MakeNVarCharInParam("ID", processInstId, 36));

        string bizObjTableName = GetBizObjTableName(bizObjName);
        if (bizObjTableName == "")
        {
            throw new Exception("Can not find the table!");
        }

        string primaryKey = GetTablePrimaryKey(bizObjTableName);
        if (primaryKey == "")
        {
            throw new Exception("Can not find the primaryKey");
        }

        // Only for the on-duty business object: the employee's ProcessStatus is reset through the
        // employee id stored on the instance. This must run before DeleteProcessInstance, because
        // the subquery reads that instance row.
        if (bizObjTableName.ToUpper() == "WF_BIZ_INDUTYINFO")
        {
            sql = @"UPDATE HM_Employees SET ProcessStatus = 0
                        WHERE EM_ID =
                        (
                            SELECT FProcessEmpID FROM WF_ProcessInstances
                            WHERE ID = ?
                        )";
            DbUtils.RunCommand(sql, DbUtils.MakeNVarCharInParam("ID", processInstId, 36));
        }

        // The table and column names come from the metadata lookups and are formatted into the
        // SQL; only the business object id is bound as a parameter.
        sql = "DELETE FROM {0} WHERE {1} = ?";
        sql = string.Format(sql, bizObjTableName, primaryKey);
        DbUtils.RunCommand(sql, DbUtils.MakeNVarCharInParam("", bizObjId, 36));

        WfClientManager clientManager = new WfClientManager();
        // The workflow client removes the instance last, after the business row is gone.
        clientManager.Client.DeleteProcessInstance(processInstId);
    }

    /// <summary>
    /// Removes only the business row; the process instance and its state are left untouched.
    /// </summary>
    public void CancelReStartProcess(string bizObjId, string bizObjName, string processInstId)
    {
        string bizObjTableName = GetBizObjTableName(bizObjName);
        if (bizObjTableName == "")
        {
            throw new Exception("Can not find the table!");
        }

        string primaryKey = GetTablePrimaryKey(bizObjTableName);
        if (primaryKey == "")
        {
            throw new Exception("Can not find the primaryKey");
        }

        string sql = "DELETE FROM {0} WHERE {1} = ?";
        sql = string.Format(sql, bizObjTableName, primaryKey);
        DbUtils.RunCommand(sql, DbUtils.MakeNVarCharInParam("", bizObjId, 36));
    }

    /// <summary>
    /// One name is compared against both the business object's FName and FRelativeTable. The first
    /// match's table name is returned, and "" means not found, which both cancel methods turn into
    /// an exception.
    /// </summary>
    private string GetBizObjTableName(string bizName)
    {
        string sqlBizName = @"select a.sys_table_name from HRMS_Tables a
							inner join T_WF_BusinessObject b on a.ID=b.FRelativeTable 
							where b.FName=? or b.FRelativeTable=?";

        DataTable dtTableName;
        DbUtils.RunSelectCommand(sqlBizName, out dtTableName,
            DbUtils.MakeNVarCharInParam("FName", bizName, 255),
            DbUtils.MakeNVarCharInParam("FRelativeTable", bizName, 255));
        if (dtTableName != null && dtTableName.Rows.Count > 0)
        {
            return dtTableName.Rows[0][0].ToString();

        }
        return "";
    }

    /// <summary>
    /// Finds the key column through the table's PrimaryKeyID; "" means the table has no registered
    /// primary key.
    /// </summary>
    private string GetTablePrimaryKey(string tableName)
    {
        string sqlPrmKey = @"SELECT sys_field_name_
								FROM HRMS_Fields a inner join HRMS_Tables b on a.ID = b.PrimaryKeyID
									WHERE b.sys_table_name = ?";
        DataTable dtPrmKey;
        DbUtils.RunSelectCommand(sqlPrmKey, out dtPrmKey, DbUtils.MakeNVarCharInParam("sys_table_name", tableName, 255));
        if (dtPrmKey != null && dtPrmKey.Rows.Count > 0)
        {
            return dtPrmKey.Rows[0][0].ToString();

        }
        return "";
    }

    /// <summary>
    /// Copies a process and its related data as wfInfo directs. The boolean flags, the ids and
    /// CultureName must be present with the right types, or the casts and ToString calls throw.
    /// Returns the new process id, or "" when no definition was copied.
    /// </summary>
    public string CopyWorkflow(Hashtable wfInfo)
    {
        //表单处理
        string formId = ""; // 新建服务空间的初始化表单
        bool isCopyForm = (bool)wfInfo["IsCopyWFForm"];
        string sourceProcessId = wfInfo["SourceProcessId"].ToString();
        string sourceServiceId = wfInfo["SourceServiceId"].ToString();
        string newServiceId = wfInfo["ServiceId"].ToString();
        // A form is cloned only when SourceFormId is non-empty, IsCopyWFForm is true and the id is
        // not Guid.Empty. SourceFormId must then be a boxed Guid for the cast.
        if (wfInfo["SourceFormId"].ToString() != "")
        {
            // 只有原服务空间的表单存在时才需要处理
            if (isCopyForm)
            {
                Guid srcFormId = (Guid)wfInfo["SourceFormId"];
                if (!srcFormId.Equals(Guid.Empty))
                {
                    Guid newFormId = FormFactory.Instance.CloneForm(srcFormId);
                    formId = newFormId.ToString();
                }

            }
        }
        // Hashtable.Add throws if the caller already put a "FormId" key, so callers must leave
        // that key out; CopyWFDef can then read the cloned form id, or "".
        wfInfo.Add("FormId", formId);

        XmlDocument xmlDoc = new XmlDocument();
        string strNewProcessId = "";
        // When IsCopyWFDef is false no new id is produced and the method returns "" at the next
        // check. A form cloned above is kept all the same.
        if ((bool)wfInfo["IsCopyWFDef"])
        {
            // 复制流程定义
            strNewProcessId = CopyWFDef(wfInfo, out xmlDoc);
        }
        if (strNewProcessId == "") { return ""; }
        // 复制流程变量
        CopyWFVariant(strNewProcessId, newServiceId);

        // 表单绑定处理
        if (isCopyForm && formId != "")
        {
            BindWFFormItem(sourceProcessId, strNewProcessId, formId);
        }

        // 复制人员维护
        if ((bool)wfInfo["IsCopyWFOwner"])
        {
            // ServiceId and SourceProcessId must be boxed Guids here, even though they were read
            // as strings above.
            CopyWFHolder((Guid)wfInfo["ServiceId"], (Guid)wfInfo["SourceProcessId"], new Guid(strNewProcessId));
            CopyWFOwnerRight((Guid)wfInfo["SourceProcessId"], new Guid(strNewProcessId));
        }

        // 复制管理员
        if ((bool)wfInfo["IsCopyWFManager"])
        {
            CopyWFManager((Guid)wfInfo["SourceProcessId"], new Guid(strNewProcessId));
        }

        // 复制流程通知
        if ((bool)wfInfo["IsCopyWFMessage"])
        {
            CopyWFReceiver((Guid)wfInfo["SourceProcessId"], new Guid(strNewProcessId));
        }
        // 替换流程定义中的第一活动名称
        if (newServiceId != sourceServiceId)
        {
            ModifyFirstNodeInfo(xmlDoc, newServiceId, strNewProcessId, wfInfo["CultureName"].ToString());
        }

        return strNewProcessId;
    }

    /// <summary>
    /// Passes the request to ProcessUpdate.CopyWFDef, which also hands back the copied definition
    /// XML for the later first-node rename.
    /// </summary>
    public string CopyWFDef(Hashtable wfInfo, out XmlDocument xmlDoc)
    {
        string strNewProcessId = "";
        ProcessUpdate process = new ProcessUpdate();
        strNewProcessId = process.CopyWFDef(wfInfo, out xmlDoc);
        return strNewProcessId;
    }

    /// <summary>
    /// Copies the process variables for the new process id under the given service.
    /// </summary>
    public void CopyWFVariant(string processId, string serviceId)
    {
        ProcessUpdate process = new ProcessUpdate();
        process.CopyWFVariant(processId, serviceId);
    }

    /// <summary>
    /// 将新复制的流程的节点名称也赋为相应表单的标题（需求单号：BSE016160 对应相应JIRA BULUZ-2）
    /// </summary>
    /// <param name="processIdSrc"></param>
    /// <param name="processIdNew"></param>
    /// <param name="formId"></param>
    public void BindWFFormItem(string processIdSrc, string processIdNew, string formId)
    {
        // Links the new process to the cloned form, starting from the source process's bindings.
        ProcessUpdate process = new ProcessUpdate();
        process.BindWFFormItem(processIdSrc, processIdNew, formId);
    }

    public void ModifyFirstNodeInfo(XmlDocument xmlDoc, string serviceId, string processId, string cultureName)
    {
        // Rewrites the first node of the copied XML for the new service, using cultureName for the
        // text.
        ProcessUpdate process = new ProcessUpdate();
        process.ModifyFirstNodeInfo(xmlDoc, serviceId, processId, cultureName);
    }

    [AutoComplete]
    public void CopyWFHolder(Guid newServiceId, Guid srcProcessId, Guid newProcessId)
    {
        // Copies the source process's holders to the new process under the new service id.
        ProcessUpdate process = new ProcessUpdate();
        process.CopyWFHolder(newServiceId, srcProcessId, newProcessId);
    }

    [AutoComplete]
    public void CopyWFOwnerRight(Guid srcProcessId, Guid destProcessId)
    {
        // Copies the source process's owner rights to the destination process.
        ProcessUpdate process = new ProcessUpdate();
        process.CopyWFOwnerRight(srcProcessId, destProcessId);
    }

    [AutoComplete]
    public void CopyWFManager(Guid srcProcessId, Guid newProcessId)
    {
        // Copies the source process's managers to the new process.
        ProcessUpdate process = new ProcessUpdate();
        process.CopyWFManager(srcProcessId, newProcessId);
    }

    [AutoComplete]
    public void CopyWFReceiver(Guid srcProcessId, Guid newProcessId)
    {
        // Copies the source process's notification receivers to the new process.
        ProcessUpdate process = new ProcessUpdate();
        process.CopyWFReceiver(srcProcessId, newProcessId);
    }

    /// <summary>
    /// Checks before starting that workflow is upgraded, that the sender owns a process for the
    /// service, and that every activity has a participant; only the first owned process is checked
    /// and returned. Each failure throws a localised message.
    /// </summary>
    public static string CheckProcess(string serviceId, Employee sender)
    {
        CheckUpgrad();
        //取得流程ID
        DataTable dtProcess = GetProcessList(serviceId, sender);
        if (dtProcess == null)
        {
            throw new Exception(Kingdee.ERP.HRMS.Common.HRResource.GetResource("对不起，您不是流程的拥有者，不能启动流程！", "009004025371"));
        }

        string activityName;
        string processId = dtProcess.Rows[0]["FProcessID"].ToString();
        if (!ProcessCanRun(sender.ID.ToString(), processId, out activityName))
        {
            throw new Exception(string.Format(Kingdee.ERP.HRMS.Common.HRResource.GetResource("对不起，流程的活动：【{0}】没有参与人，不能启动流程！", "009004050281"), activityName));
        }
        return processId;
    }

    /// <summary>
    /// Reads the connection from the session key "ConnectionInfo", so it only works during a web
    /// request.
    /// </summary>
    public static void CheckUpgrad()
    {
        if (Process.IsNeedUpgrade(System.Web.HttpContext.Current.Session["ConnectionInfo"] as KDConnectionInfo))
            throw new Exception(Kingdee.ERP.HRMS.Common.HRResource.GetResource("工作流未全部升级，请联系管理员！", "009004025374"));
    }

    /// <summary>
    /// For callers without a session, such as SMS and service code. The connection is built with a
    /// fixed culture and SQL Server and has no user set.
    /// </summary>
    public static void CheckUpgrad(string connstr)
    {
        KDConnectionInfo connInfo = new KDConnectionInfo();
        connInfo.CurrentCultureInfo = new CultureInfo("zh-CHS");
        connInfo.ConnectionString = connstr;
        connInfo.DataBaseType = DB.SQLServer;

        if (Process.IsNeedUpgrade(connInfo))
            throw new Exception(Kingdee.ERP.HRMS.Common.HRResource.GetResource("工作流未全部升级，请联系管理员！", "009004025374"));

    }

    /// <summary>
    /// 是否第一个活动的参与人为发起者本身
    /// </summary>
    /// <param name="processId"></param>
    /// <returns></returns>
    public static bool IsFirstActivityPerformerTypeSelf(string processId)
    {
        // Loads the definition from the "Global" package and takes the first tool-type activity
        // reached from the start activity. The result is true only if that activity's first
        // performer is an Employee with relation Self; a process with no tool activity or no
        // performers gives false.
        Kingdee.Erp.Base.Workflow.Model.Process processDefinition = DefinitionManager.GetProcessDefinition("Global", processId);

        // 找到第一个活动
        ArrayList toolTyoeActivities = new ArrayList();
        WfBusinessManager.GetFirstToolActivity(processDefinition.StartActivity, out toolTyoeActivities);
        if (toolTyoeActivities.Count > 0)
        {
            Model.ParticipantCollection performers = ((Model.Activity)toolTyoeActivities[0]).Performers;
            if (performers.Count > 0
                && performers[0].ParticipantType == Model.ParticipantType.Employee        //参与者类型为HMemployee
                && performers[0].RelationType == RelationType.Self)                 //类型为自己
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
	/// 关闭流程
	/// </summary>
	/// <param name="processId"></param>
	/// <returns></returns>
	public static string CloseProcess(KDConnectionInfo connInfo, Guid processId)
    {
        // Failures are not thrown: the exception message is returned instead, and an empty string
        // means the process was closed.
        ProcessUpdate wfProcess = new ProcessUpdate();

        try
        {
            wfProcess.CloseProcess(connInfo, processId);
            return string.Empty;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        finally
        {
            if (wfProcess != null)
            {
                wfProcess.Dispose();
            }
        }
    }

    /// <summary>
    /// 开启流程
    /// </summary>
    /// <param name="processId"></param>
    /// <returns></returns>
    public static string OpenProcess(KDConnectionInfo connInfo, Guid processId)
    {
        // Mirrors CloseProcess: an empty string means success, otherwise the returned text is the
        // exception message.
        ProcessUpdate wfProcess = new ProcessUpdate();

        try
        {
            wfProcess.OpenProcess(connInfo, processId);
            return string.Empty;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        finally
        {
            if (wfProcess != null)
            {
                wfProcess.Dispose();
            }
        }
    }


    /// <summary>
    /// Goes straight to the static ProcessInfo.GetProcessDef, so no instance needs disposing.
    /// </summary>
    public static DataTable GetProcessDef(KDConnectionInfo ConnInfo, string processDefId)
    {
        return ProcessInfo.GetProcessDef(ConnInfo, processDefId);
    }

    #endregion

    #region 短信请假

    //从短信中获得请假条后，发起请假流程
    public static string DoVacationBySMS(string mobile, string smsString)
    {
        // The leave service is fixed to this service id; process lookup, the workflow-flag check
        // and the final submit all use it.
        Guid serviceId = new Guid("f0be0253-9325-49bd-810f-7d81a5fafd55"); //请假服务空间ID
        string connString = HRMSRuntime.DbSetting.ConnectionString;
        string language = HRMSRuntime.DbSetting.Language;
        //请假流程启动提示不成功#
        string msg;
        //如果服务空间未启用工作流，则不能进行短信请假
        if (!IsWorkflowDisabled(serviceId))
        {
            msg = HRResource.GetResource("短信请假不成功，出错信息：[{0}]。如请假格式错误，请重新编辑发送短信，或请联系系统管理员！", "009004025380");
            string msgInfo = HRResource.GetResource("系统当前未启用请假工作流，不能短信请假！", "009004025390");
            msg = string.Format(msg, msgInfo);
            return SendSMS(mobile, msg);
        }

        //获得连接字符
        KDConnectionInfo connInfo = GetConnectionInfo(connString);

        try
        {

            //解析请假信息
            string[] smsStringAry;
            // The message must split on '#' into exactly 3 or 5 parts. Part 1 is the leave type.
            // With 3 parts, part 2 is the length in days counted from now; with 5 parts, parts 2
            // and 3 are 12-digit start and end times and part 4 is the length. Part 0 is not read.
            if (smsString.Length > 0 && mobile.Length > 0)
            {
                smsStringAry = smsString.Split('#');
                if (smsStringAry.Length != 3 && smsStringAry.Length != 5)
                {
                    throw new Exception(HRResource.GetResource("短信格式不对!", "009004025376"));
                }
            }
            else
            {
                throw new Exception(HRResource.GetResource("短信格式不对!", "009004025376"));
            }

            //获得请假人信息
            Employee sender = GetSender(mobile);
            if (sender == null)
            {
                throw new Exception(HRResource.GetResource("您的手机号码未在系统注册，只有内部才能发起请假流程！", "009004025377"));
            }

            //获得请假流程
            Guid processId = GetVacationProcess(sender, serviceId, connInfo);
            if (processId == Guid.Empty)
            {
                throw new Exception(HRResource.GetResource("未找到请假流程！请确定您有使用请假流程的权限！", "009004025378"));
            }

            //构建请假流程表单
            FormBuilder myForm = CreateForm(processId, connInfo);
            if (myForm == null)
            {
                throw new Exception(HRResource.GetResource("请假流程没有对应的申请表单！", "009004025379"));
            }
            SetFormData(myForm, processId, smsStringAry, sender);

            //这几条语句比较重要，否则Workflow会报错
            connInfo.UserID = sender.userID.ToString();
            connInfo.UserName = sender.Name;

            //提交流程
            SubmitProcess(myForm, serviceId, processId, language, connInfo, sender);
        }
        catch (Exception ex)    //请假流程启动不成功#   
        {
            msg = HRResource.GetResource("短信请假不成功，出错信息：[{0}]。如请假格式错误，请重新编辑发送短信，或请联系系统管理员！", "009004025380");
            msg = string.Format(msg, ex.Message);

            return SendSMS(mobile, msg);
        }

        //已成功发起请假流程！
        msg = HRResource.GetResource("已成功发起请假流程！", "009004025389");
        return SendSMS(mobile, msg);
    }

    //提交流程
    private static void DoSubmitProcess(params object[] paramsList)
    {
        // paramsList must hold, in this order, the serviceId and processId as Guids, the
        // FormBuilder, the culture name, the connection and the Employee, matching the array that
        // SubmitProcess builds.
        try
        {
            
            Guid serviceId = (Guid)paramsList[0];
            Guid processId = (Guid)paramsList[1];
            FormBuilder myForm = (FormBuilder)paramsList[2];
            string cultureName =(string) paramsList[3];
            KDConnectionInfo connectionInfo=(KDConnectionInfo)paramsList[4];
            Employee sender=(Employee)paramsList[5];

            // The instance row is inserted with State 1 and no instance data before the factory is
            // asked for it by id, so the factory can find it.
            string applySql = @"
						INSERT INTO Wf_ProcessInstances
							(Id,	DefinitionId,
							InstanceData,State,CreationTime,InitiatorEmId)
						VALUES (?, ?, ?, ?, ?,?)";

            ProcessFormData processFormData = myForm.Data;
            Guid instanceId = Guid.NewGuid();

            DbUtils.RunCommand(applySql,
                DbUtils.MakeGuidInParam("Id", instanceId),
                DbUtils.MakeGuidInParam("DefinitionId", processId),
                DbUtils.MakeLongVarWCharInParam("InstanceData", null),
                DbUtils.MakeInt32InParam("State", 1),
                DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now),
                DbUtils.MakeGuidInParam("InitiatorEmId", sender.ID));

            ProcessInstance instance = ProcessInstanceFactory.Instance.GetProcessInstance(instanceId);
            instance.ProcessData = processFormData;

            //取得Process
            new Process(connectionInfo, processId.ToString());

            //流程服务空间
            Service service = ServiceFactory.Instance.GetService(serviceId);

            //处理前业务数据检查
            string message;
            // Both branches throw the check message; the first removes the "see cursor position"
            // hint, which only makes sense in the web form.
            if (!service.BizInfoHandler.DoCheckData(processId, processFormData, out message))
            {
                string strPoint = HRResource.GetResource("(关闭窗口后见光标定位处)", "009004025375");
                if (message.IndexOf(strPoint) != -1)
                {
                    message = message.Replace(strPoint, "");

                    throw new Exception(message);
                }

                throw new Exception(message);
            }

            //预提交数据
            service.BizInfoHandler.TempSaveData(instance, processFormData, instanceId);

            //流程申请
            string tableName;
            string title;
            // Returns the human-service table name for the service's HandleId and sets the title
            // that becomes the approval message text; null means the service type is not
            // supported.
            tableName = GetHumanServiceTable(service.HandleId, out title, cultureName);
            if (tableName == null)
            {
                throw new Exception(HRResource.GetResource("不支持的流程！", "009004025382"));
            }
            else
            {
                // The approval page is addressed by service id and the new instance id, which also
                // serves as the business object id in the start call below.
                string url = "MessageCenter/WorkflowForm.aspx?ServiceID=" + serviceId.ToString() +
                             "&ProcessInstanceId=" + instanceId.ToString();

                // Calls the overload that takes an explicit connection, which checks the upgrade
                // state again and builds the approval message from title.
                ProcessManage.StartProcess(connectionInfo, serviceId.ToString(), processId.ToString(), sender, instanceId, tableName, url, title);
            }
        }
        catch (Exception ex)
        {
            // Every failure in the submit is rewrapped with a localised prefix, and the SMS reply
            // carries that prefix.
            throw new Exception(HRResource.GetResource("提交请假流程不成功，返回信息：", "009004025383") + ex.Message);
        }
    }

    /// <summary>
    /// 只是为了执行支持事务处理的DoSubmitProcess方法
    /// </summary>
    /// <param name="serviceId"></param>
    /// <param name="processId"></param>
    /// <param name="myForm"></param>
    /// <param name="cultureName"></param>
    /// <param name="connectionInfo"></param>
    /// <param name="sender"></param>
    private static void SubmitProcess(FormBuilder myForm, Guid serviceId, Guid processId, string cultureName, KDConnectionInfo connectionInfo, Employee sender)
    {
        // The array order must match the casts in DoSubmitProcess, which takes its arguments by
        // position.
        object[] paramsList = new object[] { serviceId, processId, myForm, cultureName, connectionInfo, sender };

        RunInTransaction transaction = new RunInTransaction();
        RunInTransactionWithParamsDelegate runnedMethod = new RunInTransactionWithParamsDelegate(DoSubmitProcess);
        try
        {
            // RunInTransaction runs DoSubmitProcess with the packed arguments, so the instance
            // insert, the temporary save and the start run inside the transaction it provides.
            transaction.Run(runnedMethod, paramsList);
        }
        catch (Exception ex1)
        {
            throw ex1;
        }
    }

    //创建表单
    private static FormBuilder CreateForm(Guid processId, KDConnectionInfo connectionInfo)
    {
        //自动创建表单
        FormBuilder myForm = new FormBuilder();
        // Edit mode, self-submit off and validation on make the form behave like a new application
        // being filled in.
        myForm.Mode = "Edit";

        //取得Process
        Process process = GetProcess(processId.ToString(), connectionInfo);
        // The Process constructor is expected to return an object even for an unknown id, so the
        // form check below is the one that usually fails.
        if (process == null)
        {
            throw new Exception(HRResource.GetResource("未找到相应的请假流程！", "009004025384"));
        }
        Form form = process.Form;
        if (form == null)
        {
            throw new Exception(HRResource.GetResource("请假流程没有对应的申请表单！", "009004025379"));
        }

        myForm.FormId = form.Id.ToString();
        myForm.Process = process;
        myForm.IsAllowSelfSubmit = false;
        myForm.IsNeedValidCheck = true;
        return myForm;
    }

    /// <summary>
    /// Fills the leave form from the SMS parts and the sender. Every failure is rethrown as one
    /// "create form" error with the cursor hint removed.
    /// </summary>
    private static void SetFormData(FormBuilder myForm, Guid processId, string[] smsStringAry, Employee emp)
    {
        try
        {
            ProcessFormData formData = myForm.Data;

            //请假类型
            Guid vacationTypeId = VocationTypeFactory.GetVacationId(smsStringAry[1]);
            if (vacationTypeId == Guid.Empty)
            {
                throw new Exception(HRResource.GetResource("请假类型不存在！", "009004025385"));
            }

            string beginDate;
            string endDate;
            string vacLength;

            //请假开始时间和结束时间的处理
            //如果是指定了开始日期和结束日期
            if (smsStringAry.Length == 5)
            {
                beginDate = MakeDatetimeString(smsStringAry[2]);
                endDate = MakeDatetimeString(smsStringAry[3]);
                vacLength = smsStringAry[4];
            }
            else
            {
                DateTime datBegin = DateTime.Now;
                vacLength = smsStringAry[2];

                double dVacLength;
                try
                {
                    dVacLength = Convert.ToDouble(vacLength);
                }
                catch
                {
                    throw new Exception(HRResource.GetResource("请假时间长度输入不正确，必须是数字！", "009004025391"));
                }

                // The end is now plus the length in days, so "1.5" ends 36 hours after the start.
                DateTime datEnd = DateTime.Now.AddDays(dVacLength);

                // Round-tripping through double normalises the text, so "1.50" is stored as "1.5".
                vacLength = dVacLength.ToString();
                beginDate = GetDatetimeString(datBegin);
                endDate = GetDatetimeString(datEnd);
            }

            // An empty string is what MakeDatetimeString returns for a wrong length or an
            // unparseable time.
            if (beginDate.Length < 1)
            {
                throw new Exception(HRResource.GetResource("请假开始时间输入有误！", "009004025386"));
            }
            if (endDate.Length < 1)
            {
                throw new Exception(HRResource.GetResource("请假结束时间输入有误！", "009004025387"));
            }

            //请假类型
            ProcessFormKeyData itemKey = ProcessFormKeyData.GetInstance(processId, "请假类型");
            myForm.Data.SetValue(itemKey, smsStringAry[1]);

            //请假开始时间
            itemKey = ProcessFormKeyData.GetInstance(processId, "请假开始时间");
            myForm.Data.SetValue(itemKey, beginDate);

            //请假结束时间
            itemKey = ProcessFormKeyData.GetInstance(processId, "请假结束时间");
            myForm.Data.SetValue(itemKey, endDate);

            //请假时间长度
            itemKey = ProcessFormKeyData.GetInstance(processId, "请假时间长度");
            myForm.Data.SetValue(itemKey, vacLength);

            //申请人
            itemKey = ProcessFormKeyData.GetInstance(processId, "姓名");
            FormItem item;
            try
            {
                // Only the name field gets its own "field not configured" message; position and
                // department failures use the generic wrap.
                item = myForm.Data.GetFormItem(itemKey);
            }
            catch
            {
                throw new Exception(HRResource.GetResource("本工作流业务中必须设置的字段“", "009004025364") + "姓名" + HRResource.GetResource("”还没有在这个表单中设置对应的项目，或者没设置成必须填写。设置完成后表单才能生效。", "009004025365"));
            }
            // Both the display value and the id are set, so the form item refers to the employee
            // record and not just the name text.
            myForm.Data.SetValue(item, emp.Name);
            myForm.Data.SetValueID(item, emp.ID.ToString());

            //如果流程表单中定义了岗位
            itemKey = ProcessFormKeyData.GetInstance(processId, "职位");
            FormItem position_item = myForm.Data.GetFormItem(itemKey);
            // Position and department are filled only when the employee has them; the form items
            // are still looked up first.
            if (emp.PrimaryPosition != null)
            {
                myForm.Data.SetValue(position_item, emp.PrimaryPosition.Name);
                myForm.Data.SetValueID(position_item, emp.PrimaryPosition.ID.ToString());
            }

            //如果流程表单中定义了部门
            itemKey = ProcessFormKeyData.GetInstance(processId, "部门");
            FormItem dept_item = myForm.Data.GetFormItem(itemKey);
            if (emp.OrganizationalUnit != null)
            {
                myForm.Data.SetValue(dept_item, emp.OrgUnitName);
                myForm.Data.SetValueID(dept_item, emp.OrganizationalUnit.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            // The cursor-position hint is removed because an SMS sender has no window to close.
            string strPoint = HRResource.GetResource("(关闭窗口后见光标定位处)", "009004025375");
            string message = ex.Message;
            if (message.IndexOf(strPoint) != -1)
            {
                message = message.Replace(strPoint, "");
            }
            throw new Exception(HRResource.GetResource("创建申请表单出错，返回信息：", "009004025388") + message);
        }
    }

    //对发送短信的用户权限进行检查
    //如果用户没有发起过请假流程，则以前最后发起过的流程为准予发起
    //如果用户一次都没有发起过请假流程，则以前定义的最后一个请假流程为准予发起
    private static Guid GetVacationProcess(Employee sender, Guid serviceId, KDConnectionInfo connectionInfo)
    {
        // Passing true skips part-time positions, so only the employee, primary position, job and
        // organisational unit can grant the leave process.
        DataTable dtProcess = GetProcessList(serviceId.ToString(), sender, true);
        if (dtProcess != null && dtProcess.Rows.Count > 0)
        {
            DataView dvProcess = dtProcess.DefaultView;
            // FCode is sorted descending and the first row taken, so among several owned processes
            // the one with the highest code wins, compared as the column's type orders it.
            dvProcess.Sort = "FCode Desc";

            return new Guid(dvProcess[0]["FProcessID"].ToString()); //返回最大Code的流程Id
        }

        return Guid.Empty;
    }


    /// <summary>
    /// Sends the message and returns the same text, which is why DoVacationBySMS returns its reply
    /// body.
    /// </summary>
    private static string SendSMS(string mobile, string body)
    {
        SynSendToSmsTask smsTask = new SynSendToSmsTask(mobile, body, true);
        smsTask.SendSms();
        return body;
    }

    //通过短信中回复的手机号查询发生着对应的员工信息
    private static Employee GetSender(string mobile)
    {
        // Without ORDER BY, which employee "top 1" returns when several share a mobile number is
        // up to the database.
        string selectSql = "select top 1 * from hm_employees where mobile=?";
        DataTable dtUserInfo;
        DbUtils.RunSelectCommand(selectSql, out dtUserInfo, DbUtils.MakeNVarCharInParam("mobile", mobile, 255));
        if (dtUserInfo.Rows.Count > 0)
        {
            return new Employee(dtUserInfo.Rows[0]);
        }
        return null;
    }

    //根据服务空间Id取得相应的流程表
    private static string GetHumanServiceTable(int handleId, out string title, string cultureName)
    {
        //取得任务来自的表单
        return ServiceOperation.GetHumanServiceTable(handleId, cultureName.ToLower(), out title);

    }

    //根据流程Id取得流程
    private static Process GetProcess(string processId, KDConnectionInfo connectionInfo)
    {
        // Builds the Process straight from the id, with no owner check.
        return new Process(connectionInfo, processId);
    }

    //将yyyyMMddHHmm格式的时间串换成时间格式:yyyy-MM-dd HH:mm
    private static string MakeDatetimeString(string dateString)
    {
        // Only exactly 12 characters are accepted: "YYYYMMDDhhmm" becomes "YYYY-MM-DD hh:mm", and
        // any other length gives "".
        if (dateString.Length == 12)
        {
            string newDateString = "";
            newDateString = newDateString + dateString.Substring(0, 4) + "-";
            newDateString = newDateString + dateString.Substring(4, 2) + "-";
            newDateString = newDateString + dateString.Substring(6, 2) + " ";
            newDateString = newDateString + dateString.Substring(8, 2) + ":";
            newDateString = newDateString + dateString.Substring(10, 2);

            //检查生成的时间串是不是合法
            try
            {
                // The parse only validates; an impossible value such as month 13 makes the result
                // "" instead of an exception.
                DateTime datx = DateTime.Parse(newDateString);
            }
            catch
            {
                newDateString = string.Empty;
            }
            return newDateString;
        }
        else
        {
            return string.Empty;
        }
    }

    //将时间转换成 年-月-日 时:分 格式的串
    private static string GetDatetimeString(DateTime d)
    {
        // Parts are not zero-padded: month 3, day 5, 9:07 becomes "yyyy-3-5 9:7".
        string str;
        str = d.Year.ToString() + "-" + d.Month.ToString() + "-" + d.Day.ToString();
        str = str + " " + d.Hour.ToString() + ":" + d.Minute.ToString();
        return str;
    }

    //获得连接字符
    private static KDConnectionInfo GetConnectionInfo(string connstr)
    {
        // Only the culture, connection string and database type are set; DoVacationBySMS fills in
        // the user fields later, once the sender is known.
        KDConnectionInfo connInfo = new KDConnectionInfo();
        connInfo.CurrentCultureInfo = new CultureInfo("zh-CHS");
        connInfo.ConnectionString = connstr;
        connInfo.DataBaseType = DB.SQLServer;
        return connInfo;
    }

    /// <summary>
    /// 判断服务空间的工作流标志
    /// </summary>
    /// <param name="serviceId"></param>
    /// <returns></returns>
    private static bool IsWorkflowDisabled(Guid serviceId)
    {
        string selectSql = @"select IsUseWorkflow from HRMS_Services where id=?";
        // The scalar is cast straight to int, so a missing service row or a NULL flag throws here,
        // before the SMS path's try block. Only 1 or 2 give true.
        int flag = (int)DbUtils.RunScalarCommand(selectSql, DbUtils.MakeGuidInParam("serviceId", serviceId));
        if (flag == 1 || flag == 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获得审批文本信息
    /// </summary>
    /// <returns></returns>
    private static string GetApproveMessageTitle(Employee sender, string title)
    {
        /*增加审批标题中申请人如果有职位的情况下才创建相应的职位*/
        string approveInfo;

        // The organisation name comes from the sender; the position part is empty when there is no
        // primary position.
        string orgName = sender.OrgUnitName;
        Position position = sender.PrimaryPosition;

        string postionName = "";
        if (position != null)
        {
            postionName = sender.PrimaryPosition.Name;
        }

        // Fills the localised template with organisation, position, sender name and title, so a
        // sender without a position gets two spaces where the position would be.
        approveInfo = string.Format(HRResource.GetResource("请审批 {0} {1} {2} 提交的{3}流程", "009004050282"), orgName, postionName, sender.Name, title);

        return approveInfo;
    }
    #endregion
}
}
