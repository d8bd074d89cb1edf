/*
 * Provides an HtmlForm whose UniqueID has colons replaced by underscores, plus a static helper
 * that computes the relative path between two site paths by resolving both under the same http
 * host.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;

namespace Kingdee.ERP.HRMS.Web.Utils
{
	public class MyFormControl : System.Web.UI.HtmlControls.HtmlForm
	{
		public MyFormControl()
		{
		}

		/// <summary>
		/// 重写UniqueID
		/// </summary>
		public override string UniqueID
		{
			get
			{
				string retval = base.UniqueID;
				// For example, "a:b" becomes "a_b".
				return retval.Replace(':', '_');
			}
		}

		public static string MakeRelative(string from, string to)
		{
			// Both paths should begin with "/" so they stay paths under the host; for example,
			// "/a/b.aspx" to "/a/c/d.aspx" gives "c/d.aspx".
			Uri root = new Uri("http://foo" + from);
			Uri child = new Uri("http://foo" + to);

			return root.MakeRelative(child);
		}
	}
}
