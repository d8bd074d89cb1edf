using System;
using System.Globalization;
using System.Threading;
using Kingdee.ERP.HRMS.Base.Workflow;
using Xunit;

namespace WorkflowBF.Tests
{
	public class CommonTests
	{
		[Fact]
		public void ResourceTextFollowsTheCurrentCulture()
		{
			CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
				Assert.Equal("已发布", PublicationStatusUtils.ToString((int)PublicationStatus.Released));
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
				// the stored status 2 is Released
				Assert.Equal("Released", PublicationStatusUtils.ToString(2));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = saved;
			}
		}
	}
}
