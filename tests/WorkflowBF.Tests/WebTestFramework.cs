using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("WorkflowBF.Tests.WebTestFramework", "WorkflowBF.Tests")]

namespace WorkflowBF.Tests
{
	/// <summary>
	/// xunit's test framework, set up once before any test runs. Under Mono, System.Web's first use
	/// swaps in the web configuration system, which cannot read App.config outside a web host; that
	/// happens here and the client one is put back, so that no test running in parallel with a test
	/// that uses HttpContext loses its connection string.
	/// </summary>
	public class WebTestFramework : XunitTestFramework
	{
		public WebTestFramework(IMessageSink messageSink) : base(messageSink)
		{
			FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			object clientConfig = configSystem == null ? null : configSystem.GetValue(null);
			new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
			if (configSystem != null) configSystem.SetValue(null, clientConfig);
		}
	}
}
