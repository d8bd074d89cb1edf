/*
 * Describes one workflow parameter and saves it through ParameterUpdate, either on its own or
 * enlisted in a caller's transaction. Add and Update flatten the properties into a ListDictionary
 * keyed by storage names, then hand it to a provider that is disposed after the call. A null
 * ITransaction gives a plain ParameterUpdate; otherwise BYOT creates the provider inside that
 * transaction, so its work shares that transaction's outcome. Delete is static and removes by
 * parent ID.
 */
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using System.EnterpriseServices;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Parameter 参数
    /// </summary>
    public class Parameter
    {
        private string _sID;

        private string _sName;

        private string _sAlias;

        private string _sDescription;

        private int _dataType;

        private int _sequence;

        private string _sParentId;

        private string _sInitialValue;

        private int _mode;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Parameter()
        { }

        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get { return _sID; }
            set { _sID = value; }
        }

        /// <summary>
        /// 名字
        /// </summary>
        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get { return _sAlias; }
            set { _sAlias = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /// <summary>
        /// 顺序
        /// </summary>
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParentId
        {
            get { return _sParentId; }
            set { _sParentId = value; }
        }

        /// <summary>
        /// 初始值
        /// </summary>
        public string InitialValue
        {
            get { return _sInitialValue; }
            set { _sInitialValue = value; }
        }

        /// <summary>
        /// 模式
        /// </summary>
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// 取得参数
        /// </summary>
        private ListDictionary GetList()
        {
            // Keys are the names the provider receives, and they do not always match the property
            // names: ID goes under Id and InitialValue under InitValue. ListDictionary.Add throws
            // on a duplicate key, so each key may appear only once.
            ListDictionary dic = new ListDictionary();
            dic.Add("Id", ID);
            dic.Add("Name", Name);
            dic.Add("Alias", Alias);
            dic.Add("Description", Description);

            dic.Add("Sequence", Sequence);
            dic.Add("DataType", DataType);
            dic.Add("ParentId", ParentId);

            dic.Add("InitValue", InitialValue);
            dic.Add("Mode", Mode);

            return dic;
        }

        /// <summary>
        /// 取得参数更新/一般参数更新
        /// </summary>
        /// <param name="transaction">事务</param>
        private ParameterUpdate GetUpdateProvider(ITransaction transaction)
        {
            // Without a transaction the provider works on its own. With one,
            // BYOT.CreateWithTransaction creates the serviced component inside the caller's
            // transaction, so its work commits or aborts with it.
            ParameterUpdate updater = null;
            if (transaction == null)
            {
                updater = new ParameterUpdate();
            }
            else
            {
                updater = (ParameterUpdate)BYOT.CreateWithTransaction(transaction, typeof(ParameterUpdate));
            }
            return updater;
        }

        /// <summary>
        /// 加入进去
        /// </summary>
        /// <param name="connInfo">连接信息</param>
        /// <param name="transaction">事务</param>
        public void Add(KDConnectionInfo connInfo, ITransaction transaction)
        {
            ParameterUpdate updater = null;
            try
            {
                // Because the provider is obtained inside the try, a failure there leaves updater
                // null and skips Dispose; otherwise Dispose runs even when Add throws.
                updater = GetUpdateProvider(transaction);
                updater.Add(connInfo, GetList());
            }
            finally
            {
                if (updater != null)
                {
                    updater.Dispose();
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="connInfo">连接信息</param>
        /// <param name="transaction">事务</param>
        public void Update(KDConnectionInfo connInfo, ITransaction transaction)
        {
            ParameterUpdate updater = null;
            try
            {
                updater = GetUpdateProvider(transaction);
                // Works the same way as Add: the full property set is sent, not only the values
                // that changed.
                updater.Update(connInfo, GetList());
            }
            finally
            {
                if (updater != null)
                {
                    updater.Dispose();
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="connInfo">连接信息</param>
        /// <param name="parentId">parentId</param>
        /// <param name="transaction">事务</param>
        public static void Delete(KDConnectionInfo connInfo, string parentId, ITransaction transaction)
        {
            ParameterUpdate updater = null;
            try
            {
                // Repeats GetUpdateProvider's choice inline because that helper is an instance
                // method and this method is static.
                if (transaction == null)
                {
                    updater = new ParameterUpdate();
                }
                else
                {
                    updater = (ParameterUpdate)BYOT.CreateWithTransaction(transaction, typeof(ParameterUpdate));
                }
                // The key passed to the provider is a parent ID, not a parameter's own ID.
                updater.Delete(connInfo, parentId);
            }
            finally
            {
                if (updater != null)
                {
                    updater.Dispose();
                }
            }
        }
    }
}
