/*
 * Gives one shared object for the Wf_biz_TransferOutInfo records, a BizRecordDB bound to that
 * table name.
 */
namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>The records of Wf_biz_TransferOutInfo (see BizRecordDB).</summary>
    public class TransferOutDB : BizRecordDB
    {
        private static readonly TransferOutDB instance = new TransferOutDB();

        /// <summary>
        /// Private, so Instance is the only way to reach the object.
        /// </summary>
        private TransferOutDB() : base("Wf_biz_TransferOutInfo")
        {
        }

        public static TransferOutDB Instance
        {
            get { return instance; }
        }
    }
}
