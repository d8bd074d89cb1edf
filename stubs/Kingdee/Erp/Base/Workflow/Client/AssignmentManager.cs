// Stand-in for Kingdee.Erp.Base.Workflow.Client.AssignmentManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow.Client
{
    public class AssignmentManager
    {
        public static void StartProcess(string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo connectionInfo, string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo connInfo, string processId, string v1, string bizObjName, string name, string v2, string v3, out string procInstId) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId, out string assignmentId, out ArrayList nextActivityInfo) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId, out string assignmentId, out Hashtable htNextActivityInfo) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo kDConnectionInfo, string processId, string v, string bizObjName, string processTitle1, string url, string titleString, out string procInstId, out string assignmentId, out ArrayList nextActivityInfo) { throw new NotImplementedException(); }
        public static void StartProcess(KDConnectionInfo kDConnectionInfo, string processId, string v, string bizObjName, string processTitle1, string url, string titleString, out string procInstId, out string assignmentId, out Hashtable htNextActivityInfo) { throw new NotImplementedException(); }
    }
}
