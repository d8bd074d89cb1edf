namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// Settings the host gives the module at start-up through <see cref="HRMSRuntime.DbSetting"/>:
	/// the database connection, the language, and the site address used in message links
	/// (MachineName + "/Login.aspx").
	/// </summary>
	public class DbSetting
	{
		public string ConnectionString { get; set; }

		public string Language { get; set; }

		public string MachineName { get; set; }
	}
}
