/*
 * Represents the manual-entry input mode, index 0, where node participants type the value
 * themselves. It supplies no select URL, script name or script body, and its ProcessControl leaves
 * the control as rendered, so no picker is attached.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Base.BusinessEntity.FormEntity.InputMode;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;
using System.Web.UI.HtmlControls;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 由节点参与人手工输入
    /// </summary>
    public class SystemNullTree : ISystemDataTree
    {

        #region ISystemDataTree 成员

        public string Name
        {
            get { return "由节点参与人手工输入"; }
        }

        public string Name_CHT
        {
            get { return "由節點參與人手工輸入"; }
        }

        public string Name_EN
        {
            get { return "Manual input by node participants"; }
        }

        /// <summary>
        /// Each read returns a fresh instance.
        /// </summary>
        public ISystemDataTree NewInstance
        {
            get { return new SystemNullTree(); }
        }

        public int Index
        {
            get { return 0; }
        }

        public string SelectTreeURL
        {
            get { return null; }
        }

        public string JavaScriptName
        {
            get { return null; }
        }

        /// <summary>
        /// Returns null for any range codes, so callers get no script for this mode.
        /// </summary>
        public string GetJavaScriptBody(params string[] rangeCode)
        {
            return null;
        }

        private string m_permissionID = "";

        /// <summary>
        /// The setters store their values, but the getters return fixed results. Assigning
        /// PermissionID, RightCode, IsStarter, ProcessID, PositionID or EmpID therefore never
        /// changes what callers read back.
        /// </summary>
        public string PermissionID
        {
            get { return null; }
            set { m_permissionID = value; }
        }

        private string rightCode = "";
        public string RightCode
        {
            get { return null; }
            set { rightCode = value; }
        }

        #endregion

        private bool _isStarter;
        public bool IsStarter
        {
            get
            {
                return false;
            }
            set
            {
                _isStarter = value;
            }
        }

        private Guid _processID;
        public Guid ProcessID
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
                _processID = value;
            }
        }

        private Guid _positionID;
        public Guid PositionID
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
                _positionID = value;
            }
        }

        private Guid _empID;
        public Guid EmpID
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
                _empID = value;
            }
        }

        /// <summary>
        /// Does nothing: the field keeps its default editable input, with no read-only flag, hidden
        /// ID field or lookup icon.
        /// </summary>
        public void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {

        }
    }
}
