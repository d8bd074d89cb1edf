using System;
using System.Data;
using System.Web;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.WebUI
{
	/// <summary>
	/// The signed-in user of the current request. Sign-in itself is outside this module: the user
	/// the ASP.NET session holds is the current user, and setting CurrentUser (what sign-in does)
	/// puts it there.
	/// </summary>
	public class WebUtils
	{
		/// <summary>The session key under which the signed-in User is kept.</summary>
		public const string CurrentUserKey = "CurrentUser";

		/// <summary>The session key under which the platform keeps the signed-in session's connection (KDConnectionInfo).</summary>
		public const string ConnectionInfoKey = "ConnectionInfo";

		/// <summary>
		/// The signed-in user; null outside a request or session, or before sign-in. Setting it also
		/// gives the session its connection (Session["ConnectionInfo"], which form-based process
		/// instances read): the module's database, in the current culture, for this user.
		/// </summary>
		public static User CurrentUser
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null || context.Session == null)
				{
					return null;
				}
				return context.Session[CurrentUserKey] as User;
			}
			set
			{
				HttpContext.Current.Session[CurrentUserKey] = value;
				HttpContext.Current.Session[ConnectionInfoKey] = value == null ? null : new KDConnectionInfo
				{
					ConnectionString = DbUtils.ConnectionString,
					DataBaseType = DB.SQLServer,
					CurrentCultureInfo = Kingdee.ERP.HRMS.Common.HRResource.GetCultureInfo(),
					UserID = value.ID.ToString(),
					UserName = value.Account
				};
			}
		}

		/// <summary>The employee behind the signed-in user, or null.</summary>
		public static Employee CurrentEmployee
		{
			get
			{
				User user = CurrentUser;
				return user == null ? null : user.Owner;
			}
		}

		/// <summary>The account of the signed-in user; null when no user is signed in.</summary>
		public static string GetCurrentUserName()
		{
			User user = CurrentUser;
			return user == null ? null : user.Account;
		}

		/// <summary>
		/// The codes of the units on which the signed-in employee holds the table-view permission
		/// (HRMS_EmployeeRight_Table); each code also stands for the units below it. Empty without
		/// a signed-in employee.
		/// </summary>
		public static string[] GetPermissionCode(Guid guid)
		{
			Employee employee = CurrentEmployee;
			return employee == null ? new string[0] : GetPermissionCode(guid, employee.ID);
		}

		/// <summary>GetPermissionCode joined with commas.</summary>
		public static string GetPermissionCodeString(Guid pemissionID)
		{
			return string.Join(",", GetPermissionCode(pemissionID));
		}

		/// <summary>The codes for the given employee (a principal seen through a proxy), joined with commas.</summary>
		public static string GetPermissionCodeString(Guid pemissionID, System.Guid iD)
		{
			return string.Join(",", GetPermissionCode(pemissionID, iD));
		}

		private static string[] GetPermissionCode(Guid permissionId, Guid empId)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT DISTINCT u.Code FROM HRMS_EmployeeRight_Table r
				INNER JOIN ORG_Unit u ON u.ID = r.UnitID
				WHERE r.EM_ID = ? AND r.PermissionID = ? ORDER BY u.Code", out table,
				DbUtils.MakeGuidInParam("EM_ID", empId), DbUtils.MakeGuidInParam("PermissionID", permissionId));
			string[] codes = new string[table.Rows.Count];
			for (int i = 0; i < codes.Length; i++)
			{
				codes[i] = DbUtils.GetStringValue(table.Rows[i][0]);
			}
			return codes;
		}
	}
}
