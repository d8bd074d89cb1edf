/*
 * Chooses which IProcessData implementation backs a process. For an existing instance it reads the
 * type tag from the stored form XML. For a new process it asks the owning Service whether the
 * workflow engine is used. Form data becomes ProcessFormData and anything else becomes
 * ProcessVariantData. The three creation overloads differ only in where the process and its
 * connection come from.
 */
using System;
using Kingdee.ERP.HRMS.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 表单数据访问工厂类,根据根据是否使用工作流引擎返回不同产品
    /// </summary>
    public class ProcessDataFactory
    {
        public ProcessDataFactory()
        {

        }

        /// <summary>
        /// 根据流程实例返回流程实例对象
        /// </summary>
        public static IProcessData GetProcessData(ProcessInstance processInstance)
        {
            if (processInstance == null)
                throw new ArgumentNullException();

            string xml = processInstance.FormDataString;

            // An instance with no stored form text yields null rather than an empty data object.
            if (xml == null || xml == String.Empty)
                return null;

            int typeBeginPos = xml.IndexOf("<Type>");
            int typeEndPos = xml.IndexOf("</Type>");

            // XML without a type tag is treated as form data.
            if (typeBeginPos < 0 || typeEndPos <= 0)
                return new ProcessFormData(processInstance);

            // For "<Type>Leave</Type>", the opening tag starts at 0 and the closing tag at 11, so
            // start is 6 and the length is 5. That gives "Leave", which is not FormItem, so the
            // result is ProcessVariantData. Only the first occurrence of each tag is read.
            int start = typeBeginPos + "<Type>".Length;				

            string processType = xml.Substring(start,typeEndPos-start);

            if (processType == "FormItem")
                return new ProcessFormData(processInstance);

            return new ProcessVariantData(processInstance);
        }


        #region CreateProcessData
        public static IProcessData CreateProcessData(Process process)
        {
            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(process);

            // Only an IsUseWorkflow value of exactly 1 selects form data built from the process's
            // form; any other value returns an empty ProcessVariantData.
            if (service.IsUseWorkflow == 1)
                return new ProcessFormData(process.Form);
            else
                return new ProcessVariantData();
        }

        public static IProcessData CreateProcessData(string processId)
        {
            // This overload takes its connection from the current web session's "ConnectionInfo"
            // entry, so it needs a live HTTP request; outside one, HttpContext.Current is null.
            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetServiceByProcessId(processId);
            //创建存储对象
            Kingdee.Erp.Base.Workflow.Process oldProcess = new Kingdee.Erp.Base.Workflow.Process((BOS.SystemFramework.KDConnectionInfo)System.Web.HttpContext.Current.Session["ConnectionInfo"], processId);
            if (service.IsUseWorkflow == 1)
                return new ProcessFormData(oldProcess.Form);
            else
                return new ProcessVariantData();
        }

        public static IProcessData CreateProcessData(string connstr, string processId)
        {
            //创建连接
            BOS.SystemFramework.KDConnectionInfo connInfo = new BOS.SystemFramework.KDConnectionInfo();
            // Builds the connection from the caller's string with a fixed Chinese culture and the
            // Oracle database type, for callers that have no web session.
            connInfo.CurrentCultureInfo = new System.Globalization.CultureInfo("zh-CHS");
            connInfo.ConnectionString = connstr;
            connInfo.DataBaseType = BOS.SystemFramework.DB.ORACLE;

            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetServiceByProcessId(processId);
            //创建存储对象
            Kingdee.Erp.Base.Workflow.Process oldProcess = new Kingdee.Erp.Base.Workflow.Process(connInfo, processId);
            if (service.IsUseWorkflow == 1)
                return new ProcessFormData(oldProcess.Form);
            else
                return new ProcessVariantData();
        }

        #endregion

    }
}
