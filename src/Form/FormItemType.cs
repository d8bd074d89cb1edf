/*
 * Lists the kinds of stored form items, numbered from 0 in this order; that number is kept in the
 * FormItemType column.
 */
using System;

namespace Kingdee.ERP.HRMS.Form
{
    public enum FormItemType
    {
        FormItemType_Literal,
        FormItemType_HtmlTable,
        FormItemType_HtmlTableRow,
        FormItemType_HtmlTableCell,
        /// <summary>
        /// This kind has no class of its own; the factory builds an HtmlGenericControl for it.
        /// </summary>
        FormItemType_HtmlGeneric,
        FormItemType_HtmlInputText,
        FormItemType_HtmlInputRadioButton,
        FormItemType_HtmlInputCheckBox,
        FormItemType_HtmlInputFile,
        FormItemType_HtmlImage,
        FormItemType_HtmlSelect,
        FormItemType_HtmlTextArea,
        // FormBuilder.SetValue names the input kinds without the prefix; same items, same values.
        InputText = FormItemType_HtmlInputText,
        /// <summary>
        /// Inserting a member above would renumber every later stored type.
        /// </summary>
        TextArea = FormItemType_HtmlTextArea,
        Radio = FormItemType_HtmlInputRadioButton,
        CheckBox = FormItemType_HtmlInputCheckBox,
        Select = FormItemType_HtmlSelect
    }
}
