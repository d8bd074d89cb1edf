/*
 * Extends the base page so a logged-in employee can act for another employee through a proxy
 * record named by the ProxyID request value. When that value is present, CurrentProxyInfo loads
 * the proxy and checks that the current employee is its agent, and CurrentEmployee then resolves
 * to the proxy's principal; otherwise both follow the logged-in employee. UserName, EmployeeID,
 * UserID and permission codes all read from CurrentEmployee, so in proxy mode they describe the
 * principal. In proxy mode, each SubmitAssignment overload wraps the base submission in a
 * ProxyModeLocker; otherwise it calls the base directly.
 */
using System;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.WebUI;
using System.Collections;

namespace Kingdee.HR.Base
{
    public class KDPoxyPage: KDBasePage
    {
        /// <summary>
        /// Both caches belong to one page instance, so a proxy or employee, once found, is resolved
        /// only once for that page.
        /// </summary>
        private ProxyInfo info;
        private Employee emp;

        protected string ProxyID
        {
            get
            {
                // Returns an empty string instead of null when the value is absent, so callers
                // always get a string.
                if (Request["ProxyID"] != null)
                    return Request["ProxyID"];
                else
                    return string.Empty;
            }
        }

        protected bool IsProxyMode
        {
            get
            {
                // An empty ProxyID counts the same as a missing one, so a request with ProxyID=
                // runs in normal mode.
                return !string.IsNullOrEmpty(Request["ProxyID"]);
            }
        }

        protected Employee CurrentEmployee
        {
            get
            {
                // Resolved once and cached. In proxy mode, the first read goes through
                // CurrentProxyInfo, whose agent check may throw.
                if (emp == null)
                {
                    if (IsProxyMode)
                        emp = Employee.GetEmployee(CurrentProxyInfo.PrincipalID);
                    else
                        emp = WebUtils.CurrentEmployee;
                }

                return emp;
            }
        }

        protected ProxyInfo CurrentProxyInfo
        {
            get
            {
                if (IsProxyMode && info == null)
                {
                    Proxy proxy = new Proxy();
                    // new Guid throws FormatException if ProxyID is not a GUID string.
                    ProxyInfo found = proxy.GetProxyInfo(new Guid(Request["ProxyID"]));
                    // Only the proxy's agent may act for its principal.
                    if (found != null && (WebUtils.CurrentEmployee == null || found.AgentID != WebUtils.CurrentEmployee.ID))
                        throw new Exception("Not the agent of proxy : " + Request["ProxyID"]);
                    // A found proxy is cached only after it passes the agent check. When no proxy
                    // is found, info stays null and the lookup runs again on the next access.
                    info = found;
                }

                return info;
            }
        }

        protected string GetPemissionCodeString(Guid pemissionID)
        {
            if (!IsProxyMode)
                return WebUtils.GetPermissionCodeString(pemissionID);
            else
                return WebUtils.GetPermissionCodeString(pemissionID, CurrentEmployee.ID);
        }

        protected string UserName
        {
            get
            {
                // All three identity properties go through CurrentEmployee, so in proxy mode they
                // name the principal, not the signed-in agent.
                return CurrentEmployee.User.Name;
            }
        }

        protected string EmployeeID
        {
            get
            {
                return CurrentEmployee.ID.ToString();
            }
        }

        protected string UserID
        {
            get
            {
                return CurrentEmployee.userID.ToString();
            }
        }

