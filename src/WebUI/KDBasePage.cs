using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.WebUI
{
    public class KDBasePage : System.Web.UI.Page
    {
        protected string AssignmentID { get; }
        public bool SubmitAssignment(string businessObjId, string businessObjName, string backActivityIds) { throw new NotImplementedException(); }
        public bool SubmitAssignment(object businessObj, string backActivityIds, string nextActivityIds, string empIds) { throw new NotImplementedException(); }
        public bool SubmitAssignment(string businessObjId, string businessObjName, string backActivityIds, string nextActivityIds, string empIds) { throw new NotImplementedException(); }
        public bool SubmitAssignment(Hashtable businessObjs, string backActivityIds, string nextActivityIds, string empIds) { throw new NotImplementedException(); }
        public bool SubmitAssignment(string assignment, int result, string backActivityIds, out ArrayList activitInstanceInforList, out bool isAllfollowed, out string noHandlerAcitivitys) { throw new NotImplementedException(); }
    }
}
