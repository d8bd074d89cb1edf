/*
 * Holds one workflow business object's fields and loads them from the row that BusinessObjectInfo
 * returns for an id. For saves it packs the fields into a name-keyed dictionary and hands it to a
 * BusinessObjectUpdate component. That component is made either standalone or enlisted in a
 * caller's COM+ transaction. Every write path disposes the component in a finally block, even when
 * the call throws. Listing by business type and existence checks are static pass-throughs to
 * BusinessObjectInfo.
 */
using System.Collections.Specialized;
using System.Data;
using System.EnterpriseServices;

using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// 流程引擎中的业务对象。
	/// </summary>
	public class BusinessObject
	{
		#region 成员变量

		private string _sID;
		private string _sCode;
		private string _sName;
		private string _sAlias;
		private string _sTable;
		private string _sAssemblyName;
		private string _sClassName;
        private int _isSysData;
        private string _sBusinessTypeID;

		#endregion

		#region 构造函数

		public BusinessObject()
		{
		}

        /// <summary>
        /// When no row is found, nothing is assigned: ID and the strings stay null and IsSysData
        /// stays 0.
        /// </summary>
        public BusinessObject(KDConnectionInfo connInfo, string id)
		{
            DataTable dt = BusinessObjectInfo.GetBusinessObject(connInfo, id);

            if (dt != null && dt.Rows.Count > 0)
            {
                this.ID = id;
                this.Code = dt.Rows[0]["FNumber"].ToString();
                this.Name = dt.Rows[0]["FName"].ToString();
                this.Alias = dt.Rows[0]["FAlias"].ToString();
                this.AssemblyName = dt.Rows[0]["FAssemblyName"].ToString();
                this.ClassName = dt.Rows[0]["FFullClassName"].ToString();
                this.BusinessTypeID = dt.Rows[0]["FBusinessTypeID"].ToString();
                this.Table = dt.Rows[0]["FRelativeTable"].ToString();
                // The unboxing cast works only if the column holds an Int32; DBNull or another
                // numeric type throws InvalidCastException.
                this.IsSysData = (int)dt.Rows[0]["FIsSysData"];
            }
		}

		#endregion

		#region 公共属性

		public string ID
		{
			get { return _sID; }
			set { _sID = value; }
		}

		public string Code
		{
			get { return _sCode; }
			set { _sCode = value; }
		}

		public string Name
		{
			get { return _sName; }
			set { _sName = value; }
		}

		public string Alias
		{
			get { return _sAlias; }
			set { _sAlias = value; }
		}

		public string Table
		{
			get { return _sTable; }
			set { _sTable = value; }
		}

		public string AssemblyName
		{
			get { return _sAssemblyName; }
			set { _sAssemblyName = value; }
		}

		public string ClassName
		{
			get { return _sClassName; }
			set { _sClassName = value; }
		}

        public int IsSysData
        {
            get { return _isSysData; }
            set { _isSysData = value; }
        }

        public string BusinessTypeID
        {
            get { return _sBusinessTypeID; }
            set { _sBusinessTypeID = value; }
        }

		#endregion

		#region 私有方法

		/// <summary>
		/// These keys are the field names that BusinessObjectUpdate receives for both Add and
		/// Update. IsSysData goes in as a boxed int, while the other values are strings that may be
		/// null.
		/// </summary>
		private ListDictionary GetList()
		{
			ListDictionary dict = new ListDictionary();
			dict.Add("Id", this.ID);
			dict.Add("Code", this.Code);
			dict.Add("Name", this.Name);
			dict.Add("Alias", this.Alias);
			dict.Add("Table", this.Table);
			dict.Add("ClassName", this.ClassName);
			dict.Add("AssemblyName", this.AssemblyName);
		    dict.Add("BusinessTypeID", this.BusinessTypeID);
		    dict.Add("IsSysData", this.IsSysData);
			return dict;
		}

		#endregion

        #region 事务控制
        
        /// <summary>
        /// With no transaction, the component runs on its own. Otherwise BYOT.CreateWithTransaction
        /// creates it inside the caller's COM+ transaction, so its work commits or aborts with that
        /// transaction.
        /// </summary>
        private BusinessObjectUpdate GetUpdateProvider(ITransaction transaction)
        {
            BusinessObjectUpdate model = null;
            if (transaction == null)
            {
                model = new BusinessObjectUpdate();
            }
            else
            {
                model = (BusinessObjectUpdate)BYOT.CreateWithTransaction(transaction, typeof(BusinessObjectUpdate));
            }
            return model;
        }

        #endregion

		#region 公共方法

		public void Add(KDConnectionInfo connInfo, ITransaction transaction)
		{
            BusinessObjectUpdate bizUpd = null;
            try
            {
                // The provider is assigned inside the try, so if creating it throws, bizUpd is
                // still null and the finally skips Dispose.
                bizUpd = GetUpdateProvider(transaction);
                bizUpd.Add(connInfo, GetList());
            }
            finally
            {
                if (bizUpd != null)
                {
                    bizUpd.Dispose();
                }
            }
		}

		public void Update(KDConnectionInfo connInfo, ITransaction transaction)
		{
            BusinessObjectUpdate bizUpd = null;
            try
            {
                bizUpd = GetUpdateProvider(transaction);
                bizUpd.Update(connInfo, GetList());
            }
            finally
            {
                if (bizUpd != null)
                {
                    bizUpd.Dispose();
                }
            }
		}

		/// <summary>
		/// This is static and needs only the id, so it repeats the provider choice inline rather
		/// than using the instance helper GetUpdateProvider.
		/// </summary>
		public static void Delete(KDConnectionInfo connInfo, string id, ITransaction transaction)
		{
            BusinessObjectUpdate bizUpd = null;
            try
            {
                if (transaction == null)
                {
                    bizUpd = new BusinessObjectUpdate();
                }
                else
                {
                    bizUpd = (BusinessObjectUpdate)BYOT.CreateWithTransaction(transaction, typeof(BusinessObjectUpdate));
                }
                bizUpd.Delete(connInfo, id);
            }
            finally
            {
                if (bizUpd != null)
                {
                    bizUpd.Dispose();
                }
            }
		}

		/// <summary>
		/// This static overload returns a DataTable from the database, unlike the private instance
		/// GetList, which builds the field dictionary for saves.
		/// </summary>
		public static DataTable GetList(KDConnectionInfo connInfo, string businessTypeId)
		{
            return BusinessObjectInfo.GetList(connInfo, businessTypeId);
		}

        /// <summary>
        /// The value named tableId is passed unchanged to BusinessObjectInfo.IsExist, which decides
        /// what it is matched against.
        /// </summary>
        public static bool IsExist(KDConnectionInfo connInfo,string tableId)
        {
            return BusinessObjectInfo.IsExist(connInfo, tableId);
        }
		#endregion
	}
}
