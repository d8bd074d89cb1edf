using System;

namespace Kingdee.ERP.HRMS.Form
{
    public enum FormItemType
    {
        InputText,
        TextArea,
        Radio,
        CheckBox,
        Select,
        FormItemType_Literal,
        FormItemType_HtmlTable,
        FormItemType_HtmlTableRow,
        FormItemType_HtmlTableCell,
        FormItemType_HtmlGeneric,
        FormItemType_HtmlInputText,
        FormItemType_HtmlInputRadioButton,
        FormItemType_HtmlInputCheckBox,
        FormItemType_HtmlInputFile,
        FormItemType_HtmlImage,
        FormItemType_HtmlSelect,
        FormItemType_HtmlTextArea
    }
}
