/*
 * Replaces a form field's input control with a drop-down list whose options are read from a
 * database table that the field's metadata points to. ProcessControl resolves the item's
 * "table.field" binding in hrms_fields and follows its two reference ids to a value column, a
 * display column and a source table. It then queries that table and builds an HtmlSelect. The
 * select takes over the original control's ID and its slot in the parent, so it posts under the
 * same name. Each failed lookup step returns silently, which leaves the original control in place.
 */
using System;
using System.Text;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 表单字段——扩展数据库列表
    /// </summary>
	public class ExtendDataList : DefalutSelectTree
	{
        public override string Name
        {
            get{ return "";}
        }

        public override string Name_CHT
        {
            get{ return "";}
        }

        public override string Name_EN
        {
            get { return ""; }
        }

        public override ISystemDataTree NewInstance
        {
            get{ return new ExtendDataList(); }
        }

        public override int Index
        {
            get{ return 16; }
        }

        public override string SelectTreeURL
        {
            // An empty URL, an empty script name and the empty script body below mean no
            // client-side picker is emitted; the list is built entirely on the server.
            get{ return string.Empty; }
        }

        public override string JavaScriptName
        {
            get{ return string.Empty; }
        }

        public override string GetJavaScriptBody(params string[] rangeCode)
        {
            return string.Empty;
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            string systableName = item.SystemTableField;
            // The binding must look like table.field; for "T.F" the split gives tableField[0] =
            // "T" and tableField[1] = "F", and any parts after a second dot are ignored.
            if (systableName.IndexOf(".") == -1)
                return;

            string[] tableField = systableName.Split('.');
            string sql = @"select a.AllowNull,a.reffieldid,a.refshowfieldid
							from hrms_fields a
							inner join hrms_tables b on b.id=a.tableid
							where a.sys_field_name_ = ? and b.sys_table_name=?";
            DataTable dt;
            DbUtils.RunSelectCommand(sql, out dt
                                     , DbUtils.MakeNVarCharInParam("fieldname", tableField[1], 255)
                                     , DbUtils.MakeNVarCharInParam("tablename", tableField[0], 255)
                                        );

            if (dt == null || dt.Rows.Count == 0)
                return; //"没有配置数据源";

            // Both reference ids must be set: reffieldid names the column stored as each option's
            // value and refshowfieldid the column shown as its text.
            if (dt.Rows[0]["reffieldid"] is System.DBNull || dt.Rows[0]["refshowfieldid"] is System.DBNull)
            {
                return;
            }
            string refFieldID = dt.Rows[0]["reffieldid"].ToString();
            string refShowFieldID = dt.Rows[0]["refshowfieldid"].ToString();
            // ToString of a bit column yields "True" or "False", and a NULL AllowNull gives an
            // empty string, so NULL counts as not nullable.
            bool isAllowNull = dt.Rows[0]["AllowNull"].ToString() == "True";   // null=True表示可以为空

            // Both referenced field ids are looked up in one query; if they are the same id only
            // one row comes back, and both Select calls below find that row.
            sql = @"select a.sys_field_name_,a.id,b.sys_table_name
						from hrms_fields a
						inner join hrms_tables b on b.id=a.tableid
						where a.id=? or a.id=?";
            DbUtils.RunSelectCommand(sql, out dt
                                     , DbUtils.MakeGuidInParam("refid", new Guid(refFieldID))
                                     , DbUtils.MakeGuidInParam("refshowid", new Guid(refShowFieldID))
                                        );
            if (dt == null || dt.Rows.Count < 1)
                return;    //"引用数据出问题";

            string field, table;
            DataRow[] dr = dt.Select("id='" + refFieldID + "'");
            if (dr.Length != 1)
                return;    //"应该有字段存储引用数据了。";
            field = dr[0]["sys_field_name_"].ToString();
            // The source table comes only from the value column's row, and the display column is
            // read from that same table.
            table = dr[0]["sys_table_name"].ToString();

            dr = dt.Select("id='" + refShowFieldID + "'");
            if (dr.Length != 1)
                return;    //"应该有字段管用来显示引用数据。";

            string fieldShow = dr[0]["sys_field_name_"].ToString();

            sql = @" select {0},{1} from {2}";
            sql = string.Format(sql, field, fieldShow, table);
            // For the public-code table the rows are narrowed to one category, the one whose
            // FNumber equals the form field's own column name (tableField[1]); without such a
            // category nothing is rendered.
            if (table.ToLower() == "hr_base_publiccode")
            {
                sql = @"select FID from HR_Base_CategoryType where FNumber=?";
                DbUtils.RunSelectCommand(sql, out dt, DbUtils.MakeNVarCharInParam("number", tableField[1], 80));
                if (dt == null || dt.Rows.Count == 0)
                    return;
                sql = @"select {0},{1} from {2} where FCategoryTypeID='{3}'";
                sql = string.Format(sql, field, fieldShow, table, dt.Rows[0][0].ToString());
            }
            DbUtils.RunSelectCommand(sql, out dt);
            if (dt == null || dt.Rows.Count == 0)
                return;
            HtmlSelect select = new HtmlSelect();
            // Only nullable fields get a blank first option, and it carries a fixed GUID value
            // rather than an empty string.
            if (isAllowNull)
            {
                select.Items.Add(new ListItem(""
                                              , "2FEC90E2-B9B6-4CA7-8FDA-F6869C3A0B6A"));			//加个空选项，只有是允许为空的情况下
            }
            foreach (DataRow row in dt.Rows)
            {
                select.Items.Add(new ListItem(row[fieldShow].ToString(), row[field].ToString()));
            }
            select.ID = control.ID;
            select.Disabled = !isAllowEdit;
            // The first option whose value equals the saved string is preselected; with no match
            // the browser shows the first option.
            if (data != null && data.HasInputValue(item))
            {
                string val = data.GetString(item);
                for (int i = 0; i < select.Items.Count; i++)
                {
                    if (select.Items[i].Value == val)
                    {
                        select.SelectedIndex = i;
                        break;
                    }
                }
            }
            // The select is put into the original control's slot so layout and the posted field
            // name stay the same, and the original control is detached from the page.
            int index = control.Parent.Controls.IndexOf(control);
            Control parent = control.Parent;
            parent.Controls.RemoveAt(index);
            parent.Controls.AddAt(index, select);

        }
	}
}
