/*
 * Represents one workflow process definition. The constructor copies a row from
 * ProcessInfo.GetProcessDef into properties. The Form property loads the bound form from
 * FormFactory on first read and, when set, stores the new form id through ProcessUpdate, while
 * StartActivity reads the parsed definition from DefinitionManager. The query methods each create
 * a ProcessInfo, delegate one call and dispose it in a finally block. CheckForm combines the
 * process's key data, the service's needs and ServiceDB.CheckForm to decide whether the bound form
 * can take effect, returning a localized message when it cannot.
 */
#region Using Directives

using System;
using System.Collections;
using System.Data;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.SystemFramework;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Human;
using Kingdee.BOS.SystemFramework;

using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.Erp.Base.Workflow.Enactment;
using Kingdee.Erp.Base.Workflow.Model;

using Kingdee.ERP.HRMS;

#endregion

namespace Kingdee.Erp.Base.Workflow
{
    public class Process
    {
        #region Const Definition
        /// <summary>
        /// 当前工作流XML版本
        /// </summary>
        public const int WorkFlowVersionNO = 3;
        #endregion
        #region 定义成员

        private string _sID;
        /// <summary>
        /// Cache for the Form property; it stays null until the first read, then is filled from
        /// FormFactory by _formId.
        /// </summary>
        private Kingdee.ERP.HRMS.Form.Form _form;
        private Guid _formId;
        private KDConnectionInfo _connInfo;
        private string _systemVersion;
        private string _sCode,
        _sName,
        _sDescription,
        _sProcessXml;
        private DateTime _dtCreateDate;
        private string _sAuthorID;
        private int _iPublishStatus;
        private string _sVersion;
        private DateTime _dtValidFrom,
        _dtValidTo;
        private string _serviceId;

        #endregion

        /// <summary>
        /// Needs a process row for processId: with no row, dt.Rows[0] throws, and a DBNull in
        /// FCreateDate, FPublishStatus, FValidFrom or FValidTo makes the cast throw. The default
        /// constructor leaves every field unset, including _connInfo, which the Form setter uses.
        /// </summary>
        public Process(KDConnectionInfo ConnInfo, string processId)
        {
            _connInfo = ConnInfo;
            DataTable dt = ProcessInfo.GetProcessDef(ConnInfo, processId);
            ProcessID = processId;
            Code = dt.Rows[0]["FCode"].ToString();
            Name = dt.Rows[0]["FName"].ToString();
            Description = dt.Rows[0]["FDescription"].ToString();
            ProcessXml = dt.Rows[0]["FProcessXml"].ToString();
            CreateDate = (DateTime)dt.Rows[0]["FCreateDate"];
            AuthorID = dt.Rows[0]["FAuthorID"].ToString();
            PublishStatus = (int)dt.Rows[0]["FPublishStatus"];
            Version = dt.Rows[0]["FVersion"].ToString();
            ValidFrom = (DateTime)dt.Rows[0]["FValidFrom"];
            ValidTo = (DateTime)dt.Rows[0]["FValidTo"];
            SystemVersion = dt.Rows[0]["FSystemVersion"].ToString();
            ServiceId = dt.Rows[0]["FServiceID"].ToString();
            // A null FormId column maps to Guid.Empty; otherwise the value's text is parsed as a
            // Guid.
            _formId = dt.Rows[0]["FormId"] is System.DBNull ? Guid.Empty : new Guid(dt.Rows[0]["FormId"].ToString());
        }
        //默认构造函数
        public Process()
        { }

        #region 属性定义
        //表单Id
        public Guid FormId
        {
            get
            {
                return this._formId;
            }
            set
            {
                this._formId = value;
            }
        }
        public string SystemVersion
        {
            get
            {
                return _systemVersion;
            }
            set
            {
                _systemVersion = value;
            }
        }

        //流程ID
        public string ProcessID
        {
            get
            {
                return this._sID;
            }
            set
            {
                this._sID = value;
            }
        }

