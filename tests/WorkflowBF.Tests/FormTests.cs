/*
 * Checks the form model end to end. StoreSmallForm writes a small form-item tree with attributes
 * straight into the Frm_ tables, and FormFactory and FormItemFactory read it back.
 * WebFormUtils.Converter turns items into System.Web HTML controls, and FormBuilder checks entered
 * values against the item's rules. Rights per activity are rows in Frm_FormItemActivities added by
 * Right. xUnit makes a new instance for each test, so _sequence starts at zero for every stored
 * form.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Web.Utils;
using Xunit;
using static WorkflowBF.Tests.TestDb;
using Web = System.Web.UI.HtmlControls;

namespace WorkflowBF.Tests
{
    /// <summary>The form model: stored form-item trees, read back through FormFactory.</summary>
    public class FormTests
    {
        /// <summary>
        /// Each stored item takes the next value, so Sequence follows the order of the Item calls.
        /// The asserts on child order rely on that.
        /// </summary>
        private int _sequence;

        /// <summary>
        /// Inserts a form row holding only an Id, for items to refer to through FormId.
        /// </summary>
        private static Guid NewForm()
        {
            Guid id = Guid.NewGuid();
            DbUtils.RunCommand("insert into Frm_Forms (Id) values (?)", DbUtils.MakeGuidInParam("Id", id));
            return id;
        }

        /// <summary>Stores an item; attributes come as name, value pairs.</summary>
        private Guid Item(Guid form, Guid parent, FormItemType type, string name, string tag, string text, params string[] attributes)
        {
            Guid id = Guid.NewGuid();
            // A top-level item, passed as Guid.Empty, is stored with a null ParentId. A child
            // stores its parent's Guid as 36-character text.
            DbUtils.RunCommand(
                "insert into Frm_FormItems (Id, FormId, ParentId, Sequence, FormItemType, Name, TagName, Text) values (?,?,?,?,?,?,?,?)",
                DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeGuidInParam("FormId", form),
                DbUtils.MakeVarCharInParam("ParentId", parent == Guid.Empty ? null : parent.ToString(), 36),
                DbUtils.MakeInt32InParam("Sequence", _sequence++), DbUtils.MakeInt32InParam("FormItemType", (int)type),
                DbUtils.MakeNVarCharInParam("Name", name, 255), DbUtils.MakeNVarCharInParam("TagName", tag, 50),
                DbUtils.MakeNVarCharInParam("Text", text, 0));
            // Attributes must come in pairs: with an odd count, attributes[i + 1] throws
            // IndexOutOfRangeException. Each pair's Sequence is its even index (0, 2, 4 and so
            // on).
            for (int i = 0; i < attributes.Length; i += 2)
                DbUtils.RunCommand("insert into Frm_FormItemAttributes (FormItemId, Sequence, Name, Value) values (?,?,?,?)",
                    DbUtils.MakeGuidInParam("FormItemId", id), DbUtils.MakeInt32InParam("Sequence", i),
                    DbUtils.MakeNVarCharInParam("Name", attributes[i], 100), DbUtils.MakeNVarCharInParam("Value", attributes[i + 1], 0));
            return id;
        }

        /// <summary>
        /// Adds one rights row saying whether the activity may read and may edit the item. An item
        /// with no row for an activity gets neither right, as the rights test shows.
        /// </summary>
        private static void Right(Guid item, Guid activity, bool read, bool edit)
        {
            DbUtils.RunCommand("insert into Frm_FormItemActivities (FormItemId, ActivityId, AllowRead, AllowEdit) values (?,?,?,?)",
                DbUtils.MakeGuidInParam("FormItemId", item), DbUtils.MakeGuidInParam("ActivityId", activity),
                DbUtils.MakeBitInParam("AllowRead", read), DbUtils.MakeBitInParam("AllowEdit", edit));
        }

        /// <summary>
        /// Holds the ids of the items the tests inspect, plus the radio group's name.
        /// </summary>
        private class SmallForm
        {
            public Guid FormId, Text, Select, Yes, No;
            /// <summary>
            /// A fresh group name per form matters because GetInputControlGroup takes only the
            /// name. Without it, radios from other tests' forms would be found too.
            /// </summary>
            public string Group = "grp" + Guid.NewGuid().ToString("N");
        }

        /// <summary>head, body > table > tr > td: a text input, a select with two options, a radio group.</summary>
        private SmallForm StoreSmallForm()
        {
            SmallForm f = new SmallForm();
            f.FormId = NewForm();
            // head and body are the two roots. In all 15 items are stored, the count that AllItems
            // and the read-rights table are checked against.
            Guid head = Item(f.FormId, Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "head", "head", null);
            Item(f.FormId, head, FormItemType.FormItemType_Literal, null, null, "<title>Leave</title>");
            Guid body = Item(f.FormId, Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "body", "body", null, "style", "margin:0");
            Guid table = Item(f.FormId, body, FormItemType.FormItemType_HtmlTable, "tbl", "table", null, "cellpadding", "2", "width", "100%");
            Guid row = Item(f.FormId, table, FormItemType.FormItemType_HtmlTableRow, "tr1", "tr", null, "valign", "top");
            // colspan 3 reaches the cell as ColSpan 3, and nowrap with an empty value still gives
            // NoWrap true.
            Guid cell = Item(f.FormId, row, FormItemType.FormItemType_HtmlTableCell, "td1", "td", null, "colspan", "3", "nowrap", "");
            // The cell's children in order are this literal, the text input, the select and the
            // two radios, which the converter test reads as Controls[0] to [4].
            Item(f.FormId, cell, FormItemType.FormItemType_Literal, null, null, "Reason");
            f.Text = Item(f.FormId, cell, FormItemType.FormItemType_HtmlInputText, "txtReason", "input", null, "name", "txtReason", "size", "20");
            f.Select = Item(f.FormId, cell, FormItemType.FormItemType_HtmlSelect, "selKind", "select", null);
            Guid a = Item(f.FormId, f.Select, FormItemType.FormItemType_HtmlGeneric, null, "option", null, "value", "1");
            Item(f.FormId, a, FormItemType.FormItemType_Literal, null, null, "Annual");
            // Only the second option carries selected, so the select's SelectedIndex is expected
            // to be 1.
            Guid b = Item(f.FormId, f.Select, FormItemType.FormItemType_HtmlGeneric, null, "option", null, "value", "2", "selected", "");
            Item(f.FormId, b, FormItemType.FormItemType_Literal, null, null, "Sick");
            // Both radios share f.Group as their name, and only the first is stored as checked.
            f.Yes = Item(f.FormId, cell, FormItemType.FormItemType_HtmlInputRadioButton, "rdoYes", "input", null, "name", f.Group, "value", "Y", "checked", "");
            f.No = Item(f.FormId, cell, FormItemType.FormItemType_HtmlInputRadioButton, "rdoNo", "input", null, "name", f.Group, "value", "N");
            // the text input takes a required number typed in by the step's performer
            DbUtils.RunCommand("update Frm_FormItems set ValueSource=?, InputDataType=?, AllowNull=? where Id=?",
                DbUtils.MakeInt32InParam("ValueSource", FormItemValueSource.ActivityParticipant),
                DbUtils.MakeInt32InParam("InputDataType", (int)IuputDataType.Number),
                DbUtils.MakeBitInParam("AllowNull", false), DbUtils.MakeGuidInParam("Id", f.Text));
            return f;
        }

        [Fact]
        public void WF1_StoredFormReadBackAndConvertedToWebControls()
        {
            SmallForm f = StoreSmallForm();

            Form form = FormFactory.Instance.GetForm(f.FormId);

            // Items holds only the two roots, while AllItems holds the whole tree of 15.
            Assert.Equal(2, form.Items.Count);
            Assert.Equal(15, form.AllItems.Count);
            int afterCalls = 0;
            ArrayList before = new ArrayList();
            // The first callback is called before an item is converted and the second after, both
            // returning true. The asserts record one after-call for the head subtree, with head's
            // name last among the before-calls.
            Control head = WebFormUtils.Converter(form.Items[0], (c, i) => { before.Add(i.Name); return true; }, (c, i) => { afterCalls++; return true; });
            // Null callbacks are accepted.
            Control body = WebFormUtils.Converter(form.Items[1], null, null);

            Assert.Equal("head", ((Web.HtmlGenericControl)head).TagName);
            Assert.Equal("<title>Leave</title>", ((System.Web.UI.WebControls.Literal)head.Controls[0]).Text);
            Assert.Equal(1, afterCalls);
            Assert.Equal("head", before[before.Count - 1]);
            Assert.Equal("margin:0", ((Web.HtmlGenericControl)body).Attributes["style"]);
            Web.HtmlTable table = (Web.HtmlTable)body.Controls[0];
            // CellPadding 2 and Width 100% come from the stored attribute strings.
            Assert.Equal(2, table.CellPadding);
            Assert.Equal("100%", table.Width);
            Web.HtmlTableRow row = (Web.HtmlTableRow)table.Controls[0];
            Assert.Equal("top", row.VAlign);
            Web.HtmlTableCell cell = (Web.HtmlTableCell)row.Controls[0];
            Assert.Equal(3, cell.ColSpan);
            Assert.True(cell.NoWrap);
            // Five children: the Reason literal at index 0, then the text input, the select and
            // the two radios.
            Assert.Equal(5, cell.Controls.Count);
            Web.HtmlInputText text = (Web.HtmlInputText)cell.Controls[1];
            Assert.Equal("txtReason", text.ID);
            Assert.Equal(20, text.Size);
            Web.HtmlSelect select = (Web.HtmlSelect)cell.Controls[2];
            Assert.Equal("selKind", select.ID);
            Assert.Equal(2, select.Items.Count);
            Assert.Equal("Annual", select.Items[0].Text);
            Assert.Equal("2", select.Items[1].Value);
            // Converter sets SelectedIndex before DataBind; Mono's HtmlSelect drops it there, so look at the item.
            Assert.Equal(1, ((Kingdee.ERP.HRMS.Form.Html.HtmlSelect)FormItemFactory.Instance.GetFormItem(f.FormId, "selKind")).SelectedIndex);
            Web.HtmlInputRadioButton yes = (Web.HtmlInputRadioButton)cell.Controls[3];
            Web.HtmlInputRadioButton no = (Web.HtmlInputRadioButton)cell.Controls[4];
            // Radios keep their stored values, and only the one stored with checked comes out
            // Checked.
            Assert.Equal(new[] { "Y", "N" }, new[] { yes.Value, no.Value });
            Assert.True(yes.Checked);
            Assert.False(no.Checked);
        }
    
        [Fact]
        public void WF1_EachActivityReadsAndEditsOnlyWhatItsRightsAllow()
        {
            SmallForm f = StoreSmallForm();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            // The first activity may read and edit the text input and only read the select. The
            // second activity may only read the text input. No radio has a rights row.
            Right(f.Text, first, true, true);
            Right(f.Select, first, true, false);
            Right(f.Text, second, true, false);

            Hashtable read, edit;
            // IsAllowEditRead fills two tables keyed by item id as a string, with an entry for
            // every item of the form. That is why read holds all 15.
            FormFactory.Instance.IsAllowEditRead(f.FormId, first, out read, out edit);

            Assert.Equal(15, read.Count);
            // An item with no row for the activity, such as the Yes radio, comes out false in both
            // tables.
            Assert.Equal(new object[] { true, true, false }, new[] { read[f.Text.ToString()], read[f.Select.ToString()], read[f.Yes.ToString()] });
            Assert.Equal(new object[] { true, false, false }, new[] { edit[f.Text.ToString()], edit[f.Select.ToString()], edit[f.Yes.ToString()] });
            FormItem text = FormItemFactory.Instance.GetFormItem(f.Text);
            Assert.True(text.IsAllowEdit(first));
            Assert.False(text.IsAllowEdit(second));
            Assert.True(text.IsAllowRead(second));
            // The second activity has no row for the select, so it may not even read it.
            Assert.False(FormItemFactory.Instance.GetFormItem(f.Select).IsAllowRead(second));
        }

        [Fact]
        public void WF2_PostedNamesFindTheirItems()
        {
            SmallForm f = StoreSmallForm();
            Form form = FormFactory.Instance.GetForm(f.FormId);

            // a radio group posts its shared name: the first radio of the group stands for it
            Assert.Equal(f.Yes, HtmlInputControlFactory.Instance.GetFormItemId(form, f.Group));
            // The lookup gives the same answer from a loaded Form as from the form id alone.
            Assert.Equal(f.Yes, HtmlInputControlFactory.Instance.GetFormItemId(f.FormId, f.Group));
            // a select posts its item name, which is no input element's name: LoadPostData looks it up by Name
            Assert.Equal(Guid.Empty, HtmlInputControlFactory.Instance.GetFormItemId(f.FormId, "selKind"));
            // Instead, the select is found in AllItemsDataTable by Name and turned into a FormItem
            // from its row.
            DataRow[] rows = form.AllItemsDataTable.Select("Name='selKind'");
            Assert.Equal(f.Select, FormItemFactory.Instance.GetFormItem(rows[0], form).Id);
            // Selecting by the id column with the Guid's text gives back the text input's row.
            rows = form.AllItemsDataTable.Select("id='" + f.Text + "'");
            Assert.Equal("txtReason", FormItemFactory.Instance.GetFormItem(rows[0], form).Name);

            // The radios of the group come back in stored order.
            FormItemCollection group = HtmlInputControlFactory.Instance.GetInputControlGroup(f.Group);
            Assert.Equal(new[] { f.Yes, f.No }, new[] { group[0].Id, group[1].Id });
            Assert.Equal(2, group.Count);
        }

        /// <summary>What FormBuilder.Data says of the value, filled in as ProcessManage fills a form without a page.</summary>
        private static Exception CheckValue(SmallForm f, Guid activity, FormItem item, string value)
        {
            // FormBuilder is set up without a page: Edit mode, with the form and the activity
            // given as strings.
            Kingdee.ERP.HRMS.KDHRWebControls.FormBuilder builder = new Kingdee.ERP.HRMS.KDHRWebControls.FormBuilder();
            builder.Mode = "Edit";
            builder.FormId = f.FormId.ToString();
            builder.ActivityDefID = activity.ToString();
            Assert.Null(builder.Data);
            builder.Data.SetValue(item, value);
            // Reading Data once the value is set is where the item's rules are checked.
            // Record.Exception returns what that read throws, or null.
            return Record.Exception(() => builder.Data);
        }

        [Fact]
        public void WF2_FormBuilderChecksValuesByTheItemsRules()
        {
            SmallForm f = StoreSmallForm();
            Guid editing = Guid.NewGuid(), other = Guid.NewGuid();
            // Only the editing activity may edit the text input, which takes a required number.
            Right(f.Text, editing, true, true);
            FormItem text = FormItemFactory.Instance.GetFormItem(f.Text);

            Exception notNumber = CheckValue(f, editing, text, "abc");
            Exception required = CheckValue(f, editing, text, "");

            // A non-number and an empty value both fail with an ArgumentException whose Source is
            // the item's name.
            Assert.Equal("txtReason", Assert.IsType<ArgumentException>(notNumber).Source);
            Assert.Equal("txtReason", Assert.IsType<ArgumentException>(required).Source);
            // 12.5 passes the number check.
            Assert.Null(CheckValue(f, editing, text, "12.5"));
            // a step that may not edit the field need not fill it
            Assert.Null(CheckValue(f, other, text, ""));
        }

        [Fact]
        public void XB3_CloneFormCopiesTreeAndRights_DropFormRemovesOnlyTheSource()
        {
            SmallForm f = StoreSmallForm();
            Guid activity = Guid.NewGuid();
            Right(f.Text, activity, true, true);

            // CloneForm copies the form under a new id. DropForm then removes the source form, its
            // items and their rights rows, and the clone is left intact.
            Guid cloneId = FormFactory.Instance.CloneForm(f.FormId);
            FormFactory.Instance.DropForm(FormFactory.Instance.GetForm(f.FormId));

            Assert.Null(FormFactory.Instance.GetForm(f.FormId));
            // Count runs against the source ids to show that no source rows remain.
            Assert.Equal(0, Count("select count(*) from Frm_FormItems where FormId=?", f.FormId));
            Assert.Equal(0, Count("select count(*) from Frm_FormItemActivities where FormItemId=?", f.Text));
            Form clone = FormFactory.Instance.GetForm(cloneId);
            Assert.Equal(15, clone.AllItems.Count);
            Assert.Equal(new[] { "head", "body" }, new[] { clone.Items[0].Name, clone.Items[1].Name });
            FormItem text = FormItemFactory.Instance.GetFormItem(cloneId, "txtReason");
            Assert.NotEqual(f.Text, text.Id);
            Assert.Equal("20", text.Attributes["size"].Value);
            Assert.False(text.AllowNull);
            // Items[1] is body. Following first children gives table, row and cell, and the cell's
            // second child is the text input, so the clone keeps tree order.
            Assert.Equal(text.Id, clone.Items[1].Items[0].Items[0].Items[0].Items[1].Id);
            // The rights row was copied to the cloned item for the same activity.
            Assert.True(text.IsAllowEdit(activity));
        }
    }
}