        /// <summary>
        /// 提交活动的处理 ，判断是代理模式还是正常模式
        /// </summary>
        public new bool SubmitAssignment(string businessObjId, string businessObjName, string backActivityIds)
        {
            // These overloads hide the base methods with new rather than overriding them. Only
            // calls made through a KDPoxyPage-typed reference get the proxy lock; calls through a
            // base-typed reference skip it.
            bool result = false;
            if (IsProxyMode)
            {
                // The using block disposes the locker, keyed by ProxyID and the current
                // AssignmentID, when the base call returns or throws.
                using (ProxyModeLocker locker = new ProxyModeLocker(ProxyID, AssignmentID))
                {
                    result = base.SubmitAssignment(businessObjId, businessObjName, backActivityIds);
                }
            }
            else
            {
                result = base.SubmitAssignment(businessObjId, businessObjName, backActivityIds);
            }

            return result;
        }
        /// <summary>
        /// 提交活动的处理 ，判断是代理模式还是正常模式
        /// </summary>
        public new bool SubmitAssignment(object businessObj, string backActivityIds, string nextActivityIds, string empIds)
        {
            bool result = false;
            if (IsProxyMode)
            {
                using (ProxyModeLocker locker = new ProxyModeLocker(ProxyID, AssignmentID))
                {
                    result = base.SubmitAssignment(businessObj, backActivityIds, nextActivityIds, empIds);
                }
            }
            else
            {
                result = base.SubmitAssignment(businessObj, backActivityIds, nextActivityIds, empIds);
            }

            return result;
        }
        /// <summary>
        /// 提交活动的处理 ，判断是代理模式还是正常模式
        /// </summary>
        public new bool SubmitAssignment(string businessObjId, string businessObjName, 
            string backActivityIds, string nextActivityIds, string empIds)
        {
            bool result=false;
            if (IsProxyMode)
            {
                using (ProxyModeLocker locker = new ProxyModeLocker(ProxyID, AssignmentID))
                {
                    result = base.SubmitAssignment(businessObjId, businessObjName, backActivityIds, nextActivityIds, empIds);
                }
            }
            else
            {
                result = base.SubmitAssignment(businessObjId, businessObjName, backActivityIds, nextActivityIds, empIds);
            }

            return result;
        }
        /// <summary>
        /// 提交活动的处理 ，判断是代理模式还是正常模式
        /// </summary>
        public new bool SubmitAssignment(Hashtable businessObjs, string backActivityIds, string nextActivityIds, string empIds)
        {
            bool result = false;
            if (IsProxyMode)
            {
                using (ProxyModeLocker locker = new ProxyModeLocker(ProxyID, AssignmentID))
                {
                    result = base.SubmitAssignment(businessObjs, backActivityIds, nextActivityIds, empIds);
                }
            }
            else
            {
                result = base.SubmitAssignment(businessObjs, backActivityIds, nextActivityIds, empIds);
            }

            return result;
        }
        /// <summary>
        /// 提交活动转向的方法
        /// </summary>
        /// <param name="assignment">提交的流程实例名</param>
        /// <param name="result">执行结果 -1小于当前活动级别 0等级 1大于当前活动级别</param>
        /// <param name="backActivityIds">小于当前活动级别的活动id列表</param>
        /// <param name="activitInstanceInforList">ActivityInstanceInfor的实例集合（每一个出线信息可以起多个不同名的流程）</param>
        /// <param name="isAllfollowed">是否每个出线所对应的Workitems是否被全部执行完成</param>
        /// <param name="noHandlerAcitivitys">没有参与者的节点</param>
        /// <returns>提交活动的处理是否正确</returns>
        public new bool SubmitAssignment(string assignment, int result, string backActivityIds, 
            out ArrayList activitInstanceInforList, out bool isAllfollowed, out string noHandlerAcitivitys)
        {
            // Both branches assign all three out values by passing them on to the base call, which
            // satisfies definite assignment.
            bool rs = false;
            if (IsProxyMode)
            {
                using (ProxyModeLocker locker = new ProxyModeLocker(ProxyID, AssignmentID))
                {
                    rs = base.SubmitAssignment(assignment, result, backActivityIds, out activitInstanceInforList, out isAllfollowed, out noHandlerAcitivitys);
                }
            }
            else
            {
                rs = base.SubmitAssignment(assignment, result, backActivityIds, out activitInstanceInforList, out isAllfollowed, out noHandlerAcitivitys);
            }
            return rs;
        }
    }
}
