/*
 * Builds a tree of ASP.NET server controls from a tree of form-model items. Converter dispatches
 * on each item's FormItemType to one builder per kind, and each builder checks that the item is
 * the matching model class before copying its properties onto a new web control. Converter then
 * recurses into the item's children, except for select and textarea, whose builders consume their
 * content themselves. Two optional callbacks let the caller react as each child is attached and
 * veto a control before it is returned. A vetoed control is replaced by an empty Literal.
 */
using System;
using System.Web.UI;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Form.Html;
using System.Data;

using Microsoft.Web.UI.WebControls;
using System.Web;

namespace Kingdee.ERP.HRMS.Web.Utils
{
    /// <summary>
    /// The constructor is protected, so the class is used through its static members or through a
    /// subclass.
    /// </summary>
    public class WebFormUtils
    {
        protected WebFormUtils()
        {
        }


        /// <summary>
        /// Recursive conversion. For a table holding one row, the row's before-callback runs inside
        /// the recursive call, then the row is added to the table, then the after-callback runs for
        /// the row, and only then the table's own before-callback runs. The root item gets only the
        /// before-callback from this method.
        /// </summary>
        public static Control Converter(FormItem item, FormItem2ControlBeforeAddToParentDelegate beforeItem2Control, FormItem2ControlAfterAddToParentDelegate afterItem2Control)//添加表单项目前事件，添加表单项目后事件
        {
            FormItemType t = (FormItemType)item.FormItemType;
            Control temp;

            // Whether to convert child items; cleared for select and textarea because their
            // builders already read their children or text.
            bool b = true;

            switch (t)
            {
                case FormItemType.FormItemType_Literal:
                    temp = ConverterToLiteral(item);
                    break;
                case FormItemType.FormItemType_HtmlTable:
                    temp = ConverterToHtmlTable(item);
                    break;
                case FormItemType.FormItemType_HtmlTableRow:
                    temp = ConverterToHtmlTableRow(item);
                    break;
                case FormItemType.FormItemType_HtmlTableCell:
                    temp = ConverterToHtmlTableCell(item);
                    break;
                case FormItemType.FormItemType_HtmlGeneric:
                    temp = ConverterToGenericControl(item);
                    break;
                case FormItemType.FormItemType_HtmlInputText:
                    temp = ConverterToInputText(item);
                    break;
                case FormItemType.FormItemType_HtmlInputRadioButton:
                    temp = ConverterToRadioButton(item);
                    break;
                case FormItemType.FormItemType_HtmlInputCheckBox:
                    temp = ConverterToCheckBox(item);
                    break;
                case FormItemType.FormItemType_HtmlInputFile:
                    temp = ConverterToInputFile(item);
                    break;
                case FormItemType.FormItemType_HtmlImage:
                    temp = ConverterToHtmlImage(item);
                    break;
                case FormItemType.FormItemType_HtmlSelect:
                    temp = ConverterToHtmlSelect(item);
                    b = false;
                    break;
                case FormItemType.FormItemType_HtmlTextArea:
                    temp = ConverterToTextArea(item);
                    b = false;
                    break;
                // Unknown item types fall back to the generic builder, which throws if the item is
                // not a generic HTML control.
                default:
                    temp = ConverterToGenericControl(item);
                    break;
            }
            if (b)
            {
                foreach (FormItem child in item.Items)
                {
                    Control childControl = Converter(child, beforeItem2Control, afterItem2Control);
                    temp.Controls.Add(childControl);
                    if (afterItem2Control != null)
                    {
                        afterItem2Control(childControl, child);
                    }
                }
            }
            if (beforeItem2Control != null)
            {
                // A false return discards the built control together with its converted children,
                // even though their after-callbacks have already run.
                if (!beforeItem2Control(temp, item))
                {
                    temp = new System.Web.UI.WebControls.Literal();
                }
            }
            return temp;
        }



