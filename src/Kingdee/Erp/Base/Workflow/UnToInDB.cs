/*
 * Gives one shared object for the wf_biz_inActiveServiceInfo records, a BizRecordDB bound to that
 * table name.
 */
namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>The records of wf_biz_inActiveServiceInfo (see BizRecordDB).</summary>
    public class UnToInDB : BizRecordDB
    {
        private static readonly UnToInDB instance = new UnToInDB();

        /// <summary>
        /// Private, so Instance is the only way to reach the object.
        /// </summary>
        private UnToInDB() : base("wf_biz_inActiveServiceInfo")
        {
        }

        public static UnToInDB Instance
        {
            get { return instance; }
        }
    }
}
