/*
 * Plain record of a process description. Its public fields have PdID marked as primary key, and
 * two read-only properties turn PdState into display text.
 */
using System;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Schema;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    #region ProcessDescription Class
    public class ProcessDescription
    {
        [PrimaryKey]
        public string PdID;
        public string PdName;
        public string PdDesciption;
        public string PdData;
        public int PdState;
        public DateTime PdModifyTime;
        public Guid PdModifyUserID;
        public string EnableState
        {
            get
            {
                // Only PdState 2 yields 是, and any other value, including the default 0, yields 否.
                if (PdState == 2)
                    return "是";
                return "否";
            }
        }


        public string StateString
        {
            get
            {
                // Same test as EnableState, with 启用 or 没启用 as the text.
                if (PdState == 2)
                {
                    return "启用";
                }
                return "没启用";
            }
        }
    }
    #endregion ProcessDescription Class
}
