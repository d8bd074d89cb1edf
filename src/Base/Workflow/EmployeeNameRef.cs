/*
 * Puts the name and ID of the employee who owns the workflow's root user into a form's text input
 * and a generated hidden input. GetRefData resolves and caches that employee, and GetRefDataName
 * returns its name. PutData writes the ID and name into the controls and also stores the ID under
 * the session key WorkflowEmployeeID. ProcessControl handles system-reference items only: it
 * builds the hidden input, chooses whether the value comes from stored form data or from the
 * reference, and appends the hidden input to the control's parent.
 */
using System;

using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;

using  Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
   /// <summary>
    /// 员工名称
    /// </summary>
   public class EmployeeNameRef : DefaultDataRef
   {
       private static readonly int INDEX = 1;

       /// <summary>
       /// Filled by the first GetRefData call that finds a root user. It stays null while none is
       /// found, so the lookup is retried on the next call.
       /// </summary>
       private Employee employee;

       /// <summary>
       /// 构造函数
       /// </summary>
       public EmployeeNameRef()
       {

       }
       #region 重载方法、属性
       /// <summary>
       /// 功能名称
       /// </summary>
       public override string Name
       {
           get { return "员工的名称"; }
       }

       /// <summary>
       /// 功能繁体名称
       /// </summary>
       public override string Name_CHT
       {
           get { return "員工的名稱"; }
       }

       /// <summary>
       /// 功能英文名称
       /// </summary>
       public override string Name_EN
       {
           get { return "Emp. Name"; }
       }

       /// <summary>
       /// 全新对象
       /// </summary>
       public override ISystemDataRef NewInstance
       {
           get { return new EmployeeNameRef(); }
       }

       /// <summary>
       /// 获取对象值
       /// </summary>
       /// <param name="item"></param>
       /// <param name="data"></param>
       /// <returns></returns>
       public override object GetRefData(FormItem item, ProcessFormData data)
       {
           if (employee == null)
           {
               object rootUser = this.GetRefRootObject(item, data);
               if (rootUser != null)
               {
                   employee = ((User)rootUser).Owner;
               }
               else
               {
                   employee = null;
               }
           }

           return employee;
       }

       /// <summary>
       /// 获取对象名称
       /// </summary>
       /// <param name="item"></param>
       /// <param name="data"></param>
       /// <returns></returns>
       public override string GetRefDataName(FormItem item, ProcessFormData data)
       {
           Employee employee = (Employee)GetRefData(item, data);
           if (employee != null)
           {
               return employee.Name;
           }
           return null;
       }

       /// <summary>
       /// BillDataRef序号
       /// </summary>
       public override int Index
       {
           get { return INDEX; }
       }

       /// <summary>
       /// 为控件放置数据
       /// 系统引用时,将流程序员的选择的员工ID和员工名称保存到session变量中,供员工方跳转时使用。
       /// </summary>
       /// <param name="item"></param>
       /// <param name="data"></param>
       /// <param name="htmlControl"></param>
       /// <param name="hiddenId"></param>
       protected override void PutData(FormItem item, ProcessFormData data, System.Web.UI.Control htmlControl, System.Web.UI.HtmlControls.HtmlInputHidden hiddenId)
       {
           // The employee is dereferenced directly. Within this class, PutData is reached only
           // after GetRefData has returned non-null.
           Employee employee = (Employee)GetRefData(item, data);
           #region 员工方流程
           // Stored per user session, so pages opened later in the employee-side flow can read the
           // selected employee's ID.
           HttpContext.Current.Session["WorkflowEmployeeID"] = employee.ID.ToString();//员工方流程，流程发起页ID
           #endregion
           hiddenId.Value = employee.ID.ToString();
           ((HtmlInputControl)htmlControl).Value = employee.Name;
       }

       /// <summary>
       /// 处理控件
       /// </summary>
       /// <param name="control"></param>
       /// <param name="item"></param>
       /// <param name="data"></param>
       /// <param name="readOnly"></param>
       public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool readOnly)
       {
           // Items whose value source is not a system reference are left unchanged, and no hidden
           // input is added for them.
           if (item.ValueSource.IsSystemRef())//如果是系统引用则
           {
               HtmlInputControl htmlControl = control as HtmlInputControl;
               if (htmlControl != null)
               {
                   if (readOnly)
                   {
                       htmlControl.Attributes.Add("readonly", "readonly");
                   }
                   #region 加隐含域
                   HtmlInputHidden id = null;
                   id = new HtmlInputHidden();
                   // The _hd_id suffix pairs the hidden input with its visible control by ID.
                   id.ID = control.ID + "_hd_id";
                   id.Attributes.Add("item_type", "employee");
                   // IsKeyData is always written, as "true" or "false", and is never omitted.
                   if (item.IsKeyData)
                   {
                       id.Attributes.Add("IsKeyData", "true");
                   }
                   else
                   {
                       id.Attributes.Add("IsKeyData", "false");
                   }
                   #endregion
                   #region 赋值
                   // The branches are tried in order, and only the first match fills values.
                   // Mode=read in the query string takes precedence over a set SystemRefObject,
                   // which takes precedence over a missing or finished process instance, which
                   // takes precedence over stored input.
                   if (GetQueryString(control, "Mode") != null && GetQueryString(control, "Mode") == "read")//即员工补充申请流程查看页显示，则
                   {
                       htmlControl.Value = data.GetString(item);
                       if (IsNeedHidden)
                       {
                           id.Value = data.GetID(item).ToString();
                       }
                   }
                   else if (item.SystemRefObject != Guid.Empty)
                   {
                       if (GetRefData(item, data) != null)//需要引用对象且不为Empty
                       {
                           PutData(item, data, htmlControl, id);
                       }
                   }
                   else if (data == null || data.ProcessInstance == null || data.ProcessInstance.IsOver)////需要的数据入口为空或者流程实例数据为空或者流程实例已经结束则
                   {
                       if (GetRefData(item, data) != null)
                       {
                           PutData(item, data, htmlControl, id);
                       }
                   }
                   else if (data != null && data.HasInputValue(item))//有录入值
                   {
                       htmlControl.Value = data.GetString(item);
                       if (IsNeedHidden)
                       {
                           id.Value = data.GetID(item).ToString();
                       }
                   }
                   #endregion
                   // Added after all branches, so the hidden input is present even when no branch
                   // set a value. It goes to the end of the parent's controls.
                   control.Parent.Controls.Add(id);
               }
           }
       }
       #endregion
   }
}