        #region 构造不同的控件  begin
        /// <summary>
        /// Unqualified type names such as Literal and HtmlTable are the form-model classes, while
        /// the web controls are written with their full namespace. Every builder throws if the item
        /// is not the model class that matches its FormItemType.
        /// </summary>
        protected static Control ConverterToLiteral(FormItem item)
        {
            Literal formItemLiteral = item as Literal;
            if (formItemLiteral == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.WebControls.Literal webControlLiteral = new System.Web.UI.WebControls.Literal();
            webControlLiteral.Text = formItemLiteral.Text;
            return webControlLiteral;
        }

        protected static Control ConverterToHtmlTable(FormItem item)
        {
            HtmlTable formItemHtmlTable = item as HtmlTable;
            if (formItemHtmlTable == null) throw new Exception("FormItem type is not Correct!");
            // Only the listed layout properties are copied; other attributes on the model table
            // are not carried over.
            System.Web.UI.HtmlControls.HtmlTable webControlHtmlTable = new System.Web.UI.HtmlControls.HtmlTable();
            webControlHtmlTable.Align = formItemHtmlTable.Align;
            webControlHtmlTable.BgColor = formItemHtmlTable.BgColor;
            webControlHtmlTable.BorderColor = formItemHtmlTable.BorderColor;
            webControlHtmlTable.CellPadding = formItemHtmlTable.CellPadding;
            webControlHtmlTable.CellSpacing = formItemHtmlTable.CellSpacing;
            webControlHtmlTable.Height = formItemHtmlTable.Height;
            webControlHtmlTable.Width = formItemHtmlTable.Width;
            return webControlHtmlTable;
        }

        protected static Control ConverterToHtmlTableRow(FormItem item)
        {
            HtmlTableRow formItemHtmlTableRow = item as HtmlTableRow;
            if (formItemHtmlTableRow == null) throw new Exception("FormItem type is not Correct!");
            // Row builder: copies alignment, colours, height and vertical alignment only.
            System.Web.UI.HtmlControls.HtmlTableRow webControlHtmlTable = new System.Web.UI.HtmlControls.HtmlTableRow();
            webControlHtmlTable.Align = formItemHtmlTableRow.Align;
            webControlHtmlTable.BgColor = formItemHtmlTableRow.BgColor;
            webControlHtmlTable.BorderColor = formItemHtmlTableRow.BorderColor;
            webControlHtmlTable.Height = formItemHtmlTableRow.Height;
            webControlHtmlTable.VAlign = formItemHtmlTableRow.VAlign;
            return webControlHtmlTable;
        }

        protected static Control ConverterToHtmlTableCell(FormItem item)
        {
            HtmlTableCell formItemHtmlTableCell = item as HtmlTableCell;
            if (formItemHtmlTableCell == null) throw new Exception("FormItem type is not Correct!");
            // Cell builder: also carries ColSpan, RowSpan, width and NoWrap.
            System.Web.UI.HtmlControls.HtmlTableCell webControlHtmlTable = new System.Web.UI.HtmlControls.HtmlTableCell();
            webControlHtmlTable.Align = formItemHtmlTableCell.Align;
            webControlHtmlTable.BgColor = formItemHtmlTableCell.BgColor;
            webControlHtmlTable.BorderColor = formItemHtmlTableCell.BorderColor;
            webControlHtmlTable.Height = formItemHtmlTableCell.Height;
            webControlHtmlTable.VAlign = formItemHtmlTableCell.VAlign;
            webControlHtmlTable.ColSpan = formItemHtmlTableCell.ColSpan;
            webControlHtmlTable.RowSpan = formItemHtmlTableCell.RowSpan;
            webControlHtmlTable.Width = formItemHtmlTableCell.Width;
            webControlHtmlTable.NoWrap = formItemHtmlTableCell.NoWrap;
            return webControlHtmlTable;
        }

        protected static Control ConverterToGenericControl(FormItem item)
        {
            HtmlGenericControl formItemGenericControl = item as HtmlGenericControl;
            if (formItemGenericControl == null) throw new Exception("FormItem type is not Correct!");
            Control webControl = null;
            // The tag comparison ignores case. A form tag becomes a MyFormControl with the fixed
            // ID and name FormRenderId and a child LinkButton with ID LinkButton1, and the model
            // item's attributes are not copied onto it.
            if (formItemGenericControl.TagName.ToLower() == "form")
            {
                System.Web.UI.HtmlControls.HtmlForm webControlForm = new MyFormControl();
                webControlForm.ID = "FormRenderId";
                webControlForm.Name = "FormRenderId";
                System.Web.UI.WebControls.LinkButton btn = new System.Web.UI.WebControls.LinkButton();
                btn.ID = "LinkButton1";
                webControlForm.Controls.Add(btn);
                webControl = webControlForm;
            }
            else
            {
                // Any other tag keeps its tag name and receives every attribute of the model item.
                System.Web.UI.HtmlControls.HtmlGenericControl webControlGeneric = new System.Web.UI.HtmlControls.HtmlGenericControl();
                webControlGeneric.TagName = formItemGenericControl.TagName;
                ConverterAttribute(webControlGeneric, formItemGenericControl);
                webControl = webControlGeneric;
            }
            return webControl;
        }

        protected static Control ConverterToInputText(FormItem item)
        {
            HtmlInputText formItemInputText = item as HtmlInputText;
            if (formItemInputText == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlInputText webControlInputText = new System.Web.UI.HtmlControls.HtmlInputText();
            // The HTML name comes from InputName, while the server ID comes from the item's Name,
            // so the two can differ.
            webControlInputText.Name = formItemInputText.InputName;
            webControlInputText.Value = formItemInputText.InputValue;
            webControlInputText.ID = formItemInputText.Name;
            webControlInputText.Size = formItemInputText.ControlSize;

            return webControlInputText;
        }

        protected static Control ConverterToRadioButton(FormItem item)
        {
            HtmlInputRadioButton formItemRadioButton = item as HtmlInputRadioButton;
            if (formItemRadioButton == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlInputRadioButton webControlRadioButton = new System.Web.UI.HtmlControls.HtmlInputRadioButton();
            webControlRadioButton.Value = formItemRadioButton.InputValue;
            webControlRadioButton.Name = formItemRadioButton.InputName;
            webControlRadioButton.ID = formItemRadioButton.Name;
            webControlRadioButton.Checked = formItemRadioButton.Checked;

            return webControlRadioButton;
        }

        /// <summary>
        /// Builds one data row per child that is an HTML control with tag "option". Its text comes
        /// from the child's literal item and its value from its "value" attribute, and either one
        /// falls back to an empty string. Children with any other tag are skipped. The list is then
        /// bound with DataBind.
        /// </summary>
        protected static Control ConverterToHtmlSelect(FormItem item)
        {
            HtmlSelect formItemHtmlSelect = item as HtmlSelect;
            if (formItemHtmlSelect == null) throw new Exception("FormItem type is not Correct!");
            string optionName, optionValue;
            optionName = "OptionName";
            optionValue = "OptionValue";
            DataTable dt = new DataTable();
            dt.Columns.Add(optionName);
            dt.Columns.Add(optionValue);
            foreach (FormItem formItem in formItemHtmlSelect.Items)
            {
                HtmlControl htmlControl = formItem as HtmlControl;
                if (htmlControl != null && htmlControl.TagName.ToLower() == "option")
                {
                    DataRow newRow = dt.NewRow();
                    Literal l = htmlControl.Items[FormItemType.FormItemType_Literal] as Literal;
                    if (l == null)
                    {
                        newRow[optionName] = string.Empty;
                    }
                    else
                    {
                        newRow[optionName] = l.Text;
                    }
                    FormItemAttribute itemAttr = htmlControl.Attributes["value"];
                    if (itemAttr == null)
                    {
                        newRow[optionValue] = string.Empty;
                    }
                    else
                    {
                        newRow[optionValue] = itemAttr.Value;
                    }
                    dt.Rows.Add(newRow);
                }
            }
            System.Web.UI.HtmlControls.HtmlSelect webControlHtmlSelect = new System.Web.UI.HtmlControls.HtmlSelect();
            webControlHtmlSelect.Name = formItemHtmlSelect.Name;
            // Name and ID are both taken from the model item's Name.
            webControlHtmlSelect.ID = formItemHtmlSelect.Name;
            webControlHtmlSelect.SelectedIndex = formItemHtmlSelect.SelectedIndex;
            webControlHtmlSelect.DataTextField = optionName;
            webControlHtmlSelect.DataValueField = optionValue;
            webControlHtmlSelect.DataSource = dt;
            webControlHtmlSelect.DataBind();
            return webControlHtmlSelect;
        }

        /// <summary>
        /// Copies every model attribute by name and value; controls that are not HtmlControl are
        /// left unchanged without error.
        /// </summary>
        protected static void ConverterAttribute(Control control, FormItem item)
        {
            System.Web.UI.HtmlControls.HtmlControl webControl = control as System.Web.UI.HtmlControls.HtmlControl;
            if (webControl == null) return;
            foreach (FormItemAttribute itemAttr in item.Attributes)
            {
                webControl.Attributes.Add(itemAttr.Name, itemAttr.Value);
            }
        }

        /// <summary>
        /// The text comes from InputValue, which is why Converter does not convert the item's
        /// children for textareas.
        /// </summary>
        protected static Control ConverterToTextArea(FormItem item)
        {
            HtmlTextArea formItemTextArea = item as HtmlTextArea;
            if (formItemTextArea == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlTextArea webControlTextArea = new System.Web.UI.HtmlControls.HtmlTextArea();
            webControlTextArea.Name = formItemTextArea.Name;
            webControlTextArea.ID = formItemTextArea.Name;
            webControlTextArea.Cols = formItemTextArea.TextCols;
            webControlTextArea.Rows = formItemTextArea.TextRows;
            webControlTextArea.Value = formItemTextArea.InputValue;

            return webControlTextArea;
        }

        protected static Control ConverterToCheckBox(FormItem item)
        {

            HtmlInputCheckBox formItemCheckBox = item as HtmlInputCheckBox;
            if (formItemCheckBox == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlInputCheckBox webControlCheckBox = new System.Web.UI.HtmlControls.HtmlInputCheckBox();
            webControlCheckBox.Value = formItemCheckBox.InputValue;
            webControlCheckBox.Name = formItemCheckBox.InputName;
            webControlCheckBox.ID = formItemCheckBox.Name;
            // Value, name, ID and checked state are copied the same way as for radio buttons.
            webControlCheckBox.Checked = formItemCheckBox.Checked;

            return webControlCheckBox;
        }

        protected static Control ConverterToInputFile(FormItem item)
        {

            HtmlInputFile formItemInputFile = item as HtmlInputFile;
            if (formItemInputFile == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlInputFile webControlInputFile = new System.Web.UI.HtmlControls.HtmlInputFile();
            // Accept and size come from the model; the name comes from InputName, as for text
            // inputs.
            webControlInputFile.Accept = formItemInputFile.Accept;
            webControlInputFile.Name = formItemInputFile.InputName;
            webControlInputFile.ID = formItemInputFile.Name;
            webControlInputFile.Size = formItemInputFile.ControlSize;

            return webControlInputFile;
        }

        protected static Control ConverterToHtmlImage(FormItem item)
        {
            HtmlImage formItemImage = item as HtmlImage;
            if (formItemImage == null) throw new Exception("FormItem type is not Correct!");
            System.Web.UI.HtmlControls.HtmlImage webControlImage = new System.Web.UI.HtmlControls.HtmlImage();
            webControlImage.Align = formItemImage.Align;
            webControlImage.Alt = formItemImage.Alt;
            webControlImage.Border = formItemImage.Border;
            // Height and width are applied only when a source is set. They are parsed with
            // TryParse, so "120" becomes 120, while "120px" fails to parse and leaves the default
            // size.
            if (formItemImage.Src != null && formItemImage.Src != "")
            {
                int imageHeight, imageWidth;
                if (int.TryParse(formItemImage.Height, out imageHeight)) webControlImage.Height = imageHeight;
                if (int.TryParse(formItemImage.Width, out imageWidth)) webControlImage.Width = imageWidth;
                webControlImage.Src = formItemImage.Src;
            }
            else
            {
                // Without a source, the image points to the employee photo page, adding the
                // WorkflowEmployeeID from session when one is present. This reads
                // HttpContext.Current, so it needs a live request with session state.
                object employeeID = HttpContext.Current.Session["WorkflowEmployeeID"];
                if (employeeID != null)
                {
                    webControlImage.Src = "../humanManage/EmployeePhoto.aspx?EmployeeID=" + employeeID.ToString();
                }
                else
                {
                    webControlImage.Src = "../humanManage/EmployeePhoto.aspx";
                }
            }
            return webControlImage;
        }
        #endregion 构造不同的控件  end

    }
}