        //流程编号
        public string Code
        {
            get
            {
                return this._sCode;
            }
            set
            {
                this._sCode = value;
            }
        }

        //流程名称
        public string Name
        {
            get
            {
                return this._sName;
            }
            set
            {
                this._sName = value;
            }
        }

        //说明
        public string Description
        {
            get
            {
                return this._sDescription;
            }
            set
            {
                this._sDescription = value;
            }
        }

        //流程定义XML
        public string ProcessXml
        {
            get
            {
                return this._sProcessXml;
            }
            set
            {
                this._sProcessXml = value;
            }
        }

        //创建日期
        public DateTime CreateDate
        {
            get
            {
                return this._dtCreateDate;
            }
            set
            {
                this._dtCreateDate = value;
            }
        }

        //作者ID
        public string AuthorID
        {
            get
            {
                return this._sAuthorID;
            }
            set
            {
                this._sAuthorID = value;
            }
        }

        //发布状态
        public int PublishStatus
        {
            get
            {
                return this._iPublishStatus;
            }
            set
            {
                this._iPublishStatus = value;
            }
        }

        //版本状况
        public string Version
        {
            get
            {
                return this._sVersion;
            }
            set
            {
                this._sVersion = value;
            }
        }

        //有效起始日期
        public DateTime ValidFrom
        {
            get
            {
                return this._dtValidFrom;
            }
            set
            {
                this._dtValidFrom = value;
            }
        }

        //有效截止日期
        public DateTime ValidTo
        {
            get
            {
                return this._dtValidTo;
            }
            set
            {
                this._dtValidTo = value;
            }
        }

        //服务Id
        public string ServiceId
        {
            get
            {
                return this._serviceId;
            }
            set
            {
                this._serviceId = value;
            }
        }

        public Kingdee.ERP.HRMS.Form.Form Form
        {
            get
            {
                // Loads the form only once per object; changing FormId later through its setter
                // does not reload a form that is already cached.
                if (_form == null)
                {
                    this._form = FormFactory.Instance.GetForm(this._formId);
                }
                return this._form;
            }
            set
            {
                // Reading Form first loads the current form if it is not yet cached, so the old
                // one can be dropped from FormFactory after the new id is saved; value must not be
                // null, since its Id is read.
                Kingdee.ERP.HRMS.Form.Form oldform = Form;
                this._form = value;
                this._formId = value.Id;
                // Saves the new form id on this process's row before the old form is released.
                new ProcessUpdate().Update(_connInfo, this.ProcessID, _formId.ToString());
                if (null != oldform)
                {
                    FormFactory.Instance.DropForm(oldform);
                }
            }
        }

