/*
 * Models an approval delegation: an agent handles workflow approvals for a principal between a
 * start and an end date, with a status and a set of process IDs it covers. ProxyInfo holds the
 * data and hands saving, copying, deleting and status changes to a new Proxy on each call. Proxy
 * turns the object into a column dictionary for ProxyDB. Insert, Update and Delete change the main
 * row and its process links inside one TransactionScope, and each change writes a log line after
 * the scope ends. ProcessList loads the linked process IDs from the database lazily, on first
 * count, enumeration or copy through the non-generic collection interfaces. Enabling a delegation
 * also mails and alerts the principal and the agent.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.K3.HR.Common.Log;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    #region ProxyInfo

    /// <summary>
    /// 代理类
    /// </summary>
    public class ProxyInfo
    {
        private Guid id;
        private string agent;
        private Guid agentID;
        private string principal;
        private Guid principalID;
        private DateTime startDate;
        private DateTime endDate;
        private DateTime createDate;
        private string creator;
        private Guid creatorID;
        private string note;
        private ProxyStatus status;
        /// <summary>
        /// Null until ProcessList is first read; the getter then creates a list bound to the ID
        /// held at that moment.
        /// </summary>
        private IList _processList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProxyInfo()
        {
            // Only the date part is kept. New delegations start in Planning, the only status
            // CheckedDelete accepts for deletion.
            createDate = DateTime.Now.Date;
            status = ProxyStatus.Planning;
        }

        /// <summary>
        /// 代理ID
        /// </summary>
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 代理人姓名
        /// </summary>
        public string Agent
        {
            get { return agent; }
            set { agent = value; }
        }

        /// <summary>
        /// 代理人ID
        /// </summary>
        public Guid AgentID
        {
            get { return agentID; }
            set { agentID = value; }
        }

        /// <summary>
        /// 被代理人姓名
        /// </summary>
        public string Principal
        {
            get { return principal; }
            set { principal = value; }
        }

        /// <summary>
        /// 被代理人ID
        /// </summary>
        public Guid PrincipalID
        {
            get { return principalID; }
            set { principalID = value; }
        }

        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        /// <summary>
        /// 终止日期
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string Creator
        {
            get { return creator; }
            set { creator = value; }
        }

        /// <summary>
        /// 创建人ID
        /// </summary>
        public Guid CreatorID
        {
            get { return creatorID; }
            set { creatorID = value; }
        }

        /// <summary>
        /// 代理说明
        /// </summary>
        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        /// <summary>
        /// 代理状态
        /// </summary>
        public ProxyStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// 流程列表
        /// </summary>
        public IList ProcessList
        {
            get
            {
                // The list captures ID when it is created, so changing ID afterwards does not
                // rebind the list's lazy database read.
                if (_processList == null)
                {
                    _processList = new ProcessList(ID);
                }
                return _processList;
            }
            set
            {
                _processList = value;
            }
        }

        /// <summary>
        /// 保存当前的ProxyInfo
        /// </summary>
        /// <returns>当前的ProxyInfo</returns>
        public ProxyInfo Save()
        {
            // Save inserts when ID is Guid.Empty, assigning a new Guid to this object first, and
            // updates otherwise; it returns this same instance.
            Proxy proxy = new Proxy();
            return proxy.Save(this);
        }

        /// <summary>
        /// Inserts this object as a new row together with its process links, without looking at ID.
        /// Pair it with Copy, which gives the object a fresh ID, so the insert does not reuse the
        /// existing row's key.
        /// </summary>
        public ProxyInfo CopyAndSave()
        {
            Proxy proxy = new Proxy();
            return proxy.CopyAndSave(this);
        }

        /// <summary>
        /// Removes the process links and the row for this ID in one transaction. Status is not
        /// checked here; CheckedDelete makes that decision.
        /// </summary>
        public void Delete()
        {
            Proxy proxy = new Proxy();
            proxy.Delete(this.ID);
        }

        /// <summary>
        /// The cast throws InvalidCastException if ProcessList was replaced with an IList of
        /// another type. Example: a Started delegation that runs until next month becomes a
        /// Planning copy running from today to tomorrow.
        /// </summary>
        public ProxyInfo Copy()
        {
            ((ProcessList)this.ProcessList).Read();
            // MemberwiseClone is shallow, so the copy shares this object's ProcessList instance.
            // Because the list was filled just above, the copy carries the original's process IDs,
            // and adding to or removing from either list changes both.
            ProxyInfo pi = this.MemberwiseClone() as ProxyInfo;
            pi.ID = Guid.NewGuid();
            pi.Status = ProxyStatus.Planning;
            pi.StartDate = DateTime.Today;
            pi.EndDate = DateTime.Today.AddDays(1);
            return pi;
        }

        /// <summary>
        /// Only Planning is deletable; Started, Stopped and Expired are refused. The message is
        /// ToString() followed by the verdict. A status outside the four cases leaves the message
        /// empty and returns false.
        /// </summary>
        public bool CheckedDelete(out string message)
        {
            StringBuilder sb = new StringBuilder();
            bool result = false;
            switch (this.Status)
            {
                case ProxyStatus.Planning:
                    sb.AppendFormat(HRResource.GetResource("{0}，可删除！", "009004058556"), this.ToString());
                    result = true;
                    break;
                case ProxyStatus.Started:
                    sb.AppendFormat(HRResource.GetResource("{0}，不可删除！", "009004058559"), this.ToString());
                    result = false;
                    break;
                case ProxyStatus.Stopped:
                    sb.AppendFormat(HRResource.GetResource("{0}，不可删除！", "009004058559"), this.ToString());
                    result = false;
                    break;
                case ProxyStatus.Expired:
                    sb.AppendFormat(HRResource.GetResource("{0}，不可删除！", "009004058559"), this.ToString());
                    result = false;
                    break;
            }
            message = sb.ToString();
            return result;
        }

        /// <summary>
        /// Planning and Stopped pass the status check, but the two checks below can still override
        /// that. Error texts accumulate one per line, and the success text is returned only when
        /// every check passed. Example: a Stopped delegation that ends today passes the switch,
        /// fails the date check, and returns only the date error.
        /// </summary>
        public bool CheckedChangeToEnable(out string message)
        {
            StringBuilder sbErr = new StringBuilder();
            StringBuilder sbSuc = new StringBuilder();
            bool result = false;
            switch (this.Status)
            {
                case ProxyStatus.Planning:
                    sbSuc.AppendFormat(HRResource.GetResource("{0}，可启用！", "009004058560"), this.ToString());
                    result = true;
                    break;
                case ProxyStatus.Started:
                    sbErr.AppendFormat(HRResource.GetResource("{0}，不需重复启用！", "009004058561"), this.ToString());
                    result = false;
                    break;
                case ProxyStatus.Stopped:
                    sbSuc.AppendFormat(HRResource.GetResource("{0}，可启用！", "009004058560"), this.ToString());
                    result = true;
                    break;
                case ProxyStatus.Expired:
                    sbErr.AppendFormat(HRResource.GetResource("{0}，不允许再次启用！", "009004058562"), this.ToString());
                    result = false;
                    break;
            }
            // Count is read through IList, so it reaches ProcessList's explicit ICollection.Count,
            // which loads the links from the database first.
            if (this.ProcessList.Count < 1)
            {
                if (sbErr.Length > 0)
                {
                    sbErr.AppendLine();
                }
                sbErr.AppendFormat(HRResource.GetResource("{0}，未加入工作流定义，无法启用！", "009004058563"), this.ToString());
                result = false;
            }
            // An end date equal to today fails, so a delegation needs at least tomorrow as its end
            // date to be enabled.
            if (this.EndDate <= DateTime.Today)
            {
                if (sbErr.Length > 0)
                {
                    sbErr.AppendLine();
                }
                sbErr.AppendFormat(HRResource.GetResource("{0}，失效日期未大于当前日期，无法启动！", "009004058564"), this.ToString());
                result = false;
            }
            if (result)
            {
                message = sbSuc.ToString();
            }
            else
            {
                message = sbErr.ToString();
            }
            return result;
        }

        /// <summary>
        /// Only a Started delegation can be disabled; every other status yields a refusal message.
        /// </summary>
        public bool CheckedChangeToDisable(out string message)
        {
            StringBuilder sb = new StringBuilder();
            bool result = false;
            switch (this.Status)
            {
                case ProxyStatus.Planning:
                    sb.AppendFormat(HRResource.GetResource("{0}，无法停用！", "009004058565"), this.ToString());
                    result = false;
                    break;
                case ProxyStatus.Started:
                    sb.AppendFormat(HRResource.GetResource("{0}，可停用！", "009004058566"), this.ToString());
                    result = true;
                    break;
                case ProxyStatus.Stopped:
                    sb.AppendFormat(HRResource.GetResource("{0}，不需重复停用！", "009004058567"), this.ToString());
                    result = false;
                    break;
                case ProxyStatus.Expired:
                    sb.AppendFormat(HRResource.GetResource("{0}，无法停用！", "009004058565"), this.ToString());
                    result = false;
                    break;
            }
            message = sb.ToString();
            return result;
        }

        /// <summary>
        /// Writes the Started status directly, without running CheckedChangeToEnable.
        /// UpdateProxyStatus then logs the change and mails both parties.
        /// </summary>
        public void ChangeToEnable()
        {
            Proxy proxy = new Proxy();
            proxy.UpdateProxyStatus(ProxyStatus.Started, this.ID);
        }

        /// <summary>
        /// Writes the Stopped status; UpdateProxyStatus logs it but sends no mail.
        /// </summary>
        public void ChangeToDisable()
        {
            Proxy proxy = new Proxy();
            proxy.UpdateProxyStatus(ProxyStatus.Stopped, this.ID);
        }

        /// <summary>
        /// A localized label for each of the four statuses, or an empty string for any other value.
        /// ToString ends with this label.
        /// </summary>
        public string StatusText
        {
            get
            {
                switch (this.Status)
                {
                    case ProxyStatus.Planning:
                        return HRResource.GetResource("计划状态", "009004058568");

                    case ProxyStatus.Started:
                        return HRResource.GetResource("启用状态", "009004053748");

                    case ProxyStatus.Stopped:
                        return HRResource.GetResource("停用状态", "009004058569");

                    case ProxyStatus.Expired:
                        return HRResource.GetResource("失效状态", "009004058570");

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// This text is the prefix of every message built by the Checked methods, so it names the
        /// agent, the principal, both dates and the status.
        /// </summary>
        public override string ToString()
        {
            return string.Format(HRResource.GetResource("{0}代理{1}自{2}至{3}{4}", "009004058571"), Agent, Principal, StartDate.ToShortDateString(), EndDate.ToShortDateString(), StatusText);
        }
    }

    #endregion

    #region ProcessList
    /// <summary>
    /// 代理流程列表
    /// </summary>
    public class ProcessList : List<Guid>, ICollection
    {
        /// <summary>
        /// The delegation whose links Read loads. It is fixed at construction.
        /// </summary>
        private Guid _proxyId;
        /// <summary>
        /// Set once Read finishes, so the database is queried at most once per instance.
        /// </summary>
        private bool isReaded;

        public ProcessList(Guid proxyId)
        {
            _proxyId = proxyId;
        }

        /// <summary>
        /// Rows are appended after any IDs already added through Add, so earlier additions are
        /// kept. A null table still marks the list as read. A FProcessID value that is not a Guid
        /// throws FormatException before the flag is set.
        /// </summary>
        public void Read()
        {
            if (!isReaded)
            {
                Proxy proxy = new Proxy();
                DataTable dt = proxy.GetProcessList(_proxyId);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        this.Add(new Guid(dr["FProcessID"].ToString()));
                    }
                }
                isReaded = true;
            }
        }

        #region ICollection 接口实现
        //声明：指定可以同步对 ICollection 的访问。 
        //   版本 2 中的新功能。
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        //获取可用于同步 ICollection 访问的对象。
        //   版本 2 中的新功能。
        object ICollection.SyncRoot
        {
            get { return this; }
        }

        //返回一个可用于循环访问集合的枚举器。
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Only the non-generic views trigger the load. Typed access through List<Guid>, such
            // as its own Count, indexer or generic foreach, sees just what is already in memory.
            Read();
            return base.GetEnumerator();
        }

        //从特定的 Array 索引处开始，将 ICollection 的元素复制到现有的一维 Array 中。 
        void ICollection.CopyTo(Array array, int index)
        {
            Read();
            // The cast throws InvalidCastException unless the target is a Guid[].
            base.CopyTo((Guid[])array, index);
        }

        //获取 ICollection 中包含的元素数。
        int ICollection.Count
        {
            get
            {
                Read();
                return base.Count;
            }
        }
        #endregion
    }
    #endregion

    #region Proxy

    /// <summary>
    /// Each instance owns its own ProxyDB and a fields dictionary. Insert and Update clear and
    /// refill the dictionary, then pass it to the log after the transaction ends.
    /// </summary>
    public class Proxy
    {
        private ProxyDB db;
        private Dictionary<string, object> fields;

        public Proxy()
        {
            db = new ProxyDB();
            fields = new Dictionary<string, object>();
        }

        #region 更新

        /// <summary>
        /// 更新
        /// </summary>
        public ProxyInfo Save(ProxyInfo info)
        {
            if (Guid.Empty == info.ID)
            {
                info.ID = Guid.NewGuid();
                this.Insert(info);
            }
            else
            {
                this.Update(info);
            }
            return info;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(ProxyInfo info)
        {
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope())
            {
                fields.Clear();
                AddField(info);

                db.Update(fields);
                // The IDs are copied first because enumerating a list that was never read would
                // load it lazily after ClearProcess, find no links and re-add nothing.
                ArrayList processes = new ArrayList();
                foreach (Guid id in info.ProcessList) processes.Add(id); // read before the links are cleared
                db.ClearProcess(new Guid[] { info.ID });
                foreach (Guid id in processes)
                {
                    db.AddProcess(info.ID, id);
                }
                // Without Complete the scope rolls back the row update and the link changes when
                // it is disposed.
                scope.Complete();
            }
            
            // Logging runs after the scope, so a logging failure cannot roll back the saved data.
            WriteLog(1, fields);
        }

        /// <summary>
        /// The status update runs outside any transaction. Started logs code 3 and mails both
        /// parties, Stopped logs code 4, and other statuses are written without a log line. The
        /// return value comes straight from ProxyDB.
        /// </summary>
        public int UpdateProxyStatus(ProxyStatus status, params Guid[] ids)
        {
            int result = db.UpdateProxyStatus((int)status, ids);
            switch (status)
            {
                case ProxyStatus.Started:
                    WriteLog(3, ids);
                    this.SendEmail(ids);
                    break;
                case ProxyStatus.Stopped:
                    WriteLog(4, ids);
                    break;
            }
            return result;
        }

        public void ClearProcess(params Guid[] proxyID)
        {
            db.ClearProcess(proxyID);
        }

        public void AddProcess(Guid proxyID, Guid processID)
        {
            db.AddProcess(proxyID, processID);
        }

        #endregion

        #region 插入

        /// <summary>
        /// 插入
        /// </summary>
        public void Insert(ProxyInfo info)
        {
            // Enumerating info.ProcessList here triggers its lazy load when it was never read, so
            // links already stored under the list's bound ID are written as well.
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope())
            {
                fields.Clear();
                AddField(info);
                db.Insert(fields);

                foreach (Guid id in info.ProcessList)
                {
                    db.AddProcess(info.ID, id);
                }

                scope.Complete();
            }

            WriteLog(0, fields);
        }

        #endregion

        #region 查询

        /// <summary>
        /// Builds a filter such as FID IN ('a','b'): each ID is quoted with a trailing comma, and
        /// the last comma is removed. A null or empty array returns an empty list without querying.
        /// </summary>
        public List<ProxyInfo> GetProxyInfos(Guid[] ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return new List<ProxyInfo>();
            }
            DataTable dt;
            StringBuilder sb = new StringBuilder("FID IN (");
            foreach(Guid item in ids)
            {
                sb.Append("'" + item.ToString() + "',");
            }
            sb.Remove(sb.ToString().LastIndexOf(','), 1);
            sb.Append(")");
            dt = db.Select(sb.ToString());
            List<ProxyInfo> piLs = new List<ProxyInfo>();
            ProxyInfo pi;
            foreach (DataRow dr in dt.Rows)
            {
                pi = CreateProxyInfo(dr);
                if (pi != null)
                {
                    piLs.Add(pi);
                }
            }
            return piLs;
        }

        /// <summary>
        /// Takes comma-separated IDs. Blank entries are skipped, and an entry that is not a Guid
        /// throws FormatException.
        /// </summary>
        public List<ProxyInfo> GetProxyInfos(string ids)
        {
            return GetProxyInfos(ConvertStringIDListToGuidList(ids));
        }

        /// <summary>
        /// 根据ID查询
        /// </summary>
        public ProxyInfo GetProxyInfo(Guid id)
        {
            // Returns null when no row matches; otherwise only the first row is mapped.
            DataTable dt = db.Select(string.Format("FID = '{0}'", id));
            if (dt.Rows.Count <= 0)
            {
                return null;
            }
            return CreateProxyInfo(dt.Rows[0]);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable GetProxyList()
        {
            // The always-true filter selects every delegation; SetExpression then adds the status
            // label column.
            DataTable dt = db.Select("1=1");
            SetExpression(ref dt);
            return dt;
        }

        /// <summary>
        /// Passes the dictionary to ProxyDB's dictionary overload of Select; it behaves exactly
        /// like GetProxyList(dict).
        /// </summary>
        public DataTable GetProxyInfo(Dictionary<string, object> dict)
        {
            DataTable dt = db.Select(dict);
            SetExpression(ref dt);
            return dt;
        }

        public DataTable GetProxyList(Dictionary<string, object> dict)
        {
            DataTable dt = db.Select(dict);
            SetExpression(ref dt);
            return dt;
        }

        public DataTable GetProcessList(Guid proxyID)
        {
            return db.GetProcessList(proxyID);
        }

        #endregion

        #region 复制

        /// <summary>
        /// 复制
        /// </summary>
        public ProxyInfo CopyAndSave(ProxyInfo info)
        {
            // Unlike Save, this always inserts and never takes the update path.
            Insert(info); // the copy has its new ID already
            return info;
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete(params Guid[] ids)
        {
            // An empty array returns before any query. One ID gives the filter " FID = 'a'";
            // several give " FID IN ('a','b')".
            DataTable dt = null;
            string filter = " FID ";
            if (ids.Length == 0)
            {
                return;
            }
            if (ids.Length == 1)
            {
                filter += "= '" + ids[0].ToString() + "'";
            }
            else
            {
                filter += "IN (" + JoinGuids(ids) + ")";
            }
            // The rows are read before deletion so the log can still describe them afterwards.
            dt = db.Select(filter);

            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope())
            {
                // Links are cleared before the rows, and both happen inside one transaction.
                ClearProcess(ids);
                db.Delete(ids);
                scope.Complete();
            }
            WriteLog(2, dt, ids);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, which is why callers clear fields first. An
        /// empty ID is written as a new Guid in FID only, and info.ID is left unchanged. Only the
        /// agent, principal and creator IDs are stored, not their names. Status is stored as its
        /// int value.
        /// </summary>
        private void AddField(ProxyInfo info)
        {
            fields.Add("FID", info.ID == Guid.Empty ? Guid.NewGuid() : info.ID);
            fields.Add("FAgentID", info.AgentID);
            fields.Add("FPrincipalID", info.PrincipalID);
            fields.Add("FStartDate", info.StartDate);
            fields.Add("FEndDate", info.EndDate);
            fields.Add("FCreateDate", info.CreateDate);
            fields.Add("FNote", info.Note);
            fields.Add("FCreatorID", info.CreatorID);
            fields.Add("FStatus", (int)(info.Status));
        }

        /// <summary>
        /// Adds a computed FStatusName column. FStatus values 0 to 3 map to the localized plan,
        /// enable, stop and expire labels, and any other value gives an empty string. Calling it
        /// twice on one table throws DuplicateNameException.
        /// </summary>
        private void SetExpression(ref DataTable dt)
        {
            string expressionTemplate = "IIF(FStatus=0,'{0}',IIF(FStatus=1,'{1}',IIF(FStatus=2,'{2}',IIF(FStatus=3,'{3}',''))))";

            dt.Columns.Add("FStatusName");
            DataColumn dc = dt.Columns["FStatusName"];
            dc.Expression = string.Format(expressionTemplate, HRResource.GetResource("计划", "009004058547"), HRResource.GetResource("启用", "009004058548"), HRResource.GetResource("停用", "009004058549"), HRResource.GetResource("失效", "009004027245"));

        }

        /// <summary>
        /// Maps the log codes used by this class, not ProxyStatus values: 0 insert, 1 update, 2
        /// delete, 3 enable, 4 disable. Any other code yields an empty suffix.
        /// </summary>
        private string GetMessageByStatus(int status)
        {
            string message;
            switch (status)
            {
                case 0:
                    message = HRResource.GetResource("新增成功！", "009004058550");
                    break;
                case 1:
                    message = HRResource.GetResource("修改成功！", "009004058551");
                    break;
                case 2:
                    message = HRResource.GetResource("删除成功！", "009004027210");
                    break;
                case 3:
                    message = HRResource.GetResource("启用成功！", "009004058552");
                    break;
                case 4:
                    message = HRResource.GetResource("停用成功！", "009004058553");
                    break;
                default:
                    message = "";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Reloads the delegations from the database so the mail uses stored names and dates.
        /// </summary>
        public void SendEmail(Guid[] ids)
        {
            List<ProxyInfo> piLs = GetProxyInfos(ids);
            foreach (ProxyInfo pi in piLs)
            {
                SendEmail(pi);
            }
        }

        /// <summary>
        /// The title and HTML body list the linked process names ordered by creation date. The
        /// principal and then the agent each receive a mail and an alert, sent as the current web
        /// user. An employee with no user account gets nothing.
        /// </summary>
        public void SendEmail(ProxyInfo proxyInfo)
        {
            string mailtitle = string.Format(HRResource.GetResource("审批代理消息：自{0}至{1} 由 {2}代理 {3} 的审批代理任务已经启用。", "009004058574"), proxyInfo.StartDate.ToShortDateString(), proxyInfo.EndDate.ToShortDateString(), proxyInfo.Agent, proxyInfo.Principal);
            StringBuilder sb = new StringBuilder();
            //邮件内容：CR20121016005，审批代理的流程列表为占位
            if (proxyInfo.ProcessList.Count > 0)
            {
                // ToArray uses List<Guid> directly, which does not load; the Count check above has
                // already triggered the load through ICollection.
                DataTable dt = ProcessInfo.GetProcessByIDsOrderByCreateDate(((List<Guid>)proxyInfo.ProcessList).ToArray());
                foreach (DataRow dr in dt.Rows)
                {
                    sb.AppendLine("&nbsp;&nbsp;" + dr["FName"].ToString() + ";<br/>");
                }
            }
            string mailcontent = string.Format(HRResource.GetResource("审批代理内容：<br/>&nbsp;自{0} 至 {1} （不包括当天），{2}（{3}）可代理{4}（{5}）进行以下流程的审批处理。<br/>可代理审批的流程：<br/>{6}", "009004058575"), proxyInfo.StartDate.ToShortDateString(), proxyInfo.EndDate.ToShortDateString(), proxyInfo.Agent, new Employee(proxyInfo.AgentID).Code, proxyInfo.Principal, new Employee(proxyInfo.PrincipalID).Code, sb.ToString());

            // Only the first user account found for the employee is notified.
            User[] userLs = Kingdee.ERP.HRMS.BusinessFacade.UserSystem.UserFactory.Instance.GetUserbyEmpid(proxyInfo.PrincipalID);
            if (userLs.Length > 0)
            {
                SynSendToEmailTask sendMailTaskAppRefresh = new SynSendToEmailTask(Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.ID, userLs[0].ID, mailtitle, mailcontent, Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.Name);
                sendMailTaskAppRefresh.SendEmail();
                Kingdee.ERP.HRMS.BusinessFacade.MessageSystem.Message.InsertAlertMessage(Guid.NewGuid(), userLs[0].ID, Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.ID, mailtitle, mailcontent, false);
            }

            User[] userLsApp = Kingdee.ERP.HRMS.BusinessFacade.UserSystem.UserFactory.Instance.GetUserbyEmpid(proxyInfo.AgentID);
            if (userLsApp.Length > 0)
            {
                SynSendToEmailTask sendMailTask = new SynSendToEmailTask(Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.ID, userLsApp[0].ID, mailtitle, mailcontent, Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.Name);
                sendMailTask.SendEmail();
                Kingdee.ERP.HRMS.BusinessFacade.MessageSystem.Message.InsertAlertMessage(Guid.NewGuid(), userLsApp[0].ID, Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser.ID, mailtitle, mailcontent, false);
            }
        }

        #region 日志

        /// <summary>
        /// Used after Insert and Update. The employees are looked up by the IDs in the dictionary,
        /// and the date entries must be DateTime, or the casts throw.
        /// </summary>
        private void WriteLog(int status, Dictionary<string, object> dict)
        {
            Employee agent = Employee.GetEmployee(new Guid(dict["FAgentID"].ToString()));
            Employee principal = Employee.GetEmployee(new Guid(dict["FPrincipalID"].ToString()));
            string message = GetMessageByStatus(status);
            message = string.Format(HRResource.GetResource("自{0}至{1}，由{2}（{3}）代理{4}（{5}）处理工作流审批，", "009004058554"), ((DateTime)dict["FStartDate"]).ToShortDateString(), ((DateTime)dict["FEndDate"]).ToShortDateString(), agent.Name, agent.Code, principal.Name, principal.Code) + message;
            LogProxy.Info("HRC00260", message);
        }

        /// <summary>
        /// Rereads the changed rows and writes one log line per row. An empty array writes nothing.
        /// </summary>
        private void WriteLog(int status, params Guid[] ids)
        {
            DataTable dt = null;
            string filter = " FID ";
            if (ids.Length == 0)
            {
                return;
            }
            if (ids.Length == 1)
            {
                filter += "= '" + ids[0].ToString() + "'";
            }
            else
            {
                filter += "IN (" + JoinGuids(ids) + ")";
            }
            dt = db.Select(filter);
            string message;
            Employee agent, principal;
            foreach (DataRow dr in dt.Rows)
            {
                message = GetMessageByStatus(status);
                agent = Employee.GetEmployee(new Guid(dr["FAgentID"].ToString()));
                principal = Employee.GetEmployee(new Guid(dr["FPrincipalID"].ToString()));
                message = string.Format(HRResource.GetResource("自{0}至{1}，由{2}（{3}）代理{4}（{5}）处理工作流审批，", "009004058554"), ((DateTime)dr["FStartDate"]).ToShortDateString(), ((DateTime)dr["FEndDate"]).ToShortDateString(), agent.Name, agent.Code, principal.Name, principal.Code) + message;
                LogProxy.Info("HRC00260", message);
            }
        }

        /// <summary>
        /// Used after deletion, when the rows no longer exist, so it works from the table captured
        /// beforehand.
        /// </summary>
        private void WriteLog(int status, DataTable dt, params Guid[] ids)
        {
            string message;
            Employee agent, principal;
            foreach (DataRow dr in dt.Rows)
            {
                message = GetMessageByStatus(status);
                agent = Employee.GetEmployee(new Guid(dr["FAgentID"].ToString()));
                principal = Employee.GetEmployee(new Guid(dr["FPrincipalID"].ToString()));
                message = string.Format(HRResource.GetResource("自{0}至{1}，由{2}（{3}）代理{4}（{5}）处理工作流审批，", "009004058554"), ((DateTime)dr["FStartDate"]).ToShortDateString(), ((DateTime)dr["FEndDate"]).ToShortDateString(), agent.Name, agent.Code, principal.Name, principal.Code) + message;
                LogProxy.Info("HRC00260", message);
            }
        }

        #endregion

        /// <summary>
        /// Example: " a , ,b" yields two Guids once the blank middle entry is dropped.
        /// </summary>
        private Guid[] ConvertStringIDListToGuidList(string strIDs)
        {
            string[] ls = strIDs.Split(',');
            List<Guid> lsGuids = new List<Guid>();
            foreach (string item in ls)
            {
                if (!string.IsNullOrEmpty(item.Trim()))
                {
                    lsGuids.Add(new Guid(item.Trim()));
                }
            }
            return lsGuids.ToArray();
        }

        /// <summary>
        /// Example: two IDs become 'a','b', ready for an IN clause.
        /// </summary>
        private string JoinGuids(Guid[] ids)
        {
            int length = ids.Length;
            string[] strings = new string[length];
            for (int i = 0; i < length; ++i)
            {
                strings[i] = string.Format("'{0}'", ids[i]);
            }
            return string.Join(",", strings);
        }

        #endregion

        #region create information

        /// <summary>
        /// FAgent, FPrincipal and FCreator come from the selected table even though AddField never
        /// writes them. FStatus is unboxed directly, so it must hold a value castable to
        /// ProxyStatus. ProcessList is not loaded here; it binds to this ID on first access.
        /// </summary>
        public static ProxyInfo CreateProxyInfo(DataRow dr)
        {
            ProxyInfo pi = new ProxyInfo();
            pi.ID = DbUtils.GetGuidValue(dr["FID"]);
            pi.Agent = DbUtils.GetStringValue(dr["FAgent"]);
            pi.AgentID = DbUtils.GetGuidValue(dr["FAgentID"]);
            pi.Principal = DbUtils.GetStringValue(dr["FPrincipal"]);
            pi.PrincipalID = DbUtils.GetGuidValue(dr["FPrincipalID"]);
            pi.StartDate = DbUtils.GetDateTimeValue(dr["FStartDate"]);
            pi.EndDate = DbUtils.GetDateTimeValue(dr["FEndDate"]);
            pi.CreateDate = DbUtils.GetDateTimeValue(dr["FCreateDate"]);
            pi.Creator = DbUtils.GetStringValue(dr["FCreator"]);
            pi.CreatorID = DbUtils.GetGuidValue(dr["FCreatorID"]);
            pi.Note = DbUtils.GetStringValue(dr["FNote"]);
            pi.Status = (ProxyStatus)dr["FStatus"];
            return pi;
        }

        #endregion
    }

    #endregion
}
