/*
 * One RedeployDB object, reached through Instance, serves these records; no other can be made.
 */
namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>The records of Wf_biz_RedployInfo (see BizRecordDB).</summary>
    public class RedeployDB : BizRecordDB
    {
        private static readonly RedeployDB instance = new RedeployDB();

        /// <summary>
        /// Hands this table's name to the base constructor.
        /// </summary>
        private RedeployDB() : base("Wf_biz_RedployInfo")
        {
        }

        public static RedeployDB Instance
        {
            get { return instance; }
        }
    }
}
