/*
 * Provides a workflow form input mode that lets a user pick a dimission reason through a
 * client-side search dialog. The constructor stores a JavaScript template. ProcessControl makes a
 * matching text input or text area read-only and adds a hidden companion field for the chosen id.
 * When editing is allowed it also appends a lookup icon and fills functionBody with the template
 * named by JavaScriptName. The script then writes the picked name and id into the visible field
 * and into the hidden field whose ID ProcessControl built with the '_hd_id' suffix.
 */
using System;
using System.Text;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Xml;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebCommon;
using Kingdee.ERP.HRMS.WebCommon.SelectTree;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class DimissionReasonTree : DefalutSelectTree
    {
        public DimissionReasonTree()
        {
             // Template for the client picker function: {0} becomes the function name, and the
             // braces are escaped for string.Format. The script does nothing when the search
             // returns null or an id of 'cancel'; otherwise it fills the visible field and its
             // '_hd_id' partner, both found by name with the 'MyForm_' prefix.
             functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('dimissionreason','false',10,'KD01','','select');
			
			if(rtvalue != null)
			{{{{
					var result = '';
					if(rtvalue.id != 'cancel')
					{{{{
						document.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;	
						document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;	
					}}}}
				}}}}
		}}}}
";
        }

        public override string Name
        {
            get
            {
                return "在辞职|辞退|离退休原因中选择";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "在辞职|辞退|离退休原因中选择";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Select in dimission reason|fire reason|retire reason";
            }
        }
        public override ISystemDataTree NewInstance
        {
            get
            {
                return new DimissionReasonTree();
            }
        }
        /// <summary>
        /// ProcessControl compares item.InputMode with this value to decide whether an item belongs
        /// to this tree.
        /// </summary>
        public override int Index
        {
            get { return 15; }
        }

        public override string SelectTreeURL
        {
            get
            {
                return "Trees/DimissionReasonTree.aspx";
            }
        }

        public override string JavaScriptName
        {
            get
            {
                return "showDimissionResonCodeSelectTree";
            }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == Index)
            {
                HtmlInputControl htmlControl = control as HtmlInputControl;
                if (htmlControl != null)
                {
                    htmlControl.Attributes.Add("item_type", "dimissionReasonCode");
                    htmlControl.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlControl.Value = data.GetString(item);
                    }
                    // The hidden field's ID is the control ID plus '_hd_id', the same suffix the
                    // client script uses when it stores the chosen id.
                    HtmlInputHidden hd = new HtmlInputHidden();
                    hd.ID = control.ID + "_hd_id";
                    // Without a stored id the visible text is cleared as well, so a name is shown
                    // only when an id backs it.
                    if (data != null && data.HasInputValueID(item))
                    {
                        hd.Value = data.GetStringID(item);
                    }
                    else
                    {
                        htmlControl.Value = "";
                    }
                    hd.Attributes.Add("item_type", "dimissionReasonCode");
                    control.Parent.Controls.Add(hd);
                }
                else
                {
                    // Text areas get the same treatment as inputs; any other control type gets no
                    // attributes or hidden field, though the lookup icon below is still added when
                    // editing is allowed.
                    HtmlTextArea htmlAreaControl = control as HtmlTextArea;
                    if (htmlAreaControl != null)
                    {
                        htmlAreaControl.Attributes.Add("item_type", "dimissionReasonCode");
                        htmlAreaControl.Attributes.Add("readonly", "readonly");
                        if (data != null && data.HasInputValue(item))
                        {
                            htmlAreaControl.Value = data.GetString(item);
                        }
                        HtmlInputHidden hd = new HtmlInputHidden();
                        hd.ID = control.ID + "_hd_id";
                        if (data != null && data.HasInputValueID(item))
                        {
                            hd.Value = data.GetStringID(item);
                        }
                        else
                        {
                            htmlAreaControl.Value = "";
                        }
                        hd.Attributes.Add("item_type", "dimissionReasonCode");
                        control.Parent.Controls.Add(hd);
                    }
                }
                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    // The icon's click handler calls the generated script with this control's ID,
                    // from which the script builds the form field names.
                    literal.Text = @"<img src=""../images/lookup.gif"" width=""18"" height=""18"" onclick=""" + JavaScriptName + @"('" + control.ID + @"');"" title=""" + HRResource.GetResource("选择原因", "009004025563") + @""" style=""cursor:hand"">";
                    control.Parent.Controls.Add(literal);
                    // The script body is produced only for editable items, so read-only forms get
                    // the field decorations without the picker function.
                    functionBody = string.Format(functionFrame, this.JavaScriptName);
                }
            }
        }
    }
}
