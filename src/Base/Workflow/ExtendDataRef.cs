/*
 * Fills a workflow form field from the employee table column named by the item's SystemTableField
 * in table.field form, keyed by the root user's owner ID as EM_ID. PutData sets bSelectControl,
 * which GetRefData then reads. For select-mode items, ConvertToText turns the stored code into
 * display text, except while a select list is being filled, because matching option values needs
 * the raw code.
 */
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using System;
using System.Data;
using Kingdee.ERP.HRMS.Form;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ExtendDataRef : DefaultDataRef
	{
		private static readonly int INDEX = 14;

		public ExtendDataRef():base()
		{			
		}

		/// <summary>
		/// Set by PutData before it calls GetRefDataName, so results depend on which PutData branch
		/// ran last.
		/// </summary>
		bool bSelectControl = false;

		public override string Name
		{
			get
			{
				return ""/*外聘*/;
			}
		}

		public override string Name_CHT
		{
			get
			{
				return ""/*外聘*/;
			}
		}

		public override string Name_EN
		{
			get
			{
				return ""/*外聘*/;
			}
		}

		protected override bool IsNeedHidden
		{
			get
			{
				return false;
			}
		}

		public override ISystemDataRef NewInstance
		{
			get
			{
				return new ExtendDataRef();
			}
		}

		public override object GetRefData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
		{
			object curUser = this.GetRefRootObject(item,data);
			if ( curUser != null)
			{
				string  userID = ((User)curUser).Owner.ID.ToString();
				string sql;
				if(item.SystemTableField!="")
				{
					sql= "select {0} from {1} where {2}='{3}' ";
					// Both speciality fields read SpecialityID from HM_EM_Speciality_Employee
					// instead of the named column.
					if(item.SystemTableField.ToLower() == "hm_em_speciality_level.name" ||
						item.SystemTableField.ToLower() == "hm_em_speciality_category.name"	)	//2006/03/23　及hm_em_speciality_category
					{
						sql=string.Format(sql,"SpecialityID","HM_EM_Speciality_Employee","EM_ID",userID);
					}
					else
					{
						// Example: HM_Employees.Code splits into table HM_Employees and column
						// Code, giving select Code from HM_Employees where EM_ID equals the owner
						// ID. A value with no dot or with two dots returns null.
						string[] tableField=item.SystemTableField.Split(new char[]{'.'});
						if(tableField.Length !=2)
							return null;

						sql=string.Format(sql,tableField[1],tableField[0],"EM_ID",userID);
					}

					DataTable table;
		
					DbUtils.RunSelectCommand(sql,out table);
					// Only the first column of the first row is used; an empty result falls
					// through to null.
					if(table!=null && table.Rows.Count>0)
					{
						if(item.InputMode==(int)DisplayControlType.SelectControl)
						{
							if(!bSelectControl)
							{
								return ConvertToText(item.SystemTableField.ToLower(),table.Rows[0][0].ToString());
							}
							else 
								return table.Rows[0][0].ToString();
						}
						else
							return table.Rows[0][0].ToString();
					}
				}
			}

			return null;
		}

		public override string GetRefDataName(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
		{
			object refData= GetRefData(item,data);
			if(refData!=null)
				return refData.ToString();
			else
				return String.Empty;
		}

		public override int Index
		{
			get
			{
				return ExtendDataRef.INDEX;
			}
		}	

		protected override void PutData(FormItem item, ProcessFormData data, 
			Control htmlControl, HtmlInputHidden hidden)
		{
			if(htmlControl is System.Web.UI.HtmlControls.HtmlInputControl)
			{
				this.bSelectControl = false;
				((HtmlInputControl)htmlControl).Value = (data==null?GetRefDataName(item, data):data.GetString(item)); 
				return;
			}

			// This runs only for a select, when there is no form data or the form data has no
			// input for the item.
			if((htmlControl is HtmlSelect) && (data == null || !data.HasInputValue(item)))
			{
				this.bSelectControl = true;
				HtmlSelect select=(HtmlSelect)htmlControl;
				string descDefaultValue=this.GetRefDataName(item, data).Trim();
				// The first option whose trimmed value equals the trimmed code is selected; with
				// no match the selection stays as it was.
				for(int selectCount=0;selectCount<select.Items.Count;selectCount++)
				{
					if(select.Items[selectCount].Value.Trim()==descDefaultValue)
					{
						select.SelectedIndex=selectCount;
						break;
					}
				}
			}			
		}

		private string  ConvertToText( string tableField,  string val)
		{
			// A null, empty or undotted value passes through unchanged, and so does every later
			// lookup that finds no reference metadata.
			if(val==null || val=="")
			{
				return val;
			}

			if(tableField.IndexOf(".")==-1)
			{
				return val;
			}

			string[] s=tableField.Split('.');
			string sql="select a.reffieldid,a.refshowfieldid\r\n"+
				"\t\t\t\t\t\t\tfrom hrms_fields a\r\n"+
				"\t\t\t\t\t\t\tinner join hrms_tables b on b.id=a.tableid\r\n"+
				"\t\t\t\t\t\t\twhere a.sys_field_name_ = '{0}' and b.sys_table_name='{1}'";

			sql=string.Format(sql,s[1].Replace("'","''"),s[0].Replace("'","''"));

			DataTable table;
			DbUtils.RunSelectCommand(sql,out table);

			if(table==null || table.Rows.Count==0 || 
				table.Rows[0]["reffieldid"]==System.DBNull.Value || 
				table.Rows[0]["refshowfieldid"]==System.DBNull.Value)
			{// 数据库没有引用信息，按没有处理
				return val;
			}

			string refid=table.Rows[0]["reffieldid"].ToString();
			string refshowid=table.Rows[0]["refshowfieldid"].ToString();
			
			sql=@"select a.sys_field_name_,a.id,b.sys_table_name
						from hrms_fields a
						inner join hrms_tables b on b.id=a.tableid
						where a.id=? or a.id=?";

			DbUtils.RunSelectCommand(sql,out table,
				DbUtils.MakeGuidInParam("refid",new Guid(refid)),
				DbUtils.MakeGuidInParam("refshowid",new Guid(refshowid)));

			// Both IDs must resolve. The key field's row supplies the referenced table name as
			// well as the key column.
			if(table==null || table.Rows.Count<2)
			{
				return val;
			}
			DataRow[] rows=table.Select("id='"+refid+"'");
			if(rows.Length!=1)
			{
				return val;
			}

			string refFieldName=rows[0]["sys_field_name_"].ToString();
			string refTableName=rows[0]["sys_table_name"].ToString();
			rows=table.Select("id='"+refshowid+"'");
			if(rows.Length!=1)
			{
				return val;
			}
			string refShowFieldName=rows[0]["sys_field_name_"].ToString();

			sql="select {0} from {1} where {2} = '{3}'";
			// Example: key column ID, display column Name, table T and val A1 give select Name
			// from T where ID = 'A1', with single quotes in val doubled.
			sql=string.Format(sql,refShowFieldName,refTableName,refFieldName,val.Replace("'","''"));
			
			object result = DbUtils.RunScalarCommand(sql);
			if(result == System.DBNull.Value)
			{
				return val;
			}
			return result == null ? null : result.ToString();
		}

	}
}
