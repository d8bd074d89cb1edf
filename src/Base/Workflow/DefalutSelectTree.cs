/*
 * Provides the shared base for workflow form fields whose value is picked from a selection tree. A
 * subclass supplies its display names, its `Index`, the dialog URL and the name of its client
 * script function. `ProcessControl` makes the input read-only and adds a hidden "_hd_id" field
 * next to it. When editing is allowed it also adds a lookup image and fills `functionBody` from
 * `functionFrame`, which `GetJavaScriptBody` then formats again with range codes. Setting
 * `PermissionID` rebuilds `RightCode` from permission codes and, for starters, from the process
 * range, so `IsStarter`, `EmpID`, `PositionID` and `ProcessID` must already be set at that point.
 */
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.WebUI;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Form;
using System;
using System.Collections.Generic;
using System.Text;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 定义2.1版本的选择树接口
    /// </summary>
    public abstract class DefalutSelectTree : ISystemDataTree
    {
        public abstract string Name { get; }
        public abstract string Name_CHT { get; }
        public abstract string Name_EN { get; }
        public abstract ISystemDataTree NewInstance{ get;}
        /// <summary>
        /// Compared with `item.InputMode` in `ProcessControl` to decide whether a field belongs to
        /// this tree, and used by `SystemDataTreeManager` as the registry key.
        /// </summary>
        public abstract int Index{get;}
        public abstract string SelectTreeURL{get;}
        public abstract string JavaScriptName{get;}
		
        /// <summary>
        /// An empty string means no data permission is set, and `GetRangesCodeString` then skips
        /// the permission lookup.
        /// </summary>
        private string _permissionID = "";

        /// <summary>
        /// 当前载体的数据权限ID，通过数据方案设置
        /// </summary>
        public string PermissionID
        {
            get { return _permissionID; }
            set
            {
                _permissionID = value;
                // `RightCode` is recomputed only here, so later changes to the starter, employee,
                // position or process fields leave it stale until `PermissionID` is assigned
                // again.
                RightCode = this.GetRangesCodeString();
            }
        }
        
        /// <summary>
        /// Comma-separated range codes with no prefix-redundant or repeated entries when built by
        /// `GetRangesCodeString`; the public setter stores any value as given.
        /// </summary>
        private string rightCode = "";

        /// <summary>
        /// 数据权限数组。
        /// </summary>
        public string RightCode
        {
            get { return rightCode; }
            set { rightCode = value; }
        }

        /// <summary>
        /// 此选择树在流程单据中是否为选人活动的参与者
        /// </summary>
        private bool _isStarter = false;
        /// <summary>
        /// 此选择树在流程单据中是否为选人活动的参与者
        /// </summary>
        public bool IsStarter
        {
            set { _isStarter = value; }
            get { return _isStarter; }
        }

        /// <summary>
        /// Together with `_empID` and `_positionID`, passed to `WorkflowRightRange.GetProcessRange`
        /// when `_isStarter` is true.
        /// </summary>
        private Guid _processID;
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public Guid ProcessID
        {
            set { _processID = value; }
            get { return _processID; }
        }
        private Guid _positionID;
        /// <summary>
        /// 候选人职位
        /// </summary>
        public Guid PositionID
        {
            get { return _positionID; }
            set { _positionID = value; }
        }
        private Guid _empID;
        /// <summary>
        /// 候选人职员
        /// </summary>
        public Guid EmpID
        {
            get { return _empID; }
            set { _empID = value; }
        }

        #region "JavaScript"
        /// <summary>
        /// Stays null until `ProcessControl` runs with editing allowed, so `GetJavaScriptBody`
        /// returns null for read-only fields.
        /// </summary>
        protected string functionBody;
        /// <summary>
        /// Second formatting pass: `rangeCode` fills any `{0}` placeholder left from the first pass
        /// in `ProcessControl`. With `functionFrame`, `rangeCode[0]` becomes the
        /// `CustomRootItemData` query value.
        /// </summary>
        public virtual string GetJavaScriptBody(params string[] rangeCode)
        {
            if (functionBody != null)
            {
                return string.Format(functionBody, rangeCode);
            }
            return null;
        }
        protected string GetRangesCode()
        {
            return this.RightCode;
        }

        /// <summary>
        /// Example: permission codes "01","0102" with a process range "03" build "01,0102,03",
        /// which `GetPureCode` reduces to "01,03".
        /// </summary>
        private string GetRangesCodeString()
        {
            StringBuilder rangecode = new StringBuilder();
            if (this._permissionID != "")
            {
                // `new Guid` throws `FormatException` when `_permissionID` is not in GUID form.
                string[] ranges = WebUtils.GetPermissionCode( new Guid(this._permissionID));

                foreach (string range in ranges)
                {
                    // Adds a comma only between entries, never before the first one.
                    if (rangecode.ToString()!=string.Empty)
                    {
                        rangecode.Append(",");
                    }
                    rangecode.Append(range);
                }
            }

            if (this._isStarter)
            {
                string processRangeCode = WorkflowRightRange.GetProcessRange(_empID,_positionID,_processID);
                // With no permission codes, the process range is used alone, even when it is
                // empty. Otherwise it is appended only when non-empty, so no trailing comma
                // appears.
                if (rangecode.ToString().Length == 0)
                {
                    rangecode.Append(processRangeCode);
                }
				else if (processRangeCode.Length != 0)
				{
					rangecode.Append("," + processRangeCode);
				}
            }

            string strRangeCode = rangecode.ToString();
            // An empty result is returned as is, without passing it through `GetPureCode`.
            if (strRangeCode.Length !=0)
            {
                strRangeCode = this.GetPureCode(strRangeCode);
            }
           
            return strRangeCode;
        }

        /// <summary>
        /// Two-stage template. The first `string.Format` turns `{{{{` into `{{` and `{{0}}` into
        /// `{0}`. The second, in `GetJavaScriptBody`, turns `{{` into the script's braces and fills
        /// `{0}` with a range code.
        /// </summary>
        protected string functionFrame = @"
		function {0}(itemName)
		{{{{
			var rtnValue, url, title, feature;

			url = '{1}&CustomRootItemData={{0}}';
			feature = 'dialogWidth:300px;dialogHeight:385px;center:yes;help:no;resizable:yes;status:no;scroll:no';
			title = '{2}';

			rtnValue = showDialogBox(dialogboxUrl, url, title, feature);
					
			if(rtnValue != null)
			{{{{	
				document.forms[0].elements['MyForm_'+itemName].value=rtnValue.name;//显示的名称
				document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.uniqueId; //实际存放的id		
			}}}}			
		}}}}
";

        #endregion
        #region "Object control"

        /// <summary>
        /// `TransferOutType` implements this by repeating the protected overload's steps with its
        /// own attributes and tooltip.
        /// </summary>
        public abstract void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit);

        protected void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit, string imageAlt)
        {
            // Acts only when the field is an activity participant and its input mode equals this
            // tree's `Index`; otherwise the control is left untouched.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl htmlControl = control as HtmlInputControl;
                if (htmlControl != null)
                {
                    // The tooltip literal doubles as the flag that tags both the input and the
                    // hidden field as employee items.
                    if (imageAlt == "选择员工名称")
                        htmlControl.Attributes.Add("item_type", "employee");
                    // Read-only, so the value can change only through the dialog script, which
                    // fills both this input and the hidden ID.
                    htmlControl.Attributes.Add("readonly", "readonly");//在此文本框中添加readonly控制

                    if (data != null && data.HasInputValue(item))
                    {
                        htmlControl.Value = data.GetString(item);
                    }

                    HtmlInputHidden hidden = new HtmlInputHidden();
                    // The generated script writes the chosen id to `'MyForm_' + itemName +
                    // '_hd_id'`, so this suffix must stay in step with `functionFrame`.
                    hidden.ID = control.ID + "_hd_id";//控制隐藏表单的ID
                    if (data != null && data.HasInputValueID(item))
                    {
                        //显示的名称	
                        hidden.Value = data.GetStringID(item);
                    }
                    if (imageAlt == "选择员工名称")
                        hidden.Attributes.Add("item_type", "employee");
                    // Needs `control.Parent`; a control without a parent would throw here.
                    control.Parent.Controls.Add(hidden);
                }
                if (isAllowEdit)
                {
                    Literal img = new Literal();
                    img.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + imageAlt + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(img);
                    // First formatting pass: `{0}` is the function name (matching the image's
                    // `onclick`), `{1}` the dialog URL and `{2}` the dialog title.
                    functionBody = string.Format(functionFrame, JavaScriptName, SelectTreeURL, Name);

                }
            }
        }

        #endregion
        /// <summary>
        /// Removes every code that starts with another different code in the list, then removes
        /// repeats, keeping first-seen order. Example: "01,0102,03,01" becomes "01,03,01" and then
        /// "01,03". An empty entry, as from "a,,b", is a prefix of every code and so removes all
        /// non-empty entries.
        /// </summary>
        private string GetPureCode(string code)
        {
            string[] combinecode = code.Split(',');

            ArrayList combinedcode = new ArrayList();
            for (int i = 0; i < combinecode.Length; i++)
            {
                combinedcode.Add(combinecode[i]);
            }

            for (int i = 0; i < combinedcode.Count; i++)
            {
                for (int j = 0; j < combinedcode.Count; j++)
                {
                    // `IndexOf(...) == 0` tests whether entry j begins with entry i; equal strings
                    // are kept here and handled by the repeat pass below.
                    if (combinedcode[j].ToString().IndexOf(combinedcode[i].ToString(), 0) == 0 && combinedcode[j].ToString() != combinedcode[i].ToString())
                    {
                        combinedcode.Remove(combinedcode[j]);
                        // Removing at or before i shifts entry i one place left, so i is stepped
                        // back to keep pointing at the same code.
                        if (j <= i)
                        {
                            i--;
                        }
                        // Steps j back so the entry moved into slot j is checked as well.
                        j--;
                    }
                }
            }		
            //值不重复的ArrayList
            ArrayList uniqueCode = new ArrayList();
            // Linear search of the kept list, so the repeat pass is quadratic in the number of
            // codes.
            bool existCode = false;
            for (int i = 0; i < combinedcode.Count; i++)
            {
                existCode = false;
                for (int j = 0; j < uniqueCode.Count; j++)
                {
                    if (uniqueCode[j].ToString() == combinedcode[i].ToString())
                    {
                        existCode = true;
                        break;
                    }
                }
                if (!existCode)
                {
                    uniqueCode.Add(combinedcode[i].ToString());
                }
            }
            //把数组中的值转化为string形式
            string _rangesCode = "";
            // Joins the kept codes with commas; an empty list yields "".
            if (uniqueCode.Count > 0)
            {

                _rangesCode = _rangesCode + uniqueCode[0].ToString();
                //假如有多个的话就用逗号相连
                for (int n = 1; n < uniqueCode.Count; n++)
                {
                    _rangesCode = _rangesCode + "," + uniqueCode[n].ToString();
                }
            }
            return _rangesCode;
        }	
    }
}
