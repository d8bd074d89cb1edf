/*
 * Data reference for transfer-out (secondment) fields on workflow forms. GetRefRootObject finds
 * the source in one of three places. With no form data, it uses the TransferOutID session entry.
 * When a process instance exists, it defers to the base class. Otherwise it uses a temporary value
 * held in the form data. GetRefData computes the display value and id once per instance into
 * m_value and m_id, from a DataTable's first row or from the form data. ProcessControl decides
 * between stored data and the reference, and PutData copies the cached value and id into the text
 * box and hidden input.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Language;
using Kingdee.ERP.HRMS.DataDictionary.WorkflowInfo.WorkflowDefinition;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Utils;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// TransferOutDataRefRechange数据引用实现
	/// </summary>
	public class TransferOutDataRef : DefaultDataRef
	{
		/// <summary>
		/// Returned by Index as this reference's type number.
		/// </summary>
		private static readonly int INDEX = 15;
		/// <summary>
		/// Cache filled by Retrieve. Once m_value is non-null, GetRefData returns it for any later
		/// item on the same instance without looking it up again.
		/// </summary>
		private Guid m_id = Guid.Empty;
		private string m_value         = null;

		public TransferOutDataRef()
		{ }

		public override string Name
		{
			get
			{
				return "借调调出相关数据"; 
			}
		}

		public override string Name_CHT
		{
			get
			{
				return "借調調出相關資料"; 
			}
		}

		public override string Name_EN
		{
			get
			{
				return "Transfer Out relevant data";
			}
		}

		public override ISystemDataRef NewInstance
		{
			get
			{
				return new TransferOutDataRef();
			}
		}

		protected override object GetRefRootObject(FormItem item,ProcessFormData data)
		{
			if (item.ValueSource.IsSystemRef() &&
				item.SystemRefObject ==DefaultDataRef.TransferOutRefID)
			{
				// The session value is parsed as a GUID and used to load the transfer-out list.
				if(data == null)//在streaminitialstep中使用,此时没有ProcessFormData
				{
					if (HttpContext.Current.Session["TransferOutID"] != null)//TransferOutID ,这是借调的转出信息的编号
					{
						Guid fid = new Guid(HttpContext.Current.Session["TransferOutID"].ToString());
						return TransferInHandler.GetTransferOutList(fid);
					}
					else
					{
						return null;
					}
				}
				else if(data.ProcessInstance != null)
				{
					return base.GetRefRootObject(item, data);
				}
				else if(data.GetTempValue(TransferOutHandler.TransferInfoIDName)!=null)//在流程过程中处理
				{
					// The temporary value is the transfer-out record ID as text and must parse as
					// a GUID.
					return TransferInHandler.GetTransferOutList(new Guid(data.GetTempValue(TransferOutHandler.TransferInfoIDName)));
				}
				else
				{
					return null;
				}
			}
			else
				return base.GetRefRootObject(item, data);
		}

		public override object GetRefData(FormItem item,ProcessFormData data)
		{
			// Only a null m_value triggers a lookup, so a result that stays null is looked up
			// again on every call.
			if (m_value == null)
			{
				object objTable = GetRefRootObject(item, data);
				// No source object: key data is read straight from the form data, if any.
				if(objTable == null)
				{
					if(item.IsKeyData)
					{
						ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
						Retrieve(keyData, data);
					}
				}
				else
				{
					DataTable dataTable = objTable as DataTable;
					// A root object that is not a DataTable leaves the cache empty.
					if(dataTable != null)
					{
						if(item.IsKeyData)
						{
							ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
							Retrieve(keyData, dataTable);
						}
					}
				}
			}
			return m_value;
		}
		public override string GetRefDataName(FormItem item,ProcessFormData data)
		{
			// The cached value is always a string or null, so the cast does not change it.
			return (string)GetRefData(item, data);
		}

		public override int Index
		{
			get
			{
				return INDEX;
			}
		}
		/// <summary>
		/// 该值是否保存在hidden中
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected bool IsNeedHidden(ProcessFormKeyData keyData)
		{
			// Employee, position and organizational unit keys, and the key named 借调调出ID, also
			// carry an id in a hidden input and are read only in the page.
			if(
				keyData.DataType == DataType.Employee ||
               keyData.DataType == DataType.Position ||
				keyData.DataType == DataType.OrganizationalUnit ||
				keyData.Name=="借调调出ID")
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// 本数据结果集中对应数据项的ID
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected string GetIDColumnName(ProcessFormKeyData keyData)
		{
			// Only the two named keys map to an ID column; every other name gives null.
			switch(keyData.Name)
			{
                case "借调对象": //借调对象
					return "EM_ID";
                case "借调调出ID"://借调调出的ID
					return "id";
				default:
					return null;
			}
		}
		/// <summary>
		/// 本数据结果集中对应数据项的名称
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected string GetColumnName(ProcessFormKeyData keyData)
		{
			// The ID key shows its id column as its display column; other names give null.
			switch(keyData.Name)
			{
                case "借调对象": //借调对象
					return "EmployeeName";
				case "借调调出ID"://借调调出的ID
					return "id";
				default:
					return null;
			}
		}

		protected void Retrieve(ProcessFormKeyData keyData, ProcessFormData data)
		{
			// With no form data, the cache is left as it was.
			if (data == null)
			{
				return;
			}
			if(IsNeedHidden(keyData))
			{
				m_id = data.GetID(keyData);
				m_value = data.GetString(keyData);
				return;
			}
			m_value = data.GetString(keyData);
		}

        protected void Retrieve(ProcessFormKeyData keyData, DataTable data)
		{
			Table table =Table.GetTableBySysName("Wf_biz_VacationInfo");
			if(IsNeedHidden(keyData))
			{
				// Only the first row is read, so the table must have at least one row and the ID
				// column must hold a Guid.
				m_id = (Guid)data.Rows[0][GetIDColumnName(keyData)];
				if(keyData.Name == "借调调出ID")//借调ID
				{
					//显示文本为员工姓名加借调调出工作流标记。  
					m_value = data.Rows[0]["EmployeeName"].ToString() + HRResource.GetResource("的借调调出工作流", "009004025620");
				}
				else
				{
					m_value = data.Rows[0][GetColumnName(keyData)].ToString();
				}
				return;
			}
			m_value = data.Rows[0][GetColumnName(keyData)].ToString();
		}
  
		protected override void PutData(FormItem item, ProcessFormData data,Control htmlControl,HtmlInputHidden hidden)
		{
			((HtmlInputControl)htmlControl).Value = m_value;
			// The hidden input is only written when an id was cached; the text box always receives
			// m_value, which may be null.
			if (hidden!=null && m_id != Guid.Empty) hidden.Value = m_id.ToString();
		}
		/// <summary>
		/// Acts only on key data items with a system reference source. The hidden input is created
		/// only when the key needs one and is added to the page after the value is chosen.
		/// </summary>
		public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool readOnly)
		{
			if (item.IsKeyData && item.ValueSource.IsSystemRef())
			{
				ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
				bool needHidden = IsNeedHidden(keyData);
				HtmlInputControl textBox = control as HtmlInputControl;
				if(textBox != null)
				{
					HtmlInputHidden hidden = null;
					if(needHidden)
					{
						textBox.Attributes.Add("readonly","readonly");//文本框不允许输入
						hidden = new HtmlInputHidden();
						hidden.ID = control.ID  + "_hd_id";
					}
					// In read mode the stored workflow values are shown as they are, so data must
					// not be null here.
					if( GetQueryString(control,"Mode")!=null  && GetQueryString(control,"Mode") == "read" )//如果是查看，则无论如何用数据库中的流程数据流程数据
					{
						textBox.Value = data.GetString(item);
						if(needHidden)
						{
							hidden.Value = data.GetID(item).ToString();
						}
					}
					else if (item.SystemRefObject == TransferOutRefID)//如果是确认时退还
					{
						if (GetRefData(item, data) != null)
							PutData(item, data, textBox,hidden);
					}
					//这个分支是为了在未填写退还确认前也能显示借调医院名称，但文档中并没有这个需求
					else if (item.SystemRefObject != System.Guid.Empty)
					{
						if (GetRefData(item, data) != null)
							PutData(item, data, textBox,hidden);
					}

					else if (data == null || data.ProcessInstance == null || data.ProcessInstance.IsOver)//0父分支
					{	//0.1子分支
						if (GetRefData(item, data) != null)
							PutData(item, data, textBox,hidden);
					}
					else if(data != null && data.HasInputValue(item ))
					{
						textBox.Value = data.GetString(item);
						if(needHidden)
						{
							hidden.Value = data.GetID(item).ToString();
						}
					}
					if(needHidden)
						control.Parent.Controls.Add(hidden);
				}
			}
		}
	}
}
