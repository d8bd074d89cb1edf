/*
 * Reads a stored form into a Form object, whose item tree is built in memory from flat rows, and
 * writes forms by deleting or copying their rows. GetForm loads all item rows and all attribute
 * rows of a form with two queries, then links each item to its parent by ParentId. CloneForm reads
 * the four tables of one form and inserts every row again through CopyRows, with the form and item
 * ids swapped for new ones. Callers reach these methods through the shared Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form.Html;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>
    /// Loads, copies and drops stored forms: Frm_Forms, their items (Frm_FormItems, a tree through
    /// ParentId, in document order by Sequence), the items' HTML attributes (Frm_FormItemAttributes)
    /// and what each activity may read and edit (Frm_FormItemActivities).
    /// </summary>
    public class FormFactory
    {
        private static readonly FormFactory _instance = new FormFactory();

        /// <summary>
        /// The constructor is private, so _instance is the only object ever made. It has no fields,
        /// so shared use touches no state.
        /// </summary>
        private FormFactory()
        {
        }

        public static FormFactory Instance { get { return _instance; } }

        /// <summary>The stored form with its item tree, or null when there is no such form.</summary>
        public Form GetForm(Guid guid)
        {
            // This check lets a missing form return null rather than an empty Form.
            if (DbUtils.RunScalarCommand("select Id from Frm_Forms where Id=?", DbUtils.MakeGuidInParam("Id", guid)) == null)
                return null;

            DataTable itemTable, attributeTable;
            DbUtils.RunSelectCommand("select * from Frm_FormItems where FormId=? order by Sequence", out itemTable,
                DbUtils.MakeGuidInParam("FormId", guid));
            // The attributes are filtered through a join on the same FormId, so every FormItemId
            // here belongs to an item just loaded, and the dictionary lookup below finds it.
            DbUtils.RunSelectCommand(
                @"select a.FormItemId, a.Name, a.Value from Frm_FormItemAttributes a
					inner join Frm_FormItems b on b.Id=a.FormItemId
					where b.FormId=? order by a.Sequence", out attributeTable,
                DbUtils.MakeGuidInParam("FormId", guid));

            Form form = new Form();
            form.Id = guid;
            form.AllItemsDataTable = itemTable;
            Dictionary<Guid, FormItem> items = new Dictionary<Guid, FormItem>();
            foreach (DataRow row in itemTable.Rows)
            {
                FormItem item = FormItemFactory.Instance.CreateFormItem(row);
                // Dictionary.Add throws ArgumentException if two item rows share an Id.
                items.Add(item.Id, item);
                form.AllItems.Add(item);
            }
            foreach (DataRow row in attributeTable.Rows)
            {
                // Any Value that is not a string, such as a database null, becomes a null
                // attribute value. Within each item, attributes keep the Sequence order of the
                // query.
                items[DbUtils.GetGuidValue(row["FormItemId"])].Attributes.Add(
                    new FormItemAttribute(DbUtils.GetStringValue(row["Name"]), DbUtils.GetValue(row["Value"]) as string));
            }
            // This runs only after every item is in the dictionary, so a child stored before its
            // parent still finds it. An item whose ParentId matches no item of this form, such as
            // a root, becomes a top item. Children are added in Sequence order.
            foreach (FormItem item in form.AllItems)
            {
                FormItem parent;
                if (items.TryGetValue(item.ParentId, out parent))
                    parent.Items.Add(item);
                else
                    form.Items.Add(item);
            }
            return form;
        }

        /// <summary>Deletes the form, its items, their attributes and their rights.</summary>
        public void DropForm(Form form)
        {
            // The two deletes with subqueries run first, because they find their rows through
            // Frm_FormItems. The form row goes last.
            new RunInTransaction().Run((RunInTransactionDelegate)delegate
            {
                IDbDataParameter formId = DbUtils.MakeGuidInParam("FormId", form.Id);
                DbUtils.RunCommand("delete from Frm_FormItemActivities where FormItemId in (select Id from Frm_FormItems where FormId=?)", formId);
                DbUtils.RunCommand("delete from Frm_FormItemAttributes where FormItemId in (select Id from Frm_FormItems where FormId=?)", formId);
                DbUtils.RunCommand("delete from Frm_FormItems where FormId=?", formId);
                DbUtils.RunCommand("delete from Frm_Forms where Id=?", formId);
            });
        }

        /// <summary>
        /// What the activity may read and edit on the form: for every item, keyed by item.Id.ToString(),
        /// true or false (false where the activity has no row in Frm_FormItemActivities).
        /// </summary>
        public void IsAllowEditRead(Guid formId, Guid activityId, out Hashtable htAllowRead, out Hashtable htAllowEdit)
        {
            DataTable table;
            // The left join keeps every item of the form, and AllowRead and AllowEdit come back
            // null where this activity has no row.
            DbUtils.RunSelectCommand(
                @"select a.Id, b.AllowRead, b.AllowEdit from Frm_FormItems a
					left join Frm_FormItemActivities b on b.FormItemId=a.Id and b.ActivityId=?
					where a.FormId=?", out table,
                DbUtils.MakeGuidInParam("ActivityId", activityId),
                DbUtils.MakeGuidInParam("FormId", formId));
            htAllowRead = new Hashtable();
            htAllowEdit = new Hashtable();
            foreach (DataRow row in table.Rows)
            {
                bool read, edit;
                DbUtils.GetValue(row, "AllowRead", out read);
                DbUtils.GetValue(row, "AllowEdit", out edit);
                // The key is Guid.ToString() in its default hyphenated lowercase form, so lookups
                // must use that same text.
                string id = DbUtils.GetGuidValue(row["Id"]).ToString();
                // If two rights rows exist for one item and activity, the later row's values
                // overwrite the earlier ones.
                htAllowRead[id] = read;
                htAllowEdit[id] = edit;
            }
        }

        /// <summary>The elements of the form with that tag name (e.g. "form"), in document order.</summary>
        public FormItemCollection GetItemList(Form form, string tagName)
        {
            FormItemCollection list = new FormItemCollection();
            foreach (FormItem item in form.AllItems)
            {
                HtmlControl element = item as HtmlControl;
                // The comparison ignores case, so "FORM" matches "form". Items that are not an
                // HtmlControl are skipped.
                if (element != null && string.Equals(element.TagName, tagName, StringComparison.OrdinalIgnoreCase))
                    list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Copies a form under new ids: its items, their attributes and the activities' rights on them
        /// (still naming the source process's activities). Returns the new form's id.
        /// </summary>
        public Guid CloneForm(Guid srcFormId)
        {
            // The new id is made outside the delegate so it can be returned after Run.
            Guid newFormId = Guid.NewGuid();
            new RunInTransaction().Run((RunInTransactionDelegate)delegate
            {
                IDbDataParameter formId = DbUtils.MakeGuidInParam("FormId", srcFormId);
                DataTable forms, items, attributes, rights;
                DbUtils.RunSelectCommand("select * from Frm_Forms where Id=?", out forms, formId);
                DbUtils.RunSelectCommand("select * from Frm_FormItems where FormId=?", out items, formId);
                DbUtils.RunSelectCommand(
                    "select a.* from Frm_FormItemAttributes a inner join Frm_FormItems b on b.Id=a.FormItemId where b.FormId=?",
                    out attributes, formId);
                DbUtils.RunSelectCommand(
                    "select a.* from Frm_FormItemActivities a inner join Frm_FormItems b on b.Id=a.FormItemId where b.FormId=?",
                    out rights, formId);

                // Maps every source id, the form's and each item's, to its replacement. CopyRows
                // looks ids up here.
                Dictionary<Guid, Guid> newIds = new Dictionary<Guid, Guid>();
                newIds[srcFormId] = newFormId;
                foreach (DataRow row in items.Rows)
                    newIds[DbUtils.GetGuidValue(row["Id"])] = Guid.NewGuid();

                // If no form has srcFormId, every table read above is empty and nothing is
                // inserted, but newFormId is still returned.
                CopyRows(forms, "Frm_Forms", newIds, "Id");
                // Id, FormId and ParentId are all remapped. A ParentId that is not in the map
                // keeps its old value.
                CopyRows(items, "Frm_FormItems", newIds, "Id", "FormId", "ParentId");
                CopyRows(attributes, "Frm_FormItemAttributes", newIds, "FormItemId");
                // ActivityId is not listed, so the copied rights still name the source activities.
                CopyRows(rights, "Frm_FormItemActivities", newIds, "FormItemId");
            });
            return newFormId;
        }

        /// <summary>Inserts the rows again into the table, with the ids in idColumns replaced through newIds.</summary>
        private static void CopyRows(DataTable rows, string tableName, Dictionary<Guid, Guid> newIds, params string[] idColumns)
        {
            string[] columns = new string[rows.Columns.Count];
            for (int i = 0; i < columns.Length; i++)
                columns[i] = rows.Columns[i].ColumnName;
            // The placeholder list has one "?" per column. For 3 columns, new string(',', 2) is
            // ",,", which becomes ",?,?", and with the leading "?" gives "?,?,?".
            string sql = "insert into " + tableName + " (" + string.Join(",", columns) + ") values ("
                + "?" + new string(',', columns.Length - 1).Replace(",", ",?") + ")";

            foreach (DataRow row in rows.Rows)
            {
                IDbDataParameter[] parameters = new IDbDataParameter[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    object value = row[i];
                    Guid newId;
                    // A value is swapped only when its column is listed, it is a Guid, and the map
                    // has it. Database nulls are not Guids, so they are copied unchanged.
                    if (Array.IndexOf(idColumns, columns[i]) >= 0 && value is Guid && newIds.TryGetValue((Guid)value, out newId))
                        value = newId;
                    parameters[i] = DbUtils.MakeInParam(columns[i], value);
                }
                // Each row is a separate INSERT with its own parameter array.
                DbUtils.RunCommand(sql, parameters);
            }
        }
    }
}
