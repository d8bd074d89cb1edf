/*
 * Exposes one BizRecordDB over wf_biz_inunactivatedserviceinfo through Instance; the constructor
 * is private, so the static field holds the only object.
 */
namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>The records of wf_biz_inunactivatedserviceinfo (see BizRecordDB).</summary>
    public class InToUnDB : BizRecordDB
    {
        private static readonly InToUnDB instance = new InToUnDB();

        private InToUnDB() : base("wf_biz_inunactivatedserviceinfo")
        {
        }

        public static InToUnDB Instance
        {
            get { return instance; }
        }
    }
}
