/*
 * Renders a workflow form as a server control and reads its posted values back.
 * CreateChildControls picks the form definition, converts each item into an HTML control through
 * WebFormUtils.Converter, and lets the DesignProcess and AfterAddToParent callbacks fill values,
 * set read-only state and attach pickers according to the Design, Edit or Read mode. OnPreRender
 * registers for postback so the page calls LoadPostData, which maps each posted key back to a form
 * item and writes it into the shared ProcessFormData. Most settings live in ViewState, and
 * htAllowRead and htAllowEdit cache per-item permissions for the current activity. Reading Data
 * runs DoCheck, which validates each stored value by data type and throws an ArgumentException
 * whose Source is the item name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Kingdee.K3.HR.Common;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.ERP.HRMS.WebUI;

namespace Kingdee.ERP.HRMS.KDHRWebControls
{
	/// <summary>
	/// INamingContainer prefixes each child's UniqueID with this control's id, and that prefix is
	/// the postDataKey that LoadPostData looks for inside each posted key.
	/// </summary>
	public class FormBuilder : Control,IPostBackDataHandler,IPostBackEventHandler,INamingContainer
	{
		/// <summary>
		/// These three strings are the only values the Mode setter accepts; the Mode getter falls
		/// back to EDIT_MODE when nothing is stored.
		/// </summary>
		public const string EDIT_MODE = "Edit";
		public const string READ_MODE = "Read";
        public const string DESIGN_MODE = "Design";

		/// <summary>
		/// Working form data: LoadPostData fills it from the post and DoCheck validates it. The
		/// DataSource setter sets it together with dataSource, but LoadPostData and the Data getter
		/// may replace it without touching dataSource.
		/// </summary>
		private ProcessFormData data;
		/// <summary>
		/// Cache for the ProcessInstance getter, which loads it from ProcessInstanceID on first
		/// read; it is not kept in ViewState, so it is reloaded on each request.
		/// </summary>
		private ProcessInstance m_processInstance = null;

		/// <summary>
		/// Per-item permission caches keyed by the item id string and holding bool values.
		/// CreateChildControls fills them through FormFactory.IsAllowEditRead outside Design mode,
		/// and IsAllowRead and IsAllowEdit check them before falling back to the item's own answer.
		/// </summary>
		Hashtable htAllowEdit = null;
		Hashtable htAllowRead = null;

		/// <summary>
		/// Rendered only when GetForm finds no form and Mode is not Design.
		/// </summary>
		string returnMessage = null;// 显示返回信息面板

		/// <summary>
		/// The head element found among the converted items, or the one built for the empty-form
		/// case. InsertJavascriptFunction appends the script block to it and does nothing while it
		/// is null.
		/// </summary>
		private HtmlContainerControl headControl;
		/// <summary>
		/// Holds the formatted script block once InsertJavascriptFunction has run. Setting
		/// JavaScriptProg after that point edits this literal's text directly.
		/// </summary>
		private Literal javascript;
		/// <summary>
		/// Script text kept back when JavaScriptProg is set before the script literal exists;
		/// InsertJavascriptFunction splices it in later, and if the property is set twice the last
		/// value wins.
		/// </summary>
		private string javaScriptProg;
		/// <summary>
		/// When true, AfterAddToParent and ProcessTreeRef pass null instead of dataSource to the
		/// reference and tree processors.
		/// </summary>
		public bool RefreshBill;
		/// <summary>
		/// Script fragments joined in order into the {0} slot of scriptFrame: functionFrame first,
		/// then any body a tree picker returns in ProcessTreeRef.
		/// </summary>
		private ArrayList javascriptFunctions = new ArrayList();
		
		#region Properties



        private string proxyID = "";//为了在客户端动态调度代理场景提供业务对象代理id

        //为了在客户端动态调度代理场景提供业务对象代理id
        public string ProxyID
        {
            get
            {
                return proxyID ;
            }
            set
            {
                proxyID = value ; 
            }
        }


		public string JavaScriptProg
		{
			set
			{
				if(value==null)
				{
					return ;
				}
				if(javascript!=null)
				{
					//替换javascriptFunctions中的运行函数
					string scriptText = javascript.Text.Replace("//@@@1@@@",value);
					javascript.Text = scriptText;
				}
				else
				{
					//替换javascriptFunctions中的运行函数
					javaScriptProg = value;
				}
			}
		}
       
		/// <summary>
		/// Activity definition id as a Guid string. When it is unset, GetActivityId fills it from
		/// the process's start activity.
		/// </summary>
		public string ActivityDefID
		{
			get
			{
				if(ViewState["ActivityDefID"]==null)
				{
					return null;
				}
				else
				{
					return (string)ViewState["ActivityDefID"];
				}
			}
			set
			{
				ViewState["ActivityDefID"] = value;
			}
		}
		
		/// <summary>
		/// Defaults to true and stores that default in ViewState on the first read.
		/// </summary>
		public bool IsEnableFilter
		{
			get
			{
				if(ViewState["EnableFilter"]==null)
				{
					ViewState["EnableFilter"] = true;
					return true;
				}
				else
				{
					return (bool)ViewState["EnableFilter"];
				}

			}
			set{
				ViewState["EnableFilter"] = value;
			}
		}
		public string Mode
		{
			get
			{
				if(ViewState["Mode"]==null)
				{
					ViewState["Mode"] = EDIT_MODE;
					return EDIT_MODE;
				}
				else
				{
					return (string)ViewState["Mode"];
				}
			}
			set
			{
				
				if(value == null) return;

				// Any other string, including a case variant such as "edit", leaves the stored
				// mode unchanged without raising an error.
				if(value != EDIT_MODE && value != READ_MODE && value != DESIGN_MODE) return;
				
				ViewState["Mode"] = value;
			}
		}
		private ProcessFormData dataSource;
		/// <summary>
		/// Sets both the source used to prefill controls and the working data. Within this class
		/// dataSource is only assigned here, so GetInputValue and HasInputValue keep reading what
		/// the caller supplied even after LoadPostData replaces data.
		/// </summary>
		public ProcessFormData DataSource
		{
			set
			{
				this.dataSource = value;
				this.data = value;
			}
		}

		public ProcessInstance ProcessInstance
		{
			get
			{
				// Loads only when an instance id has been stored; with Guid.Empty the property
				// stays null.
				if(m_processInstance==null && ProcessInstanceID!=Guid.Empty)
				{
					m_processInstance = ProcessInstanceFactory.Instance.GetProcessInstance(this.ProcessInstanceID);
				}
				return m_processInstance;
			}
			set
			{
				m_processInstance = value;
			}
		}
		public Guid ProcessInstanceID
		{
			get
			{
				if(ViewState["ProcessInstanceID"]==null)
				{
					return Guid.Empty;
				}
				else
				{
					return (Guid)ViewState["ProcessInstanceID"];
				}
			}
			set
			{
				ViewState["ProcessInstanceID"] = value;
			}
		}
		
		private Kingdee.Erp.Base.Workflow.Process m_process = null;
		/// <summary>
		/// On first access in a request, rebuilds the process from the id in ViewState and the
		/// session's ConnectionInfo. The setter stores only the process id, so assigning null
		/// throws when ProcessID is read.
		/// </summary>
		public Kingdee.Erp.Base.Workflow.Process Process
		{
			get
			{
				if (m_process == null )
				{
					if (ViewState["ProcessId"] == null)
					{
						return null;
					}
					else
					{
						m_process = new Kingdee.Erp.Base.Workflow.Process((Kingdee.BOS.SystemFramework.KDConnectionInfo)HttpContext.Current.Session["ConnectionInfo"],  (string)ViewState["ProcessId"]);
					}
				}
				return m_process;
			}
			set
			{
				m_process = value;
				ViewState["ProcessId"] = m_process.ProcessID;
			}
		}
		ActivityInstance activityInstance = null;
		/// <summary>
		/// Loaded lazily from the id string in ViewState; the setter stores that id, which lets the
		/// instance be found again after a postback.
		/// </summary>
		public ActivityInstance ActivityInstance
		{
			get
			{
				if(activityInstance == null)
				{
					string ActivityInstanceId = (string)ViewState["ActivityInstanceId"];

					if (ActivityInstanceId == null)
					{
						return null;
					}
					else
					{
						activityInstance = Kingdee.ERP.HRMS.Base.Workflow.ActivityInstanceFactory.Instance.GetActivityInstance(new Guid(ActivityInstanceId));
					}
					
				}
				return activityInstance;

             }
			set
			{
				this.activityInstance = value;
				ViewState["ActivityInstanceId"] = activityInstance.Id.ToString();
			}
		}
		/// <summary>
		/// Guid string that several paths pass to new Guid: LoadPostData and Data when there is no
		/// working data, and CreateChildControls when it loads the permission caches. It must be
		/// set before those run.
		/// </summary>
		public string FormId
		{
			get{ return (string)ViewState["FormId"];}
			set{ ViewState["FormId"] = value;}
		}
		/// <summary>
		/// Defaults to true without storing the default. While true, every read of Data runs
		/// DoCheck and can throw.
		/// </summary>
		public bool IsNeedValidCheck 
		{
			get
			{
				if(ViewState["ValidCheck"] == null) return true;
				return (bool)ViewState["ValidCheck"];
			}
			set
			{
				ViewState["ValidCheck"] = value;
			}
		}
		/// <summary>
		/// Defaults to false; while false, DesignProcess returns false for submit, image and reset
		/// inputs.
		/// </summary>
		public bool IsAllowSelfSubmit
		{
			get
			{
				if(ViewState["AllowSelfSubmit"] == null) return false;
				return (bool)ViewState["AllowSelfSubmit"];
			}
			set
			{
				ViewState["AllowSelfSubmit"] = value;
			}
		}
		/// <summary>
		/// When there is no working data yet, it builds an empty ProcessFormData for FormId and
		/// stores it, but returns null for this call; later reads return the stored object. Returns
		/// null as well when the factory finds no form.
		/// </summary>
		public ProcessFormData Data
		{
			get
			{
				if(data == null)
				{
					// Start时，可能需要空的Data才能初始化。
					Form.Form form = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(new Guid(FormId));
					if(form == null) return null;
					data = new ProcessFormData(form);
					return null;
				}
				else
				{
					if(IsNeedValidCheck)
					{
						DoCheck();
					}
					return data;
				}
			}
		}
		public string ReturnMessage
		{
			get
			{
				return returnMessage;
			}
			set
			{
				returnMessage = value;
			}
		}
		/// <summary>
		/// Empty string when unset. The setter also derives RightCode through
		/// WebUtils.GetPermissionCodeString, so the value must parse as a Guid.
		/// </summary>
		public string PermissionID
		{
			get
			{
				if(ViewState["PermissionID"] == null) return "";
				return (string)ViewState["PermissionID"];
			}
			set
			{
				ViewState["PermissionID"] = value;
                RightCode = WebUtils.GetPermissionCodeString(new Guid(value));
			}
		}
		
        /// <summary>
        /// 用于解决表单FormBuilder.cs中处理权限时使用表视图权限ID(PermissionID)而非权限代码(NumberCode)的问题
        /// （HM系统已经不再使用表视图权限ID）
        /// </summary>
        public string RightCode
        {
            get
            {
                if (ViewState["RightCode"] == null) return "";
                return (string)ViewState["RightCode"];
            }
            set
            {
                ViewState["RightCode"] = value;
            }
        }


		/// <summary>
		/// Together with PositionID, EmpID and ProcessID, this is copied onto each tree picker in
		/// ProcessTreeRef. Defaults to false.
		/// </summary>
		public bool IsStarter
		{
			get
			{
				if(ViewState["IsStarter"] == null) return false;
				return (bool)ViewState["IsStarter"];
			}
			set
			{
				ViewState["IsStarter"] = value;
			}
		}
		/// <summary>
		/// Guid.Empty when unset; like PositionID and EmpID, it is used only to configure tree
		/// pickers.
		/// </summary>
		public Guid ProcessID
		{
			get
			{
				if(ViewState["ProcessID"] == null) return Guid.Empty;
				return (Guid)ViewState["ProcessID"];
			}
			set
			{
				ViewState["ProcessID"] = value;
			}
		}
		public Guid PositionID
		{
			get
			{
				if(ViewState["PositionID"] == null) return Guid.Empty;
				return (Guid)ViewState["PositionID"];
			}
			set
			{
				ViewState["PositionID"] = value;
			}
		}
		public Guid EmpID
		{
			get
			{
				if(ViewState["EmpID"] == null) return Guid.Empty;
				return (Guid)ViewState["EmpID"];
			}
			set
			{
				ViewState["EmpID"] = value;
			}
		}
		#endregion

		/// <summary>
		/// Kept in ViewState so the message survives the round trip.
		/// </summary>
		public void SetSuccessMessage(string message)
		{
			ViewState["SuccessMessage"] = message;
		}

		/// <summary>
		/// Renders the given control to HTML text and stores that markup through the string
		/// overload.
		/// </summary>
		public void SetSuccessMessage(System.Web.UI.Control messageControl)
		{
			System.IO.StringWriter sw = new System.IO.StringWriter();
			HtmlTextWriter tw = new HtmlTextWriter(sw);
			messageControl.RenderControl(tw);
			SetSuccessMessage(sw.ToString());

		}


		#region IPostBackDataHandler 成员
		#region FormItem
 
		/// <summary>
		/// Rebuilds the working data from the post. Every posted key containing postDataKey is
		/// mapped to a form item by its last '$' segment. Keys with _hd_id carry a value id, stored
		/// with SetValueID only when non-empty. Other keys take the posted text only for new data
		/// or for items the activity may read; unreadable items are reset to the value in the
		/// snapshot taken before this post. Returns false, so the page does not follow up with
		/// RaisePostDataChangedEvent.
		/// </summary>
		public virtual bool LoadPostData(String postDataKey, NameValueCollection values )
		{
			//获取表中控件所取得新数据
			bool isNew = false;//表示data是新建的
			// A stored instance id takes precedence: its process data replaces any data set
			// through DataSource.
			if(ProcessInstanceID != Guid.Empty)
			{
                data = (ProcessFormData)ProcessInstance.ProcessData;
			}
			if(data == null)
			{
				data = new ProcessFormData(Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(new Guid(FormId)));
				isNew = true;
			}
			

		
			// Snapshot of the data before any posted value is applied; GetExistValue reads from
			// it, so unreadable items keep their earlier values.
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(data.CopyToXmlString());
			DataTable table = FormUtils.CreateDataTable("FormRunTimeData");

			for(int i=0;i<values.AllKeys.Length;i++)
			{
				// The match is a substring test, so a key such as "FormBuilder1$Amount" counts for
				// postDataKey "FormBuilder1", while page fields without that prefix are skipped.
				if(values.AllKeys[i].IndexOf(postDataKey) != -1)
				{                    
					//首先获取表单名称.
					String name = GetItemName(values.AllKeys[i]);
					//再通过表单名称取得表单对象
					FormItem item;
					// With an instance, the item is resolved against the instance's process form.
					// It looks the item up by id when the factory maps the name to one, and
					// otherwise by Name with single quotes doubled for the DataTable filter. If
					// neither finds a row, it throws.
					if(this.ProcessInstance != null)
					{
						Form.Form form = this.ProcessInstance.Process.Form;
						DataRow[] itemRows;									
						Guid itemID = HtmlInputControlFactory.Instance.GetFormItemId(form,name);

						if(itemID != Guid.Empty)
						{
							itemRows = form.AllItemsDataTable.Select("id='" + itemID + "'");
						}
						else
						{
							itemRows = form.AllItemsDataTable.Select("Name='" + name.Replace("'", "''") + "'");
						}
						if(itemRows.Length <= 0 )
						{
							throw new Exception("Can't find the formItems which id is " + itemID.ToString() + " .");
						}
						item = FormItemFactory.Instance.GetFormItem(itemRows[0],form);
					}
					else
					{
						// Without an instance, the item is looked up from FormId, by id when the
						// name maps to one and by name otherwise.
						Guid formId = new Guid(FormId);
						Guid itemID = HtmlInputControlFactory.Instance.GetFormItemId(formId,name);
						if(itemID != Guid.Empty)
						{
							item = FormItemFactory.Instance.GetFormItem(itemID);
						}
						else
						{
							//通过表单管理器取得表单对象
							item = FormItemFactory.Instance.GetFormItem(formId,name);
						}
					}
      

					// Hidden fields hold the id half of a reference value; an empty or missing one
					// leaves the stored id untouched.
					if(IsHiddenValue(values.AllKeys[i]))
					{
						if(values.Get(values.AllKeys[i]) != null 
							&& values.Get(values.AllKeys[i]) != String.Empty)
						{
							data.SetValueID(item,values.Get(values.AllKeys[i]));             						
						}                        

					}
					else
					{
						//新建节点或者允许编辑读取的节点，都可以从界面重置数据
						if(isNew || IsAllowRead(item)) 
						{  							    

							// Posted text is stored as is; type checking happens later, in
							// DoCheck, when Data is read.
							data.SetValue(item,values.Get(values.AllKeys[i]));
						}
						else
						{
							//如果数值有效，则取得已经存在的数值
							string existValue = GetExistValue(xmlDoc,item.Id);
							//已经存在的值设置到data中去
							data.SetValue(item,existValue);                              
						}

					}
					

				}
			}
			return false;
		}
		#region 数据检查与合法化
		/// <summary>
		/// Validates every item present in data and writes each value back through SetValue. The
		/// first invalid value throws from checkFormItemValue and leaves later items unchecked.
		/// Items are resolved against the instance's process form when there is an instance, and by
		/// id alone otherwise. Throws ArgumentException when there is no data.
		/// </summary>
		public bool DoCheck()
		{
			
			if(data == null) throw new ArgumentException("Datatable is null!");
			Guid [] itemIds = data.GetItems();
			for(int i=0;i<itemIds.Length;i++)
			{				
				
				FormItem item;
				if(this.ProcessInstance != null)
				{                    
					DataRow [] itemRows = this.ProcessInstance.Process.Form.AllItemsDataTable.Select("ID='"+itemIds[i].ToString()+"'");
					
					if(itemRows.Length <= 0)
					{
						throw new Exception("Can't find the FormItem which ID is '" + itemIds[i].ToString() + "'.");
					}
					item = Kingdee.ERP.HRMS.Form.FormItemFactory.Instance.GetFormItem(itemRows[0],this.ProcessInstance.Process.Form);
				}
				else
				{
					item = Kingdee.ERP.HRMS.Form.FormItemFactory.Instance.GetFormItem(itemIds[i]);
				}
				string inputValue = data.GetString(item);
				checkFormItemValue(item,ref inputValue);
				data.SetValue(item,inputValue);
			}
			return true;
		}

		#endregion
		
		#endregion

		/// <summary>
		/// Required by IPostBackDataHandler; the page does not call it while LoadPostData returns
		/// false.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{

		}
		#endregion

		#region LoadPostData相关函数
		/// <summary>
		/// 当根据id不能正确取得数据项时，从前有的值取。
		/// 取不到时返回空串，以便能正确取出数据。这样会有风险，但能保证程序正确执行。
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="Id"></param>
		/// <returns></returns>
		private string GetExistValue(XmlDocument xmlDoc,Guid Id)
		{					
			// Selects the VALUE child of the ITEM whose id attribute equals Guid.ToString(), which
			// is lowercase with hyphens; the comparison is exact text, so stored ids must use that
			// same form.
			string xpath = "/FORMDATA/ITEM[@id='{0}']/VALUE";
			xpath = String.Format(xpath,Id.ToString());				
			
			XmlNode node = xmlDoc.SelectSingleNode(xpath);
			// A missing item or VALUE node yields an empty string rather than null, so the caller
			// clears that item instead of failing.
			if(node == null)
			{
				return string.Empty;
			}				
			else
			{			
				
				return node.InnerText;
			}                
         
		}

		#endregion

		#region CreateChildControls
		#region 提取数据
		/// <summary>
		/// Picks the form definition. Design mode loads it straight from FormId. Other modes use
		/// the activity instance's process definition, then Process.Form when FormId is set. When
		/// neither source applies it returns null, and CreateChildControls then renders only the
		/// return message.
		/// </summary>
		protected Form.Form GetForm()
		{
			if(Mode == DESIGN_MODE)
			{
				if(FormId != null)
				{

					return FormFactory.Instance.GetForm(new Guid(FormId));
				}				
				else
				{
					return null;
				}				
			}

		
			if(ActivityInstance != null)
			{				
				return ActivityInstance.ProcessInstance.Definition.Form;
			}
			
			if(FormId != null)
			{
				return Process.Form;
			}

			return null;
		}
		#endregion

		#region 设计解释器
		/// <summary>
		/// Clears the child controls and runs the full build again for the current mode.
		/// </summary>
		public void ReCreateChildControls()
		{
			Controls.Clear();
			CreateChildControls();
		}
		/// <summary>
		/// Builds the control tree for the current mode, first queueing functionFrame with each
		/// {ProxyID} replaced by ProxyID. With no form, Design mode renders nothing and other modes
		/// render a bare html/head/body frame holding ReturnMessage. Otherwise it loads the
		/// permission caches, converts each item and, in Edit or Read mode, injects the script
		/// block and sets the body's onload to createToolBar. It clears the workflow.keep.employee
		/// session entry only when a form exists.
		/// </summary>
		protected override void CreateChildControls()
		{
			//首先添加根脚本
			javascriptFunctions.Add(functionFrame.Replace("{ProxyID}", ProxyID ));
			Kingdee.ERP.HRMS.Form.Form form = GetForm();
			if(form == null)
			{

				if(this.Mode != DESIGN_MODE)
				{
					//将返回信息控件添加到空节点上，不能是<span>，必须是体。然后各个节点显示子节点，不然无法显示子节点的错误信息
                    HtmlGenericControl head = new HtmlGenericControl("head");
                    headControl = head;
					HtmlGenericControl body = new HtmlGenericControl("body");
					
                    HtmlGenericControl entireFrame = new HtmlGenericControl("html");

					if(javascriptFunctions.Count>0)
					{
						InsertJavascriptFunction();
					}
                    
					Literal literal = new Literal();
					literal.Text =	ReturnMessage;
                    entireFrame.Controls.Add(head);
					body.Controls.Add(literal);
                    entireFrame.Controls.Add(body);
                    this.Controls.Add(entireFrame);


				}
				return ;
			}


			// The caches are loaded only when one is missing. Design mode loads none, so
			// IsAllowRead and IsAllowEdit there fall back to each item's own check.
			if(Mode != DESIGN_MODE)
			{
				if(htAllowEdit == null || htAllowRead == null)
					FormFactory.Instance.IsAllowEditRead(new Guid(FormId),this.GetActivityId(), out htAllowRead, out htAllowEdit);
			}

			Control child;
            // AfterAddToParent reads control.Parent, so it depends on running after the control
            // has been attached. DesignProcess does the naming, values and read-only state.
            Kingdee.ERP.HRMS.Web.Utils.FormItem2ControlBeforeAddToParentDelegate processItemBeforeAddtoParent = new Kingdee.ERP.HRMS.Web.Utils.FormItem2ControlBeforeAddToParentDelegate(DesignProcess);
            Kingdee.ERP.HRMS.Web.Utils.FormItem2ControlAfterAddToParentDelegate processItemAfterAddtoParent = new Kingdee.ERP.HRMS.Web.Utils.FormItem2ControlAfterAddToParentDelegate(AfterAddToParent);
			HtmlContainerControl bodyControl = null;
			FormItemCollection items;
			// Design mode reads the item list under the "form" key and, when that list has more
			// than one entry, uses the first entry's children instead; other modes use the form's
			// top-level items.
			if(Mode != DESIGN_MODE)
			{
				items = form.Items;
			}
			else
			{
				items = FormFactory.Instance.GetItemList(form,"form");
				if(items.Count>1) items = items[0].Items;
			}

			// Only top-level converted controls are checked, so head and body must be direct items
			// of the form for the script block and the body attributes to be applied.
			foreach(FormItem item in items)
			{
				child = WebFormUtils.Converter(item,processItemBeforeAddtoParent,processItemAfterAddtoParent);			
				HtmlContainerControl conc = child as HtmlContainerControl;
                if (conc != null && conc.TagName.ToLower() == "head")
                {
                    headControl = conc;
                }
				if(conc!=null && conc.TagName.ToLower() == "body")
				{
					bodyControl = conc;
					//去掉body的ViewState
					conc.EnableViewState = false;	
				}
				Controls.Add(child);
			}


			// Design mode gets no script block or toolbar hook. The body class and overflow style
			// are added only when a body item was found.
			if(this.Mode == EDIT_MODE || this.Mode == READ_MODE) 
			{
				if(javascriptFunctions.Count>0)
				{
					InsertJavascriptFunction();
				}
				if(bodyControl !=null)
				{
					// createToolBar is defined in functionFrame. It records initFormData, which
					// the toolbar's New button compares with the current values to detect unsaved
					// changes.
					bodyControl.Attributes.Add("onload","createToolBar()");
					bodyControl.Attributes.Add("class","BodyStyle2");
					bodyControl.Attributes.Add("style","overflow:auto");
			
				}
			}

            //被重置为null最好不要放在Enable editor或Read模式里，有的时候Mode被意外更改就会造成Session为Null的情况，导致下次打开别的单据报错。
            if (System.Web.HttpContext.Current.Session["workflow.keep.employee"] != null)
            {
                System.Web.HttpContext.Current.Session["workflow.keep.employee"] = null;
            }

		}

		/// <summary>
		/// Joins the queued fragments into scriptFrame's {0} slot and appends the literal as the
		/// head's last child. With no head, no script or stylesheet links are emitted at all. Only
		/// scriptFrame is the format pattern; the fragments go in as the argument, so their braces
		/// need no escaping.
		/// </summary>
		private void InsertJavascriptFunction()
		{   

			if(headControl!=null)
			{
				javascript = new Literal();//用Literal发送脚本，不产生值的变化
				javascript.EnableViewState = false;//去掉javascript的ViewState
				string jsfunctionstring = String.Empty;
				for(int i=0;i<javascriptFunctions.Count;i++)
				{
					jsfunctionstring += javascriptFunctions[i].ToString(); 
				}
				javascript.Text = String.Format(scriptFrame,jsfunctionstring);//替换javascriptFunctions中的运行函数
				headControl.Controls.AddAt(headControl.Controls.Count,javascript);
				// A JavaScriptProg value set before the literal existed replaces the //@@@1@@@
				// marker here, ahead of the queued functions.
				if(javaScriptProg!=null)
				{
					//替换javascriptFunctions中的运行函数
					string scriptText = javascript.Text.Replace("//@@@1@@@",javaScriptProg);
					javascript.Text = scriptText;
				}
				
			}
		}

		/// <summary>
		/// True only for an input tag whose type attribute is submit, image or reset. Both key and
		/// value are compared in lower case, so TYPE="Submit" matches too; that is why the keys are
		/// scanned rather than indexed directly.
		/// </summary>
		private bool IsSubmitButton(HtmlContainerControl htmlControl)
		{


			//INPUT必须判断类型
			if(htmlControl.TagName.ToLower() != "input")
				return false;
			IEnumerator itor = htmlControl.Attributes.Keys.GetEnumerator();
			while(itor.MoveNext())
			{
				string key = (string)itor.Current;
				if(key.ToLower() == "type")
				{
					string value = htmlControl.Attributes[key].ToLower();
					if (value == "submit" || value == "image" || value == "reset")
					{     
						return true; 
					}
				}
			}
			return false;

		}
		/// <summary>
		/// Runs for each control before it is attached. For input items it applies the mode rules.
		/// Design mode adds double-click and focus callbacks. Edit mode fills values on the first
		/// load or on a "refresh" postback, adds calendar pickers to date and time boxes, and locks
		/// items the activity may not edit. Read mode fills values on the first load and locks
		/// everything. Returns false only for submit-style inputs while self-submit is off.
		/// </summary>
		private bool DesignProcess(Control control,FormItem item)
		{
			// GetItemName later recovers this name from the last '$' segment of each posted key,
			// so item names must not contain '$'.
			control.ID = item.Name;    
			// Mono renders a radio group's bare name, .NET "MyForm$name"; LoadPostData reads only the latter.
			HtmlInputRadioButton radio = control as HtmlInputRadioButton;
			if (radio != null && Type.GetType("Mono.Runtime") != null) radio.Name = UniqueID + IdSeparator + radio.Name;
            
			if (IsInputControl(item))
			{
				switch (Mode)
				{
					case DESIGN_MODE:
						{

							HtmlControl hc = control as HtmlControl;
							if (hc != null)
							{
								hc.Attributes.Add("ondblclick", "call_doubleclick('" + item.Name + "')");
								hc.Attributes.Add("onfocus", "call_onfocus('" + item.Name + "')");
							}
							break;
						}
					case EDIT_MODE:
						{
							// On other postbacks values are not reset from the data source, so
							// what the user posted stays in the controls; a postback whose
							// __EVENTTARGET is "refresh" reloads them.
							if (Page.IsPostBack != true || Page.Request.Form["__EVENTTARGET"] == "refresh")
							{
								SetValue(control, item);
							}
							HtmlInputText hitc = control as HtmlInputText;
							if (hitc != null)
							{
								if (item.IuputDataType.Value == (int)IuputDataType.Date)
								{

									hitc.Attributes.Add("onfocus", "calendar('date');");
								}
								else if (item.IuputDataType.Value == (int)IuputDataType.Time)
								{
									hitc.Attributes.Add("onfocus", "calendar('time');");

								}
								else if (item.IuputDataType.Value == (int)IuputDataType.DateTime)
								{
									hitc.Attributes.Add("onfocus", "calendar('datetime');");
								}
							}
							// Disable runs after the calendar handler has been added, and it
							// removes onfocus, so a read-only date box opens no calendar.
							if (IsNeedDisable(item))
							{
								Disable(control);
							}
						break;
					}
					case READ_MODE:
					{
						// Read mode fills values only on the first load and then disables the
						// control on every request, postback included.
						if (Page.IsPostBack != true)
						{
							SetValue(control, item);
						}
						Disable(control);

						break;
					}
				}
			}

            // Styling is applied in every mode, whether or not the item is an input.
            AddCssStyle(control, item);

            if (!IsAllowSelfSubmit)
            {
                HtmlContainerControl hc = control as HtmlContainerControl;
                if (hc != null && IsSubmitButton(hc))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

			return true;
		}

        /// <summary>
        /// 添加样式
        /// </summary>
        /// <param name="control"></param>
        /// <param name="item"></param>
        private void AddCssStyle(Control control, FormItem item)
        {
            // Text boxes get the kdformtext class and text areas get TextArea; other control types
            // keep whatever class the form design gave them.
            if (control is HtmlInputText)
            {
                HtmlInputText hitc = control as HtmlInputText;
                if (hitc != null)
                {
                    //文本框
                    hitc.Attributes.Add("class", "kdformtext");
                }

            }
            else if (control is HtmlTextArea)
            {
                HtmlTextArea hta = control as HtmlTextArea;
                if (hta != null)
                {
                    //文本域
                    hta.Attributes.Add("class", "TextArea");
                }
            }
        }

		#region Process using class methods.
		/// <summary>
		/// Runs after attachment for input items in Edit or Read mode. ProcessTreeRef wires any
		/// tree picker first. For system-reference items it then fetches the control at its saved
		/// index in the parent instead of reusing the reference, so a control swapped in at that
		/// position is the one handed to the item's ISystemDataRef.
		/// </summary>
		private bool AfterAddToParent(Control control,FormItem item)
		{
			if(IsInputControl(item))
			{
				if(Mode == EDIT_MODE || Mode == READ_MODE)
				{
					Control parentControl = control.Parent;					
					int index = parentControl.Controls.IndexOf(control);
					ProcessTreeRef(control,item);
					if(item.ValueSource.IsSystemRef())
					{						
						ISystemDataRef sdr = SystemDataRefManager.Instance[item.SystemRefType];						
						control = parentControl.Controls[index];
                        control.Page = this.Page;
						// The last argument asks the reference processor to disable the control
						// when the activity may not edit the item; RefreshBill sends null data
						// instead of dataSource.
						sdr.ProcessControl(control,item,RefreshBill?null:this.dataSource,IsNeedDisable(item));
					}
				}
			}
			return true;
		}
		#endregion

		#endregion

		#region SetControlValue
 		/// <summary>
		/// 一般情况下只需对Edit模式下的控件进行 设置，至于其它的，外部处理。
		/// 在本基础上，将editor所对应的控件内，不需要设置值。
		/// </summary>
		/// <param name="item"></param>
		private bool IsNeedDisable(FormItem item)
		{
			return !IsAllowEdit(item);
		}
		/// <summary>
		/// The cached answer from htAllowRead wins. Items missing from the cache ask the item
		/// itself for the current activity id, which may first resolve ActivityDefID from the start
		/// activity.
		/// </summary>
		private bool IsAllowRead(FormItem item)
		{
			if(htAllowRead != null && htAllowRead.ContainsKey(item.Id.ToString()))
				return (bool)htAllowRead[item.Id.ToString()];
			else
				return item.IsAllowRead(this.GetActivityId());
		}
		/// <summary>
		/// Same lookup order as IsAllowRead, using the edit cache; IsNeedDisable and the null check
		/// in checkFormItemValue both depend on it.
		/// </summary>
		private bool IsAllowEdit(FormItem item)
		{
            if (htAllowEdit != null && htAllowEdit.ContainsKey(item.Id.ToString()))
                return (bool)htAllowEdit[item.Id.ToString()];
            else
                return item.IsAllowEdit(this.GetActivityId());
		}
		/// <summary>
		/// 主要用于当搞节点时，取正确的Table表对应的字段。
		/// </summary>
		/// <returns></returns>
		private Guid GetActivityId()
		{
			// Uses the stored ActivityDefID when present. Otherwise it stores the process's start
			// activity id in ViewState, so later calls and postbacks reuse it; that path needs
			// Process to be available.
			if(ActivityDefID != null)
			{
				return new Guid(ActivityDefID);
			} 
			else
			{
				ActivityDefID = Process.StartActivity.Id;
				
				return new Guid(ActivityDefID);
			}
			
		}

 		/// <summary>
 		/// Adds a data-tree picker to items whose value comes from an activity participant, or
 		/// whose input mode is fingerprint id; items with InputMode None are skipped first. The
 		/// picker comes from SystemDataTreeManager by InputMode, or is an ExtendDataList for
 		/// fingerprint ids. It receives this control's rights and context, and may return a script
 		/// body that is queued for the client script block.
 		/// </summary>
 		private void ProcessTreeRef(Control control,FormItem item)
		{
            //处理数据源引用
            if (item.InputMode == (int) InputMode.None)
            {
                return;
            }
            if (item.ValueSource.IsActivityParticipant() || item.InputMode == (int)InputMode.FingerPrintID)
			{
				if(Mode == EDIT_MODE || Mode == READ_MODE)
				{
					ISystemDataTree sdt;
                    if (item.InputMode != (int)InputMode.FingerPrintID)
                    {
                        sdt = SystemDataTreeManager.Instance[item.InputMode];
                    }
                    else
                    {
                        sdt = new ExtendDataList();
                    }
                    sdt.RightCode = this.RightCode;//用于解决表单FormBuilder.cs中处理权限时使用表视图权限ID(PermissionID)而非权限代码(NumberCode)的问题
                    sdt.IsStarter = this.IsStarter;                   
                    sdt.PositionID = this.PositionID;
					sdt.EmpID = this.EmpID;
                    sdt.ProcessID = this.ProcessID;
					// Data passed in: null when RefreshBill is set. Otherwise dataSource, or,
					// without a data source, the instance's process data when an instance id
					// exists, else null. The control is editable only outside Read mode and only
					// when the activity may edit the item.
					sdt.ProcessControl(control,item,RefreshBill?null:this.dataSource == null? ProcessInstanceID!=Guid.Empty?(ProcessFormData)ProcessInstance.ProcessData:null  : this.dataSource,!(Mode == READ_MODE) && this.IsAllowEdit(item));
					
					if(Mode == READ_MODE)
					{
						Disable(control);
					}						

					// The fragment is queued before CreateChildControls calls
					// InsertJavascriptFunction, so it lands in the same script block as
					// functionFrame.
					string scriptFunction = sdt.GetJavaScriptBody(string.Empty);
					if(scriptFunction != null)
					{
						this.javascriptFunctions.Add(scriptFunction);
					}
				}
			}
		}
		/// <summary>
		/// Text boxes and text areas become readonly rather than disabled, so browsers still post
		/// their values, and they lose onfocus so no calendar opens. Other HTML controls are
		/// disabled outright, and non-HTML controls are left alone.
		/// </summary>
		private void Disable(Control control)
		{
			if(control == null) return;
			if(control is HtmlInputText ||control is HtmlTextArea)						
			{
				((HtmlControl)control).Attributes.Add("readonly","readonly");
				((HtmlControl)control).Attributes.Remove("onfocus");
			}
			else if(control is HtmlControl)
			{
				((HtmlControl)control).Disabled = true;
			}
		}
		/// <summary>
		/// 应该从data中取值，这样能取得前一个节点的值，可能主要用于表单样图中由数据库中字段得到的值。
		/// 当前活动可以从其它节点输入，也可以自己输入。
		/// 
		///		datasource not null,   输入值。
		///		
		///		datasource null
		///			|
		///			----data null
		/// </summary>
        /// <param name="item"></param>
		/// <returns></returns>
		private string GetInputValue(FormItem item)
		{
			// Returns the stored text only for readable input items whose value source is an
			// activity participant, and only when a data source was supplied; every other case
			// yields an empty string.
			if(!item.IsInputControl())
			{
				return string.Empty;
			}  
			if(item.ValueSource.IsActivityParticipant())
			{	
				if(IsAllowRead(item) && this.dataSource != null)
				{
					return this.dataSource.GetString(item);
				}
				else
				{
					return string.Empty;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// datasource is null
		/// </summary>
        /// <param name="item"></param>
		/// <returns></returns>
        private bool HasInputValue(FormItem item)
		{
			// False without a data source; otherwise the data source decides.
			if(this.dataSource == null)
			{
				return false;
			}
			return this.dataSource.HasInputValue(item);			
		}

        /// <summary>
        /// Dispatches on the item's type and leaves other types untouched. The casts assume the
        /// converter produced the matching control type and throw if it did not.
        /// </summary>
        protected void SetValue(Control control, FormItem item)
        {
            switch ((FormItemType)item.FormItemType)
            {
                case FormItemType.InputText:
                    ((System.Web.UI.HtmlControls.HtmlInputControl)control).Value = GetInputValue(item);
                    break;
                case FormItemType.TextArea:
                    ((HtmlTextArea)control).Value = GetInputValue(item);
                    break;
                case FormItemType.Radio:
                    //单选按钮
                    SetRadioValue(control, item);
                    break;
                case FormItemType.CheckBox:
                    //复选框
                    SetCheckBoxValue(control, item);
                    break;
                case FormItemType.Select:
                    //下拉列表
                    SetSelectValue(control, item);
                    break;

            }
        }
 
		/// <summary>
		/// Treats the stored value as a comma-separated list and selects each option whose value
		/// appears exactly. For example, "2,5" selects options 2 and 5 and clears the rest, while
		/// "2, 5" would not match 5 because of the space. An empty value clears every selection.
		/// </summary>
		protected void SetSelectValue(Control control, FormItem item)
		{
			HtmlSelect HsSelect = (HtmlSelect)control;
			string inputValue = GetInputValue(item);
			if(inputValue==null || inputValue == string.Empty)
			{
				for(int i = 0 ; i <= HsSelect.Items.Count - 1 ; i++)
				{
					HsSelect.Items[i].Selected = false;
				}
				return;
			}

			string[] values = inputValue.Split(new Char[]{','});

			for(int i = 0 ; i <= HsSelect.Items.Count - 1 ; i++)
			{
				bool selected;
				if(Array.IndexOf(values,HsSelect.Items[i].Value) == -1)
				{
					selected = false;
				}
				else
				{
					selected = true;
				}
				HsSelect.Items[i].Selected = selected;
			}
		}
		/// <summary>
		/// Radio buttons share an InputName group, and the first item in the group with a stored
		/// value supplies the group's value. This button is checked only when its own InputValue
		/// equals that value and the item is readable. For example, a group value of "B" checks
		/// only the button whose InputValue is "B". The item must be a Form.Html.HtmlInputControl
		/// or the cast throws.
		/// </summary>
		protected void SetRadioValue(Control control, FormItem item)
		{
			string inputValue = string.Empty;
			//取得当前控件设计值
			Form.Html.HtmlInputControl currentCtrl = (Form.Html.HtmlInputControl)item;
			//取得Input控件组数据
			FormItemCollection items = HtmlInputControlFactory.Instance.GetInputControlGroup(currentCtrl.InputName);

			foreach(FormItem i in items)
			{
				if(HasInputValue(i))
				{
					//取得输入控件的值。
					inputValue = GetInputValue(i);
					break;
				}
			}

            //如果正在被选中并且允许被读取，才选中。
            ((HtmlInputRadioButton)control).Checked = IsAllowRead(item) && (currentCtrl.InputValue == inputValue);
		}

 
		/// <summary>
		/// Like the radio case, this reads the first stored value in the group, but splits it on
		/// commas so several boxes can be checked: "A,C" checks the boxes whose InputValue is A or
		/// C. Items the activity may not read stay unchecked.
		/// </summary>
		protected void SetCheckBoxValue(Control control, FormItem item)
		{

			string inputValue = string.Empty;
			Form.Html.HtmlInputControl currentCtrl = (Form.Html.HtmlInputControl)item;
			//取得Input控件组数据
			FormItemCollection items = HtmlInputControlFactory.Instance.GetInputControlGroup(currentCtrl.InputName);

			foreach(FormItem i in items)
			{
				if(this.HasInputValue(i))
				{
					//取得输入控件的值。
					inputValue = GetInputValue(i);
					break;
				}
			}
		
			HtmlInputCheckBox input = (HtmlInputCheckBox)control;
			if(IsAllowRead(item))
			{
				string[] values = inputValue.Split(new Char[]{','});
				input.Checked = (Array.IndexOf(values,currentCtrl.InputValue) == -1)?false:true;
			}
			else
			{
				input.Checked = false;
			}
		}

		#endregion
		#endregion

		 protected bool IsInputControl(FormItem item)
		{
			return item.IsInputControl();
		}
		/// <summary>
		/// Registering makes the page call LoadPostData on each postback even though no posted
		/// field is named exactly after this control's UniqueID.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			Page.RegisterRequiresPostBack(this);
		}
        /// <summary>
        /// True when _hd_id appears anywhere in the key, not only at its end.
        /// </summary>
        private bool IsHiddenValue(string postDataName)
        {
            return postDataName.LastIndexOf("_hd_id") >= 0;
        }
        /// <summary>
        /// Takes the text after the last '$' and strips a trailing _hd_id; for example,
        /// "FormBuilder1$Dept_hd_id" gives "Dept" and "FormBuilder1$Dept" gives "Dept" as well, so
        /// both halves of a reference map to one item.
        /// </summary>
        private string GetItemName(string postDataName)
        {

            string[] postDataNames = postDataName.Split(new Char[] { '$' });
            string name = postDataNames[postDataNames.Length - 1];
            if (name.LastIndexOf("_hd_id") >= 0)
            {
                return name.Substring(0, name.Length - "_hd_id".Length);
            }
            else
            {
                return name;
            }
        }

		#region 脚本常量
        /// <summary>
        /// Client functions shared by every built form. toolbar_onitemclick turns toolbar items
        /// into __doPostBack events such as save, agreeTo and terminate. The viewer functions read
        /// the first or, in some, the last form element whose item_type is employee or position.
        /// The chooser functions post the picked activity or participant back. Localised texts are
        /// filled in once, when the type is initialised, while {ProxyID} is replaced on each build.
        /// initFormData, focusOn and dialogboxUrl are declared in scriptFrame.
        /// </summary>
        private static string functionFrame =
            #region 脚本函数
            @"
		//修改属性－改变状态（BUTTON）
		function setAtt_status2(id,value)
		{
			var toolbar =  parent.parent.toolbar ;
			var counter = toolbar.numItems;
			for( i =0;i< counter;i++)
			{
				var toolItem = toolbar.getItem(i);
				if(toolItem !=null && toolItem.getAttribute('ID')== id)
				{
					toolItem.setAttribute('disabled', value);
				}
			}
		}		

		//获取当前表单数据
		function currentFormData()
		{
			var currentFormDataString = '';
			var elements = document.forms[0].elements;
			for(var i = 0; i< elements.length; i++)
			{					
				currentFormDataString += elements.item(i).value;				             
			}
			return currentFormDataString;
		}

		function createToolBar()
		{
			//初始化时的表单数据
			initFormData = currentFormData();
			if(focusOn!=undefined)
			{
					if(document.forms[0].elements[focusOn]!=null)
					document.forms[0].elements[focusOn].focus();
			}

			if(typeof(parent.parent) != 'undefined' && typeof(parent.parent.createFormToolBar) == 'function')
			{
				parent.parent.createFormToolBar();
			}
		}
		function toolbar_onitemclick(eventnodeid)
		{	
			switch(eventnodeid)
			{
				case 'AgreeTo':
					setAtt_status2('AgreeTo',true);
					__doPostBack('agreeTo','');
					break;
					
				case 'Terminate':	
					__doPostBack('terminate','');
					break;
				case 'Restart':	
					__doPostBack('restart','');
					break;
				case 'Save':	
					var temp=document.getElementsByTagName('select');
                    for(var i=0;i<temp.length;i++)
                    {
                    	temp[i].disabled=false;
                    }
					__doPostBack('save','');
					break;
                //关闭按钮行为统一在WorkflowForm.aspx处理，此处代码屏蔽
				//case 'Close':
				//	parent.f_CloseWindow();
				//	break;
				case 'ShowProcessInsStatus':
					parent.f_ShowProcessInsStatus();
					break;
                case 'showPositionEmployeeSuitInfo':
					showPositionEmployeeSuitInfo();
					break;
				case 'showEmployeeResumeInfo':
					showEmployeeResumeInfo();
					break;
				case 'showEmployeeSchoolInfo':
					showEmployeeSchoolInfo();
					break;
				case 'showEmployeePerformanceInfo':
					showEmployeePerformanceInfo();
					break;
				case 'showEmployeeTrainningLogInfo':
					showEmployeeTrainningLogInfo();
					break;
				case 'showEmployeeLeaveInfo':
					showEmployeeLeaveInfo();
					break;
				case 'showEmployeeInfo':
					showEmployeeInfo();
					break;
				case 'showApplicantInfo':
					f_showApplicantInfo();
					break;
				case 'showPositionInfo':
					f_showPositionInfo();
					break;
				case 'Cancel':
					history.back();
					break;
                case 'showCommunicationRecordsCard':
					showCommunicationRecordsCard();
					break;
				case 'New':
					//点击新建按钮时的表单数据与初始化的表单数据进行比较，如果不一样，则提示用户是否保存
					var endFormData = currentFormData();
					if(endFormData != initFormData)
					{
						var info = new Object();
						info.title = '" + HRResource.GetJSResource("新建工作流表单", "009004025441") + @"'; 
						info.retvalue = '';
						info.msg = '" + HRResource.GetJSResource("您确认需要新建表单并保存原表单数据吗？", "009004025442") + @" ';
						info.advanced = '';
	
						var ret = KDMsgBox('../Public/','question',info);
						if(ret == 'ok!')
						{
							var temp=document.getElementsByTagName('select');
		                    for(var i=0;i<temp.length;i++)
		                    {
		                    	temp[i].disabled=false;
		                    }
							__doPostBack('save', '');
							parent.parent.f_CreateWfForm();
						}
					}
					else
					{
						parent.parent.f_CreateWfForm();
					}
					break;				
			}
		}

        function showCommunicationRecordsCard()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			var isModify = parent.parent.isModify;
			for( i=0;i< elements.length;i++)
			{
                if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
				}               
			}

            if(employeeid != '')
			{				
				var url = 'OutOfPositionManage/CommunicationRecordsCardList.aspx?IsFromWorkFlow=true&DisplayAll=true&EmployeeID='+employeeid + '&isModify='+ isModify + '&ProxyID={ProxyID}';	
                var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("辞退、离职、离退休面谈记录", "009004025434") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }
		
		function showEmployeeInfo()
		{
			var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{				
				var url = 'report/EmpBaseInfo.aspx?emid='+employeeid;	
                var feature = 'dialogWidth:800px;dialogHeight:550px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("职员详细信息", "009004025435") + @"';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
		}

        function showPositionEmployeeSuitInfo()
        {
            var positionid ='';
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='position')
				{
					positionid = elements.item(i).value;
				}
                if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
				}               
			}

            if(positionid != '' && employeeid != '')
			{				
				var url = 'HumanManage/EmployeeCompetencySuit.aspx?PositionID='+positionid+'&EmployeeIDs='+employeeid;	
                var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("人职匹配信息", "009004025428") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

		function showEmployeeResumeInfo()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{		
				if (!CheckTableViewRight('48b7de06-6a19-4496-a089-94a067775b4d'))
				{
					alert('" + HRResource.GetJSResource("对不起，你没有职员简历表的查看权限！", "009004025436") + @"');
					return;
				}		
				var url = 'HumanManage/ShowEmployeeViewer.aspx?TableID=48b7de06-6a19-4496-a089-94a067775b4d&IsFromEmpBaseInfo=True&DisplayCheckBox=False&EmployeeID='+employeeid + '&ProxyID={ProxyID}';
                var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("简历信息", "009004025429") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

		function showEmployeeSchoolInfo()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{				
				//首先检查是否查看对应表的权限
				if (!CheckTableViewRight('1317cf83-6500-437c-a547-85204dcdaad6'))
				{
					alert('" + HRResource.GetJSResource("对不起，你没有职员学历学位表的查看权限！", "009004025437") + @"');
					return;
				}		
				var url = 'HumanManage/ShowEmployeeViewer.aspx?TableID=1317cf83-6500-437c-a547-85204dcdaad6&IsFromEmpBaseInfo=True&DisplayCheckBox=False&EmployeeID='+employeeid + '&ProxyID={ProxyID}';
				var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("学历信息", "009004025430") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

		function CheckTableViewRight(tableID)
		{
			var url = '../workflow/ClientGetData.aspx?source=checktableviewright&tableID=' + tableID + '&ProxyID={ProxyID}';
			ret = PostDataText(url,'');
			return ret!='0';

		}

		function showEmployeePerformanceInfo()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee'&&elements.item(i).IsKeyData=='true')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{			
				//首先检查是否查看对应表的权限
				if (!CheckTableViewRight('DD3538C6-2895-4589-BD80-004000E1AB6D'))
				{
					alert('" + HRResource.GetJSResource("对不起，你没有职员绩效评估历史表的查看权限！", "009004025438") + @"');
					return;
				}	
				var url = 'Appraisal/EmployeeEvaluationHistory.aspx?EmployeeID='+employeeid;	
				var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("绩效考核信息", "009004025431") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

		function showEmployeeTrainningLogInfo()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee'&&elements.item(i).IsKeyData=='true')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{				
				var url = 'TRManage/EmpTrainingLogList.aspx?source=customBill&EmployeeID='+employeeid;	
				var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("培训记录信息", "009004025432") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

		function showEmployeeLeaveInfo()
        {
            var employeeid ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee')
				{
					employeeid = elements.item(i).value;
					break;
				}               
			}

            if(employeeid != '')
			{				
				var url = 'Attendance/VocationSetForPerson.aspx?EM_ID='+employeeid;	
				var feature = 'dialogWidth:700px;dialogHeight:600px;center:yes;help:no;resizable:yes;status:no;scroll:no';
                var title = '" + HRResource.GetJSResource("假期信息", "009004025433") + @" ';

                showDialogBoxReturnArg(dialogboxUrl, url, title, feature);			 					
            }
        }

        function f_showNextActivity(processId,processInstId,openFromFlag)
        {
            var feature = 'dialogWidth:780px;dialogHeight:560px;center:yes;help:no;resizable:yes;status:no;scroll:no';
			var url = 'workflow/ChooseNextActivity.aspx?processId=' + processId + '&processInstId=' + processInstId + '&openFromFlag=' + openFromFlag;
			var title = '" + HRResource.GetJSResource("选择处理节点(加载数据时，请勿关闭此页面)", "009019052547") + @" ';
			var retObject = showDialogBox(dialogboxUrl,url, title, feature);
			if(retObject.type == 0)//取消
			{
				__doPostBack('cancelstartprocess','');
			}
			else
			{
				__doPostBack('startprocesscommit',retObject.value.xml);
			}
        }

        function f_showNextActivityByReStart(processId,processInstId,openFromFlag,bizobjId,objName,assignmentId,operation)
        {
            var feature = 'dialogWidth:780px;dialogHeight:560px;center:yes;help:no;resizable:yes;status:no;scroll:no';
			var url = 'workflow/ChooseNextActivity.aspx?processId=' + processId + '&processInstId=' + processInstId + '&openFromFlag=' + openFromFlag+ '&bizObjId=' + bizobjId + '&bizObjName=' + objName + '&assignmentId=' + assignmentId + '&operation=' + operation;
			var title = '" + HRResource.GetJSResource("选择处理节点(加载数据时，请勿关闭此页面)", "009019052547") + @" ';
			var retObject = showDialogBox(dialogboxUrl,url, title, feature);
			if(retObject.type == 0)//取消
			{
				__doPostBack('cancelrestartprocess','');
			}
			else
			{
				__doPostBack('restartprocesscommit',retObject.value.xml);
			}
        }

        function f_showNextActivityParticipant(processId,processInstId,openFromFlag)
        {
            var feature = 'dialogWidth:780px;dialogHeight:560px;center:yes;help:no;resizable:yes;status:no;scroll:no';
			var url = 'workflow/ChooseActivityParticipantList.aspx?processId=' + processId + '&processInstId=' + processInstId + '&openFromFlag=' + openFromFlag;
			var title = '" + HRResource.GetJSResource("选择节点处理人(加载数据时，请勿关闭此页面)", "009019052548") + @" ';
			var retObject = showDialogBox(dialogboxUrl,url, title, feature);
			if(retObject.type == 0)//取消
			{
				__doPostBack('cancelstartprocess','');
			}
			else
			{
				__doPostBack('startprocesscommit',retObject.value.xml);
			}
        }

         function f_showNextActivityParticipantByReStart(processId,processInstId,openFromFlag,bizobjId,objName,assignmentId,operation)
        {
            var feature = 'dialogWidth:780px;dialogHeight:560px;center:yes;help:no;resizable:yes;status:no;scroll:no';
			var url = 'workflow/ChooseActivityParticipantList.aspx?processId=' + processId + '&processInstId=' + processInstId + '&openFromFlag=' + openFromFlag + '&bizObjId=' + bizobjId + '&bizObjName=' + objName + '&assignmentId=' + assignmentId + '&operation=' + operation;
			var title = '" + HRResource.GetJSResource("选择节点处理人(加载数据时，请勿关闭此页面)", "009019052548") + @" ';
			var retObject = showDialogBox(dialogboxUrl,url, title, feature);
			if(retObject.type == 0)//取消
			{
				__doPostBack('cancelrestartprocess','');
			}
			else
			{
				__doPostBack('restartprocesscommit',retObject.value.xml);
			}
        }

		function f_showApplicantInfo()
		{
			var interviewID ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='employee'&&elements.item(i).IsKeyData=='true')
				{
					interviewID = elements.item(i).value;
					break;
				}               
			}
            if(interviewID != '')
			{
				var url = '../RCManage/ClientGetData.aspx?source=FindApplicantByInterview&interviewID='+interviewID;
				var appInfo = PostDataText(url,'');
				if(appInfo.length==0)
				{
					return;
				}
				var info=appInfo.split('|');
				var appID = info[0];
				var persontype = info[1];
				
				if(persontype=='0')
				{
					if(appID!='')
					{ 
                        var url = '../RCManage/ApplicantInfo.aspx?ApplicantID=' + appID;
						var feature = 'dialogheight:600px;dialogwidth:715px;status:no;toolbar:no;menubar:yes;location:no; scrollbars:yes;resizable:1';
						
						window.showModalDialog(url, null, feature);
					}
				}				
				else if(persontype=='1')
				{
				    if(appID!='')
				    {
						var rtnValue, url, title, feature;
						var url = 'Report/EmpBaseInfo.aspx?emid=' + appID;

						var feature = 'dialogWidth:630px;dialogHeight:520px;center:no;help:no;resizable:yes;status:no;scroll:no';

						showDialogBox(dialogboxUrl, url, title, feature);
					}
				}
			}				
		}

		function f_showPositionInfo()
		{
			var positionID ='';
            var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{
				if(elements.item(i).item_type=='position')
				{
					positionID = elements.item(i).value;
					break;
				}               
			}

			if(positionID!= '')
			{			
				var rtnValue, url, title, feature;
				url = 'OrganizationalManage/PositionDescriptionSetting.aspx?pdid='+positionID;
				feature = 'dialogWidth:600px;dialogHeight:500px;center:yes;help:no;resizable:yes;status:no;scroll:no';
				title = '" + HRResource.GetResource("职位说明书", "009004054352") + @"';
				showDialogBox(dialogboxUrl, url, title, feature);							
			}
		}
        function saveInSilence()
        {
            __doPostBack('saveInSilence','');
        }

" + 
            #endregion
            "";

        private static string scriptFrame =
            #region 脚本常量
@"<link rel=""stylesheet"" href=""../css/normal.css"" type=""text/css""><link href=""../css/classLibrary.css"" rel=""stylesheet"" type=""text/css""><LINK href=""../css/DatePicker.css"" type=""text/css"" rel=""stylesheet""><SCRIPT language=""javascript"" src=""../js/public.js""> </SCRIPT>
<script language=""javascript"" src=""../ScriptLibrary/public_v92.js""></script>
<script language=""javascript"" src=""../js/public.js""></script>
<script language=""javascript"" src=""../js/DateTimeCalendar.js""></script>
<script LANGUAGE=""javascript"">
<!--
var focusOn,dialogboxUrl = ""../DialogBox.aspx"";	

var alreadySubmit = false;	

var initFormData;	
//@@@1@@@{0}

//-->
</script>";
            #endregion
        #endregion

        /// <summary>
        /// ValidateException 把错误的异常结合为一个异常
        /// </summary>
        /// <param name="message">Message组合</param>
        /// <param name="source">Source组合</param>
        /// <returns>ArgumentException</returns>
        private ArgumentException GetException(string message, string source)
        {
            // Carries the offending item's name in Source, alongside the localised message.
            ArgumentException ae = new ArgumentException(message);
            ae.Source = source;
            return ae;
        }

		#region Validation
		/// <summary>
		/// An empty or null value passes when the item allows null, or when the item is not an
		/// editable participant-sourced field; otherwise it throws. A non-empty value is parsed by
		/// its data type, and a failed parse throws GetException with a localised message. String
		/// types and any unrecognised type pass. The value is never changed, so DoCheck writes back
		/// exactly what it read.
		/// </summary>
		private bool checkFormItemValue(FormItem item,ref string inputValue)
		{
			if(inputValue == null || inputValue == string.Empty) 
			{
				if(item.AllowNull) return true;
				if(item.ValueSource.IsActivityParticipant() && IsAllowEdit(item))
				{					
						throw GetException(HRResource.GetResource(" 某输入数据(关闭窗口后见光标定位处)不能为空!","009004025423"),item.Name);					
				}
				else
				{
					return true;
				}
			}
			if(item.IuputDataType.IsString()) return true;
			else if(item.IuputDataType.IsNumber())
			{
				try
				{
					// Parsed under the current culture, so "12.5" passes and "12a" throws;
					// exponent forms such as "1e3" also pass.
					float.Parse(inputValue);
					return true;
				}
				catch
				{
					throw GetException(HRResource.GetResource(" 某输入数据(关闭窗口后见光标定位处) ","009004025422") + "\\n" + HRResource.GetResource("必须是数字!","009004025424"),item.Name);
				}
			}
			else if(item.IuputDataType.IsDate())
			{
				try
				{
					// ToShortTimeString only formats the parsed value, so the parse itself is the
					// check: "2001-04-10" passes and "2001-13-40" throws.
					DateTime dt = DateTime.Parse(inputValue);
					dt.ToShortTimeString();
					return true;
				}
				catch
				{
					throw GetException(HRResource.GetResource(" 某输入数据(关闭窗口后见光标定位处) ","009004025422") + "\\n" + HRResource.GetResource("必须是日期!","009004025425"),item.Name);
				}
			}
		 	else if(item.IuputDataType.IsTime())
			{
				try
				{
					// A bare time such as "15:51" parses with today's date. The date, time and
					// date-time branches all rely on DateTime.Parse, so they accept the same
					// inputs and differ only in their messages.
					DateTime dt = DateTime.Parse(inputValue);
					dt.ToShortTimeString();
					return true;
				}
				catch
				{
					throw GetException(HRResource.GetResource(" 某输入数据(关闭窗口后见光标定位处) ","009004025422") + "\\n" + HRResource.GetResource("必须是时间格式!","009004052699"),item.Name);
				}
			}
			else if(item.IuputDataType.IsDateTime())
			{
				try
				{
					DateTime dt = DateTime.Parse(inputValue);
					dt.ToShortTimeString();
					return true;
				}
				catch
				{
					throw GetException(HRResource.GetResource(" 某输入数据(关闭窗口后见光标定位处) ","009004025422") + "\\n" + HRResource.GetResource("必须是日期+时间.格式:2001-04-10 15:51 !","009004025427"),item.Name);
				}
			}
			else
			{
				return true;
			}
		}
		#endregion
		#region IPostBackEventHandler 成员

		/// <summary>
		/// Required by IPostBackEventHandler; a postback aimed at this control does nothing here.
		/// </summary>
		public void RaisePostBackEvent(String eventArgument)
		{
		}

		#endregion

    }
}
