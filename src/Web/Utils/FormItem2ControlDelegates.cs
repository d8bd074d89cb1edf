/*
 * Two delegate types with the same signature: each takes a web control and a form item and returns
 * a bool.
 */
namespace Kingdee.ERP.HRMS.Web.Utils
{
    using System.Web.UI;
    using Kingdee.ERP.HRMS.Form;

    public delegate bool FormItem2ControlAfterAddToParentDelegate(Control control, FormItem item);

    public delegate bool FormItem2ControlBeforeAddToParentDelegate(Control control, FormItem item);
}