        public Activity StartActivity
        {
            get
            {
                // Reads the definition from the "Global" set by this process id;
                // GetFirstToolActivity walks from its start activity, and the first activity found
                // is returned, or null when none is found.
                Kingdee.Erp.Base.Workflow.Model.Process d = DefinitionManager.GetProcessDefinition("Global", this.ProcessID);
                ArrayList ar = new ArrayList();
                WfBusinessManager.GetFirstToolActivity(d.StartActivity, out ar);
                if (ar.Count > 0)
                {
                    return (Activity)ar[0];
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region 静态方法
        /// <summary>
        /// Filter and sort are passed through to ProcessInfo.GetList unchanged.
        /// </summary>
        public static DataSet GetList(KDConnectionInfo ConnInfo, string sFilter, string sSort)
        {
            return ProcessInfo.GetList(ConnInfo, sFilter, sSort);
        }

        //显示数据查询，带分页数据返回
        public static DataSet GetList(KDConnectionInfo ConnInfo, string sFilter, string sSort, int iStartRow, int iPageRows, out int iDataRows)
        {
            //先取得过滤数据
            DataSet ds = ProcessInfo.GetList(ConnInfo, sFilter, sSort);

            //建立返回数据集
            DataSet dsRet = ds.Clone();
            // Rows are copied from iStartRow (zero-based) up to but not including iStartRow +
            // iPageRows, stopping at the total. With 25 rows, start 20 and 10 per page, rows 20 to
            // 24 are returned and iDataRows is 25. Clone copies only the schema, so dsRet starts
            // empty.
            int iEndRow = iStartRow + iPageRows;

            //返回数据集条数
            iDataRows = ds.Tables[0].Rows.Count;

            //添加行
            for (int i = iStartRow; (i < iEndRow && i < iDataRows); i++)
            {
                DataRow dr = dsRet.Tables[0].NewRow();
                dr.ItemArray = ds.Tables[0].Rows[i].ItemArray;
                dsRet.Tables[0].Rows.Add(dr);
            }

            return dsRet;
        }

        //查询行数
        public int GetRows(KDConnectionInfo ConnInfo, string sFilter, string sSort)
        {
            // Each ProcessInfo wrapper here follows one pattern: create it, make one call, and
            // dispose it in finally, even when the call throws.
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                return pi.GetRows(ConnInfo, sFilter, sSort);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
        }

        //查询流程XML文件
        public string GetProcDefXml(KDConnectionInfo ConnInfo, string sID)
        {
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                return pi.GetProcDefXml(ConnInfo, sID);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
        }
        /// <summary>
        /// 根据当前操作者ID取得流程ID
        /// </summary>
        public static string GetProcessID(KDConnectionInfo connInfo, string serverID, string userID)
        {
            string result = "";
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                result = pi.GetProcessID(connInfo, serverID, userID);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Only asks ProcessInfo.IsNeedUpgrade, without the document hash check that IsNeedUpgrade
        /// adds.
        /// </summary>
        public static bool IsNeedUpgradeOldWorkflow(KDConnectionInfo connInfo)
        {
            bool result = false;
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                result = pi.IsNeedUpgrade(connInfo);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return result;
        }

        public static bool IsNeedUpgrade(KDConnectionInfo connInfo)
        {
            bool result = false;
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                result = pi.IsNeedUpgrade(connInfo);
                // When no upgrade is needed, the answer becomes the hash-code check. That call
                // runs before finally disposes pi, so two ProcessInfo objects are alive at once.
                if (result == false)
                {
                    return IsNeedUpdateDocumentHashCode(connInfo);
                }
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return result;
        }

        public static bool IsNeedPublishOneStep(KDConnectionInfo connInfo)
        {
            bool result = false;
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                result = pi.IsNeedPublishOneStep(connInfo);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return result;
        }

        public static bool IsNeedUpdateDocumentHashCode(KDConnectionInfo connInfo)
        {
            bool result = false;
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                // Passes the current workflow XML version constant, WorkFlowVersionNO, to the
                // check.
                result = pi.IsNeedUpdateDocumentHashCode(connInfo, WorkFlowVersionNO);
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return result;
        }
        public static bool IsExistSameName(string name)
        {
            return ProcessInfo.IsExistSameName(name);
        }
        public static bool IsExistSameCode(string code)
        {
            return ProcessInfo.IsExistSameCode(code);
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// True when no other process has this object's trimmed Code or Name; rows whose FCode
        /// equals oldCode are left out, so an edited process does not clash with itself. For Code
        /// "P02", Name "Leave" and oldCode "P01", rows with FCode P02 or FName Leave count unless
        /// their FCode is P01. Code and Name must not be null, since Trim is called on them.
        /// </summary>
        public bool CheckOnly(KDConnectionInfo connInfo, string oldCode)
        {
            int iRet = 0;
            // EscapeSql doubles any quote inside the values because the filter is built as SQL
            // text: O'Brien becomes O''Brien.
            string filter = "(FCode='" + EscapeSql(this.Code.Trim()) + "' or FName='" + EscapeSql(this.Name.Trim()) + "') and (FCode <>'" + EscapeSql(oldCode) + "')";
            ProcessInfo pi = null;
            try
            {
                pi = new ProcessInfo();
                iRet = pi.GetRows(connInfo, filter, "");
            }
            finally
            {
                if (pi != null)
                {
                    pi.Dispose();
                }
            }
            return iRet == 0;
        }

        private static string EscapeSql(string value)
        {
            // A null value is returned as is.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 检查表单，包括fidmapping 和关键数据
        /// </summary>
        public bool CheckForm(out string message)
        {
            // With no bound form the result is false and the message null, so callers cannot rely
            // on message being set when the result is false.
            message = null;
            if (this.Form == null)
            {
                return false;
            }
            // Every key data of the process starts marked true; HasKeyData then marks as false
            // those the service's handler does not need.
            ArrayList keydataList = Kingdee.ERP.HRMS.Base.Workflow.ProcessFormKeyData.List(this.ProcessID);
            Hashtable hashKeyData = GetKeyDataUsed(keydataList);

            Kingdee.ERP.HRMS.Form.FormItemCollection items = Form.Items;
            //增加是否对业务有影响校验
            Service service = ServiceFactory.Instance.GetService(new Guid(ServiceId));
            HasKeyData(hashKeyData, keydataList, service);
            // Builds a comma-separated list of quoted names that starts with a fixed entry and
            // adds each key data marked false: with one such item named X it reads '备注','X'.
            string aryNotInput = "'备注'";
            foreach (DictionaryEntry de in hashKeyData)
            {
                if (!(bool)de.Value)
                {
                    aryNotInput += ",'" + ((Kingdee.ERP.HRMS.Base.Workflow.ProcessFormKeyData)de.Key).Name + "'";
                }

            }
            // A null result means the form passes. Any other value is mapped below to a localized
            // message: the two fixed codes get their own texts, and anything else is treated as a
            // field name placed inside the message.
            message = ServiceDB.CheckForm(this.ProcessID, this.Form.Id, aryNotInput, this.ServiceId);
            if (message != null)
            {
                if (message == "itemnotinitial")
                {
                    message = HRResource.GetResource("输入元素必须全部初始化！", "009004025366");
                }
                else if (message == "notBindBothInDue")
                {
                    message = HRResource.GetResource("必须同时绑定\"转正后职级\"和\"职级变动类型\",并且绑定后必须同时为必填!", "009004025368");
                }
                else
                {
                    message = HRResource.GetResource("本工作流业务中必须设置的字段“", "009004025364") + message + HRResource.GetResource("”还没有在这个表单中设置对应的项目，或者没设置成必须填写。设置完成后表单才能生效。", "009004025365");
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Hashtable.Add throws if the same key appears twice in the list, judged by the key type's
        /// own equality.
        /// </summary>
        private Hashtable GetKeyDataUsed(ArrayList keyData)
        {
            Hashtable hashKeyData = new Hashtable();
            for (int i = 0; i < keyData.Count; i++)
            {
                hashKeyData.Add(keyData[i], true);
            }
            return hashKeyData;
        }
        //对所有元素是否被初始化进行判断
        private bool IsNotInited(Kingdee.ERP.HRMS.Form.FormItem item)
        {
            // Works depth first and returns true as soon as this item or any nested item is an
            // input control with an uninitialized value source; an item with no such match below
            // it gives false.
            if (item.IsInputControl() && item.ValueSource.IsNotInit())
            {
                return true;
            }
            Kingdee.ERP.HRMS.Form.FormItemCollection items = item.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (IsNotInited(items[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 将业务不需要的关键数据标记为 false
        /// </summary>
        private void HasKeyData(Hashtable mapping, ArrayList keyData, Service service)
        {
            foreach (Kingdee.ERP.HRMS.Base.Workflow.ProcessFormKeyData d in keyData)
            {
                // Only entries the handler reports as not needed change, and the rest stay true;
                // indexer assignment would add a key that is not already in the table.
                if (service.BizInfoHandler.IsNeededKeyData(d) == false)
                {
                    mapping[d] = false;
                }
            }
        }

        /// <summary>
        /// Ignores this object's ProcessID and asks about the given processID.
        /// </summary>
        public bool IsExistedProcessInstance(Guid processID)
        {
            return ProcessInfo.IsExistedProcessInstance(processID);
        }
        #endregion
    }
}
