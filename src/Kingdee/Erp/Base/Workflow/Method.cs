/*
 * Holds one method record (ID, names, description, return type, sort order and a static flag) and
 * writes it through a MethodUpdate provider. Add and Update flatten the properties into a
 * ListDictionary with GetList and pass it along with the connection info. The static Delete needs
 * only the ID. Each call creates its own provider, enlisted in the caller's COM+ transaction when
 * one is given, and disposes it before returning, even on failure.
 */
using System.Collections.Specialized;
using System.EnterpriseServices;
using Kingdee.BOS.SystemFramework;
namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// 方法
	/// </summary>
	public class Method
	{
        /// <summary>
        /// 构造函数
        /// </summary>
		public Method()
		{
		}
        private string _sID;
        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get { return _sID; }
            set { _sID = value; }
        }
        private string _sName;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }
        private string _sAlias;
        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get { return _sAlias; }
            set { _sAlias = value; }
        }
        private string _sDescription;
        /// <summary>
        /// 说明
        /// </summary>
        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }
        private int _returnType;
        /// <summary>
        /// 返回类型
        /// </summary>
        public int ReturnType
        {
            get { return _returnType; }
            set { _returnType = value; }
        }
        private int _sequence;
        /// <summary>
        /// 排序
        /// </summary>
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }
        /// <summary>
        /// The static flag is kept as an int, not a bool, and is saved under the key "Static".
        /// </summary>
        private int _isStatic;
        /// <summary>
        /// 是否静态
        /// </summary>
        public int IsStatic
        {
            get { return _isStatic; }
            set { _isStatic = value; }
        }
        /// <summary>
        /// The keys are the names the provider receives; Id and Static differ from the property
        /// names ID and IsStatic. Unset strings are added as null and unset ints as 0.
        /// </summary>
        private ListDictionary GetList()
        {
            ListDictionary list = new ListDictionary();
            list.Add("Id", ID);
            list.Add("Name", Name);
            list.Add("Alias", Alias);
            list.Add("Description", Description);
            list.Add("Sequence", Sequence);
            list.Add("Static", IsStatic);
            list.Add("ReturnType", ReturnType);
            return list;
        }
        /// <summary>
        /// 获取MethodUpdate
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        private MethodUpdate GetUpdateProvider(ITransaction transaction)
        {
            MethodUpdate updateProvider = null;
            // A null transaction gives a standalone provider. Otherwise BYOT.CreateWithTransaction
            // creates the provider inside the supplied COM+ transaction, so its work commits or
            // aborts with the caller's.
            if (transaction == null)
            {
                updateProvider = new MethodUpdate();
            }
            else
            {
                updateProvider = (MethodUpdate)BYOT.CreateWithTransaction(transaction, typeof(MethodUpdate));
            }
            return updateProvider;
        }
        /// <summary>
        /// 添加对象
        /// </summary>
        /// <param name="connInfo"></param>
        /// <param name="transaction"></param>
        public void Add(KDConnectionInfo connInfo, ITransaction transaction)
        {
            MethodUpdate updateProvider = null;
            try
            {
                updateProvider = GetUpdateProvider(transaction);
                // GetList reads the property values at call time, so properties never set are sent
                // as null or 0.
                updateProvider.Add(connInfo, GetList());
            }
            finally
            {
                // The null check covers a failure inside GetUpdateProvider, which leaves
                // updateProvider unassigned.
                if (updateProvider != null)
                {
                    updateProvider.Dispose();
                }
            }
        }
        /// <summary>
        /// 更新对象
        /// </summary>
        /// <param name="connInfo"></param>
        /// <param name="transaction"></param>
        public void Update(KDConnectionInfo connInfo, ITransaction transaction)
        {
            MethodUpdate updateProvider = null;
            try
            {
                updateProvider = GetUpdateProvider(transaction);
                // Sends the full dictionary from GetList, the same set of keys that Add sends.
                updateProvider.Update(connInfo, GetList());
            }
            finally
            {
                if (updateProvider != null)
                {
                    updateProvider.Dispose();
                }
            }
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="connInfo"></param>
        /// <param name="id"></param>
        /// <param name="transaction"></param>
        public static void Delete(KDConnectionInfo connInfo, string id, ITransaction transaction)
        {
            MethodUpdate updateProvider = null;
            try
            {
                // This repeats GetUpdateProvider's logic because a static method cannot call that
                // private instance method without an object.
                if (transaction == null)
                {
                    updateProvider = new MethodUpdate();
                }
                else
                {
                    updateProvider = (MethodUpdate)BYOT.CreateWithTransaction(transaction, typeof(MethodUpdate));
                }
                // Only the ID is passed; no other property takes part in a delete.
                updateProvider.Delete(connInfo, id);
            }
            finally
            {
                if (updateProvider != null)
                {
                    updateProvider.Dispose();
                }
            }
        }
	}
}
