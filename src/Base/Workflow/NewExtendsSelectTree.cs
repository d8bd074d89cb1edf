/*
 * Supplies two lookup fields for workflow forms, one for reemployment categories and one for
 * dismissal types. Each class gives its display names in three languages, an input-mode Index that
 * selects it, and a client script template. ProcessControl marks a matching input read-only, adds
 * a hidden companion field for the chosen ID and, when editing is allowed, appends a lookup icon
 * and fills functionBody from the template. The generated script calls GeneralSearch and copies
 * the picked name and ID back into the visible and hidden fields.
 */
using System;
using System.Text;
using Kingdee.ERP.HRMS.Form;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Kingdee.ERP.HRMS.Common;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.K3.HR.Common.BusinessEntity.BD_Organization;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ReEngageTypeTree : DefalutSelectTree
    {
        public ReEngageTypeTree()
        {
            // ProcessControl replaces the template's {0} with JavaScriptName. The function writes
            // rtvalue.name into the element named 'MyForm_' plus the item name, and rtvalue.id
            // into that same name plus '_hd_id'. It skips both writes when the search returns null
            // or an id of 'cancel'.
            functionFrame = "\t\t\r\n\t\tfunction {0}(itemName)\r\n\t\t{{{{\r\n\t\t\tvar rtvalue = GeneralSearch('pubcode','false',10,'KD01','0B6F2BED-E9B8-4FCD-82D1-B0824F3C2F62','');\r\n\t\t\t\r\n\t\t\tif(rtvalue != null)\r\n\t\t\t{{{{\r\n\t\t\t\t\tvar result = '';\r\n\t\t\t\t\tif(rtvalue.id != 'cancel')\r\n\t\t\t\t\t{{{{\r\n\t\t\t\t\t\tdocument.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;\t\r\n\t\t\t\t\t\tdocument.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;\t\r\n\t\t\t\t\t}}}}\r\n\t\t\t\t}}}}\r\n\t\t}}}}\r\n";

        }

        public override string Name
        {
            get
            {
                return "在返聘类别中选择";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "在返聘類別中選擇";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Select in Category of Reemployment";
            }
        }

        public override ISystemDataTree NewInstance
        {
            get
            {
                return new ReEngageTypeTree();
            }
        }

        public override int Index
        {
            get
            {
                // ProcessControl acts only on items whose InputMode equals this value, 103.
                return 103;
            }
        }

        public override string SelectTreeURL
        {
            get
            {
                return "";
            }
        }


        public override string JavaScriptName
        {
            get
            {
                return "showReEngageTypeCodeSelectTree";
            }
        }

        public override void ProcessControl(Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Items that are not activity participants, or that use another input mode, are left
            // untouched.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == Index)
            {
                HtmlInputControl cnt = control as HtmlInputControl;
                if (cnt != null)
                {
                    cnt.Attributes.Add("item_type", "ReEngageType");
                    // Read-only, so the visible name can only be set by the lookup script, which
                    // keeps it paired with the hidden ID.
                    cnt.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        cnt.Value = data.GetString(item);
                    }
                    HtmlInputHidden lblName = new HtmlInputHidden();
                    // The '_hd_id' suffix is what the generated script appends to find this hidden
                    // field.
                    lblName.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        lblName.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // Without a stored ID the visible text is cleared too, so a name is never
                        // shown without its ID.
                        cnt.Value = "";
                    }
                    lblName.Attributes.Add("item_type", "ReEngageType");
                    // The hidden field is added to the control's parent, so that parent must not
                    // be null.
                    control.Parent.Controls.Add(lblName);
                }

                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    // The onclick passes the control ID as itemName to the script function named
                    // by JavaScriptName. The tooltip comes from HRResource with a default text and
                    // key.
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);
                    // functionBody is set only on this path, so forms that cannot be edited get no
                    // script.
                    functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }
        }


    }


    public class FireTypeList : DefalutSelectTree
    {
        public FireTypeList()
        {
            // Same shape as the reemployment template, but GeneralSearch is queried against
            // Wf_biz_FireType with 'name' as its last argument.
            functionFrame = "\t\t\r\n\t\tfunction {0}(itemName)\r\n\t\t{{{{\r\n\t\t\tvar rtvalue = GeneralSearch('Wf_biz_FireType','false',10,'KD01','','name');\r\n\t\t\t\r\n\t\t\tif(rtvalue != null)\r\n\t\t\t{{{{\r\n\t\t\t\t\tvar result = '';\r\n\t\t\t\t\tif(rtvalue.id != 'cancel')\r\n\t\t\t\t\t{{{{\r\n\t\t\t\t\t\tdocument.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;\t\r\n\t\t\t\t\t\tdocument.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;\t\r\n\t\t\t\t\t}}}}\r\n\t\t\t\t}}}}\r\n\t\t}}}}\r\n";

        }

        public override string Name
        {
            get
            {
                return "在辞退类型中选择";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "在辭退類型中選擇";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Select in dismissal type";
            }
        }

        public override ISystemDataTree NewInstance
        {
            get
            {
                return new FireTypeList();
            }
        }

        public override int Index
        {
            get
            {
                // This is the input mode that routes items to this list in ProcessControl.
                return 9;
            }
        }


        public override string SelectTreeURL
        {
            get
            {
                return string.Empty;
            }
        }

        public override string JavaScriptName
        {
            get
            {
                return "showFireTypeSelectTree";
            }
        }

        public override void ProcessControl(Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == Index)
            {
                HtmlInputControl cnt = control as HtmlInputControl;
                if (cnt != null)
                {
                    cnt.Attributes.Add("item_type", "fireType");
                    cnt.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        cnt.Value = data.GetString(item);
                    }
                    HtmlInputHidden lblName = new HtmlInputHidden();
                    lblName.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        lblName.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // Clearing the name when no ID is stored keeps the pair consistent, as in
                        // ReEngageTypeTree.
                        cnt.Value = "";
                    }
                    lblName.Attributes.Add("item_type", "fireType");
                    control.Parent.Controls.Add(lblName);
                }

                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择辞退类型", "009004025567") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);
                    functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }
        }
    }

}
