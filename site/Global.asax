<%@ Application Language="C#" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Base.Workflow" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Common" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Common.Schedule" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Data" %>
<script runat="server">
	// The start of the program: the module's settings, the daily expiry of proxies queued once, and the
	// job scheduler, which runs the due rows of HRMS_JobSchedulers from now on.
	void Application_Start(object sender, EventArgs e)
	{
		DbSetting setting = new DbSetting();
		setting.ConnectionString = DbUtils.ConnectionString;
		setting.Language = ConfigurationManager.AppSettings["Language"];
		setting.MachineName = ConfigurationManager.AppSettings["SiteAddress"];
		HRMSRuntime.DbSetting = setting;

		int seconds = int.Parse(ConfigurationManager.AppSettings["SchedulerIntervalSeconds"] ?? "60");
		if (seconds > 0)
		{
			string task = SimpleSchedulerService.TaskName(typeof(ProxyScheduleJob));
			if (Convert.ToInt32(DbUtils.RunScalarCommand("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ?", DbUtils.MakeNVarCharInParam("", task, 255))) == 0)
				SimpleSchedulerService.Instance.AddJob(new JobEntry(DateTime.Today, typeof(ProxyScheduleJob), ""));
			SimpleSchedulerService.Instance.Start(TimeSpan.FromSeconds(seconds));
		}
	}

	void Application_End(object sender, EventArgs e)
	{
		SimpleSchedulerService.Instance.Stop();
	}
</script>
