/*
 * Holds the definition of one operation as nine settable properties and saves it through
 * OperateUpdate. Add and Update pack the properties into a name-value list and pass it, with the
 * connection info, to an OperateUpdate. That OperateUpdate is created directly or, when a
 * transaction is given, created inside that transaction through BYOT. Each OperateUpdate is
 * disposed in a finally block after one call.
 */
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using System.EnterpriseServices;

namespace Kingdee.Erp.Base.Workflow
{
    public class Operate
    {
        private string _sID;
        private string _sName;
        private string _sAlias;
        private string _sDescription;
        private int _operateType;
        private string _sBizObjId;
        private string _sUrl;
        private string _sBOMethodId;
        private int _sequence;

        public Operate()
        {
        }

        public string ID
        {
            get{return _sID;}
            set{_sID = value;}
        }

        public string Name
        {
            get{return _sName;}
            set{_sName = value;}
        }

        public string Alias
        {
            get{return _sAlias;}
            set{_sAlias = value;}
        }

        public string Description
        {
            get{return _sDescription;}
            set{_sDescription = value;}
        }

        public int OperateType
        {
            get{return _operateType;}
            set{_operateType = value;}
        }

        public string BizObjId
        {
            get{return _sBizObjId;}
            set{_sBizObjId = value;}
        }

        public string Url
        {
            get{return _sUrl;}
            set{_sUrl = value;}
        }

        public string BOMethodId
        {
            get{return _sBOMethodId;}
            set{_sBOMethodId = value;}
        }

        public int Sequence
        {
            get{return _sequence;}
            set{_sequence = value;}
        }

        /// <summary>
        /// The keys are the parameter names handed to OperateUpdate; BOMethodId is stored under the
        /// key MethodId, not under its property name. ListDictionary keeps the entries in insertion
        /// order.
        /// </summary>
        private ListDictionary GetList()
        {
            ListDictionary sqlParams = new ListDictionary();
            sqlParams.Add("Id", this.ID);
            sqlParams.Add("Name", this.Name);
            sqlParams.Add("Alias", this.Alias);
            sqlParams.Add("Description", this.Description);
            sqlParams.Add("Sequence", this.Sequence);
            sqlParams.Add("OperateType", this.OperateType);
            sqlParams.Add("Url", this.Url);
            sqlParams.Add("MethodId", this.BOMethodId);
            sqlParams.Add("BizObjId", this.BizObjId);
            return sqlParams;
        }

        /// <summary>
        /// A null transaction gives a plain OperateUpdate. Otherwise BYOT.CreateWithTransaction
        /// creates it enlisted in the caller's transaction, so its work commits or rolls back with
        /// that transaction.
        /// </summary>
        private OperateUpdate GetUpdateProvider(ITransaction transaction)
        {
            OperateUpdate update = null;
            if (transaction == null)
            {
                update = new OperateUpdate();
            }
            else
            {
                update = (OperateUpdate)BYOT.CreateWithTransaction(transaction, typeof(OperateUpdate));
            }
            return update;
        }

        /// <summary>
        /// Dispose runs in finally, so the provider is released even when Add throws; the null
        /// check skips a provider that was never created.
        /// </summary>
        public void Add(KDConnectionInfo connInfo, ITransaction transaction)
        {
            OperateUpdate update= null;
            try
            {
                update = GetUpdateProvider(transaction);
                update.Add(connInfo, GetList());
            }
            finally
            {
                if (update != null)
                {
                    update.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Add, calling Update with all nine values.
        /// </summary>
        public void Update(KDConnectionInfo connInfo, ITransaction transaction)
        {
            OperateUpdate update=null;
            try
            {
                update = GetUpdateProvider(transaction);
                update.Update(connInfo, GetList());
            }
            finally
            {
                if (update != null)
                {
                    update.Dispose();
                }
            }
        }

        /// <summary>
        /// Because this method is static, it cannot use the instance helper GetUpdateProvider, so
        /// it repeats the same transaction choice inline. Only the ID is passed.
        /// </summary>
        public static void Delete(KDConnectionInfo connInfo, string id, ITransaction transaction)
        {
            OperateUpdate update = null;
            try
            {
                if (transaction == null)
                {
                    update = new OperateUpdate();
                }
                else
                {
                    update = (OperateUpdate)BYOT.CreateWithTransaction(transaction, typeof(OperateUpdate));
                }
                update.Delete(connInfo, id);
            }
            finally
            {
                if (update != null)
                {
                    update.Dispose();
                }
            }
        }
    }
}
