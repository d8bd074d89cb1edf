/*
 * Fills workflow form controls whose values come from system data about a reference user, such as
 * that user's position. `DefaultDataRef.GetRefRootObject` resolves the root user in one of three
 * ways: from the current login, from an employee kept in session, or from an employee ID stored in
 * a key field of the form data. `ProcessControl` makes the control read-only when asked and adds a
 * hidden "_hd_id" field. It then shows either the values already stored in the form or live values
 * that the subclass writes through `PutData`. `PositionNameRef` reports the user's primary
 * position, and `EmployeeMothballManpowerRef` reports a yes/no flag from the user's work
 * information.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.Manpower;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.Manpower;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public abstract class DefaultDataRef : ISystemDataRef
    {
        #region ISystemDataRef 成员

        public abstract string Name { get; }
        public abstract string Name_CHT { get; }
        public abstract string Name_EN { get; }
        public abstract ISystemDataRef NewInstance { get;}

        public abstract object GetRefData(FormItem item, ProcessFormData data);

        public abstract string GetRefDataName(FormItem item, ProcessFormData data);

        /// <summary>
        /// Builds a new `Guid` from a fixed string on every read.
        /// </summary>
        public static Guid VacationRefID
        {
            get { return new Guid("B18646DC-A9BF-46E6-882F-AB8A163B45C4"); }
        }
        /// <summary>
        /// 借调单凭证
        /// </summary>
        public static Guid TransferOutRefID
        {
            get { return new Guid("0C5273E6-7556-49B2-A30F-914FA0512359"); }
        }
        public abstract int Index { get;}
        #endregion
        /// <summary>
        /// Loaded on first read of `CurrentUser` and cached for this instance; it stays null and is
        /// retried while no user name is available.
        /// </summary>
        private User currentUser;
        protected User CurrentUser
        {
            get
            {
                if (currentUser == null)
                {
                    string username = WebUtils.GetCurrentUserName();
                    if (username != null)
                    {
                        currentUser = User.GetUser(username);
                    }
                }
                return currentUser;
            }
        }
        /// <summary>
        /// When a subclass returns false, no hidden field is created and `PutData` receives null
        /// for it.
        /// </summary>
        protected virtual bool IsNeedHidden
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// `HttpRequest`'s indexer searches query string, form, cookies and server variables in
        /// turn, returning null when the name is absent.
        /// </summary>
        protected string GetQueryString(Control control, string name)
        {
            HttpRequest request = control.Page.Request;
            return request[name];
        }

        /// <summary>
        /// 取得引用的根节点.默认为当前用户.相关信息在此数据类型中进行处理.
        /// </summary>
        /// <param name="item">数据引用项</param>
        /// <param name="data">流程表单数据</param>
        /// <returns></returns>
        protected virtual object GetRefRootObject(FormItem item, ProcessFormData data)
        {
            // Only system-reference fields have a root object; any other field gets null.
            if (item.ValueSource.IsSystemRef())
            {
                // An empty `SystemRefObject` means no key field is named, so the session-kept
                // employee's user is used, or the current user when none is kept.
                if (item.SystemRefObject == System.Guid.Empty)
                {
                    //根据保持返回的员工对象，返回用户对象。
                    if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                    {
                        return ((Employee)HttpContext.Current.Session["workflow.keep.employee"]).User;
                    }
                    return CurrentUser;
                }
                else
                {
                    // With form data, the key field named by `SystemRefObject` holds an employee
                    // ID. An empty ID, an unknown employee or an undefined key field each yield
                    // null.
                    if (data != null)
                    {


                        ProcessFormKeyData keyData =
                            ProcessFormKeyData.GetInstance(item.SystemRefObject);

                        if (keyData != null)
                        {
                            Guid id = data.GetID(keyData);
                            if (id == Guid.Empty)
                            {
                                return null;
                            }
                            else
                            {
                                Employee emp = Employee.GetEmployee(id);
                                if (emp != null)
                                {
                                    return emp.User;
                                }
                                return null; //参数中没有当前用户序列号。
                            }
                        }
                        return null; //未定义当前用户序列号。
                    }
                    else
                    {
                        //刷新的时候取出value的方法
                        if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                        {
                            ProcessFormKeyData keyData = 
                                ProcessFormKeyData.GetInstance(item.SystemRefObject);
                            if (keyData != null)
                            {
                                Guid id = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetID(keyData);
                                if (id == Guid.Empty)
                                {
                                    return null;
                                }
                                else
                                {
                                    Employee emp = Employee.GetEmployee(id);
                                    if (emp != null)
                                    {
                                        return emp.User;
                                    }
                                    return null; //参数中没有当前用户序列号。
                                }
                            }
                            return null; //未定义当前用户序列号。
                        }
                        else
                        {
                            // Unlike the empty-`SystemRefObject` branch, this falls back only to
                            // the session-kept employee and never to the current user.
                            if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                            {
                                return ((Employee)HttpContext.Current.Session["workflow.keep.employee"]).User;
                            }
                            return null;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 把从数据源获得的数据转换成htmlcontrol上的数据
        /// </summary>
        /// <param name="item">数据引用项</param>
        /// <param name="data">流程表单数据</param>
        /// <param name="htmlControl">控件上面要填入的值</param>
        /// <param name="hidden">保留数据的Id</param>
        protected virtual void PutData(FormItem item, ProcessFormData data,
            Control htmlControl,HtmlInputHidden hidden)
        { 
            
        }
        /// <summary>
        /// 处理基于系统引用的标签中的由系统定义的控件值，可在子类中继续扩展。
        /// </summary>
        /// <param name="control">待处理的控件。</param>
        /// <param name="item">控件对应的标签项。</param>
        /// <param name="data">流程流转表单的实例化数据。</param>
        /// <param name="readOnly">控制读写模式。</param>
        public virtual void ProcessControl(Control control, FormItem item, ProcessFormData data, bool readOnly)
        {
            // Returns without changes for fields that are not system references or when `control`
            // is null.
            if (item.ValueSource.IsSystemRef())
            {
                if (control != null)
                {
                    // Inputs get a `readonly` attribute and selects are disabled; other control
                    // types are left editable.
                    if (readOnly) //根据控件类型设置只读属性。
                    {
                        if (control is System.Web.UI.HtmlControls.HtmlInputControl)
                            ((HtmlInputControl)control).Attributes.Add("readonly", "readonly");
                        else if (control is System.Web.UI.HtmlControls.HtmlSelect)
                        {
                            HtmlSelect combo = (HtmlSelect)control;
                            combo.Disabled = true;
                        }
                    }
                    HtmlInputHidden hidden = null;
                    // `hidden` stays null when `IsNeedHidden` is false, and every later use of it
                    // is guarded by the same check.
                    if (IsNeedHidden)
                    {
                        hidden = new HtmlInputHidden();
                        hidden.ID = control.ID + "_hd_id"; //定义隐藏域控件ID规则。
                    }

                    // Read mode shows only what is stored in the form, never live data; `data`
                    // must be non-null here because it is used without a check.
                    if (GetQueryString(control, "Mode") != null && GetQueryString(control, "Mode") == "read")
                    {
                        if (control is System.Web.UI.HtmlControls.HtmlInputControl)
                            ((HtmlInputControl)control).Value = data.GetString(item);
                        else if (control is System.Web.UI.HtmlControls.HtmlSelect)
                        {
                            HtmlSelect combo = (HtmlSelect)control;
                            string value = data.GetString(item).Trim();
                            // Selects the first option whose trimmed value equals the trimmed
                            // stored string; with no match the selection is unchanged.
                            for (int k = 0; k < combo.Items.Count; k++)
                            {
                                ListItem itm = combo.Items[k];
                                if (combo.Items[k].Value.Trim() == value)
                                {
                                    combo.SelectedIndex = k;
                                    break;
                                }

                            }
                        }
                        else if (control is System.Web.UI.HtmlControls.HtmlTextArea)
                        {
                            ((HtmlTextArea)control).Value = data.GetString(item);
                        }
                        if (IsNeedHidden)
                        {
                            hidden.Value = data.GetID(item).ToString();
                        }
                    }
                    else
                    {
                        // A named key field means the root user comes from form data rather than
                        // from the session or login.
                        if (item.SystemRefObject != Guid.Empty)
                        {
                            //流程是否运行完成
                            if (data == null   || data.ProcessInstance == null || data.ProcessInstance.IsOver ||
                                (data != null && !data.HasInputValue(item)))
                            {
                                if (this.GetRefData(item, data) != null)
                                {
                                    PutData(item, data, control, hidden);
                                }
                            }
                            else if (data != null && data.HasInputValue(item))
                            {
                                if (control is System.Web.UI.HtmlControls.HtmlInputControl)
                                    ((HtmlInputControl)control).Value = data.GetString(item);
                                else if (control is System.Web.UI.HtmlControls.HtmlSelect)
                                {
                                    HtmlSelect combo = (HtmlSelect)control;
                                    string value = data.GetString(item).Trim();
                                    for (int k = 0; k < combo.Items.Count; k++)
                                    {
                                        ListItem itm = combo.Items[k];
                                        if (combo.Items[k].Value.Trim() == value)
                                        {
                                            combo.SelectedIndex = k;
                                            break;
                                        }

                                    }
                                }
                                else if (control is System.Web.UI.HtmlControls.HtmlTextArea)
                                {
                                    ((HtmlTextArea)control).Value = data.GetString(item);
                                }
                                if (IsNeedHidden)
                                {
                                    hidden.Value = data.GetID(item).ToString();
                                }
                        }
                        }
                        else  //选择当前用户. 这在刷新单据也就是GetRefData(item, data); 值为空时再去取(因为只有在任务完成时才会往item放值)
                            if (data == null || data!=null && data.ProcessInstance == null || data.ProcessInstance.IsOver) //流程运行完.显示最后一个值
                            {
                                if (this.GetRefRootObject(item, data) != null)
                                {
                                    PutData(item, data, control, hidden);
                                }
                            }
                            else
                                //流程未运行完,并且有值
                                if (data != null) //运行态
                                {
                                    if (data.HasInputValue(item))
                                    {
                                        if (control is System.Web.UI.HtmlControls.HtmlInputControl)
                                            ((HtmlInputControl)control).Value = data.GetString(item);
                                        else if (control is System.Web.UI.HtmlControls.HtmlSelect)
                                        {
                                            HtmlSelect combo = (HtmlSelect)control;
                                            string value = data.GetString(item).Trim();
                                            for (int k = 0; k < combo.Items.Count; k++)
                                            {
                                                ListItem itm = combo.Items[k];
                                                if (combo.Items[k].Value.Trim() == value)
                                                {
                                                    combo.SelectedIndex = k;
                                                    break;
                                                }

                                            }
                                        }
                                        else if (control is System.Web.UI.HtmlControls.HtmlTextArea)
                                        {
                                            ((HtmlTextArea)control).Value = data.GetString(item);
                                        }
                                        if (IsNeedHidden)
                                        {
                                            hidden.Value = data.GetID(item).ToString();
                                        }
                                    }
                                    else if (this.GetRefRootObject(item, data) != null)
                                    {
                                        PutData(item, data, control, hidden);
                                    }

                                }
                    }
                    // The hidden field is added after its value is set, as a sibling of `control`,
                    // so `control` must have a parent.
                    if (IsNeedHidden)
                    {
                        control.Parent.Controls.Add(hidden);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 员工的职位
    /// </summary>
    public class PositionNameRef : DefaultDataRef
    {
        /// <summary>
        /// Returned by `Index`; it identifies this reference type among others implementing
        /// `ISystemDataRef`.
        /// </summary>
        private static readonly int INDEX = 4;
        /// <summary>
        /// Cached after the first non-null lookup. A null result is not cached, so `GetRefData`
        /// retries each time; `NewInstance` gives a fresh, empty cache.
        /// </summary>
        private Position position;

        #region ISystemDataRef 成员

        public override string Name
        {
            get { return "员工的职位"; }
        }
        public override string Name_CHT
        {
            get { return "員工的職位"; }
        }
        public override string Name_EN
        {
            get { return "Emp. position"; }
        }
        public override ISystemDataRef NewInstance
        {
            get { return new PositionNameRef(); }
        }

        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            if (position == null)
            {
                object RefUser = GetRefRootObject(item, data);
                if (RefUser != null)
                {
                    // Uses the primary position of the employee who owns the resolved user.
                    position  = ((User)RefUser).Owner.PrimaryPosition;
                }
                else
                {
                    position = null;
                }
            }
            return position;
        }
        /// <summary>
        /// 获取节点对应的值
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            // Calls `GetRefData` twice; the second call is served from the cache because the first
            // returned non-null.
            if (GetRefData(item, data) != null)
            {
                return ((Position)GetRefData(item, data)).Name;
            }
            return null;
        }

        public override int Index
        {
            get { return INDEX; }
        }

        #endregion

        protected override void PutData(FormItem item, ProcessFormData data,
           Control htmlControl, HtmlInputHidden hiddenId)
        {
            // Writes the position ID into the hidden field and the name into the input. It assumes
            // a non-null position, an existing hidden field (`IsNeedHidden` is not overridden) and
            // an `HtmlInputControl`.
            Position position = (Position)GetRefData(item, data);
            hiddenId.Value = position.ID.ToString();
            ((HtmlInputControl)htmlControl).Value = position.Name;

        }
    }
    public class EmployeeMothballManpowerRef : DefaultDataRef
    {
        /// <summary>
        /// Returned by `Index` to identify this reference type.
        /// </summary>
        private static readonly int INDEX = 18;
        #region ISystemDataRef 成员

        public override string Name
        {
            get { return "员工是否为后备人才"; }
        }
        public override string Name_CHT
        {
            get { return "員工是否為後備人才"; }
        }
        public override string Name_EN
        {
            get { return "Emp. is mothball manpower or not"; }
        }
        public override ISystemDataRef NewInstance
        {
            get { return new EmployeeMothballManpowerRef(); }
        }

        /// <summary>
        /// Not cached: the root user and work information are resolved again on every call.
        /// </summary>
        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            EmployeeWorkInfo empWorkInfo = null;
            object entity = GetRefRootObject(item, data);
            if (entity != null)
            {
                empWorkInfo = ((User)(entity)).Owner.WorkInfo;
            }
            return empWorkInfo;
        }

        /// <summary>
        /// Returns the localized "yes" only when work information exists and is flagged; a missing
        /// root user or work record yields "no".
        /// </summary>
        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            EmployeeWorkInfo empWorkInfo = (EmployeeWorkInfo)GetRefData(item, data);
            string str;
            if (empWorkInfo != null)
            {
                if (empWorkInfo.IsMothballManpower)
                {
                    str = HRResource.GetResource("是", "009004025587");
                }
                else
                {
                    str = HRResource.GetResource("否", "009004025588");
                }
            }
            else
            {
                str = HRResource.GetResource("否", "009004025588");
            }
            return str;
        }


        public override int Index
        {
            get { return INDEX; }
        }

        #endregion

        /// <summary>
        /// Writes only the display text; the hidden field created by the base class keeps an empty
        /// value.
        /// </summary>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hiddenId)
        {
            ((HtmlInputControl)htmlControl).Value = this.GetRefDataName(item, data);
        }
    }
   }
