/*
 * Gives one shared object for the Wf_biz_TransferInInfo records, a BizRecordDB bound to that table
 * name.
 */
namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>The records of Wf_biz_TransferInInfo (see BizRecordDB).</summary>
    public class TransferInDB : BizRecordDB
    {
        private static readonly TransferInDB instance = new TransferInDB();

        /// <summary>
        /// Private, so Instance is the only way to reach the object.
        /// </summary>
        private TransferInDB() : base("Wf_biz_TransferInInfo")
        {
        }

        public static TransferInDB Instance
        {
            get { return instance; }
        }
    }
}
