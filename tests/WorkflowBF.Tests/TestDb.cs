using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;

// Under Mono the test host now and then crashes when test classes load types on several threads at once,
// so the assembly runs its tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WorkflowBF.Tests
{
	/// <summary>Helpers the test files share (use with <c>using static WorkflowBF.Tests.TestDb;</c>).</summary>
	internal static class TestDb
	{
		/// <summary>An activity that is not stored (no process, no form), with that id and name.</summary>
		internal static Activity NewActivity(Guid id, string name)
		{
			DataTable table = ActivityFactory.Instance.SchemaTable.Clone();
			DataRow row = table.NewRow();
			foreach (DataColumn column in table.Columns)
				row[column] = 0;
			row["Id"] = id;
			row["Name"] = name;
			row["ProcessId"] = row["FormId"] = Guid.Empty;
			row["Description"] = row["Layout"] = "";
			return new Activity(row);
		}

		/// <summary>The values as positional parameters, each typed by its value (DbUtils.MakeInParam).</summary>
		internal static IDbDataParameter[] Params(object[] values)
		{
			return Array.ConvertAll(values, v => DbUtils.MakeInParam("", v));
		}

		internal static void Run(string sql, params object[] values)
		{
			DbUtils.RunCommand(sql, Params(values));
		}

		/// <summary>The first column of the first row: null for no row, DBNull for a NULL.</summary>
		internal static object Scalar(string sql, params object[] values)
		{
			return DbUtils.RunScalarCommand(sql, Params(values));
		}

		/// <summary>The count the SQL gives.</summary>
		internal static int Count(string sql, params object[] values)
		{
			return (int)Scalar(sql, values);
		}

		/// <summary>A unit (its full name its name) under the parent (Guid.Empty: none).</summary>
		internal static void AddUnit(Guid id, Guid parent, string code, string name, bool company)
		{
			DbUtils.RunCommand("INSERT INTO ORG_Unit (ID, ParentID, Code, Name, FullName, IsCompany) VALUES (?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), OrNull(parent), DbUtils.MakeNVarCharInParam("", code, 150),
				DbUtils.MakeNVarCharInParam("", name, 150), DbUtils.MakeNVarCharInParam("", name, 800), DbUtils.MakeBitInParam("", company));
		}

		/// <summary>An employee of only a code and a name.</summary>
		internal static void AddEmployee(Guid id, string code, string name)
		{
			DbUtils.RunCommand("INSERT INTO HM_Employees (EM_ID, Code, Name) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", id),
				DbUtils.MakeNVarCharInParam("", code, 50), DbUtils.MakeNVarCharInParam("", name, 100));
		}

		/// <summary>
		/// An instance of a process of its own whose form holds the values (name, value id, value text, ...),
		/// started by the initiator (Guid.Empty: none).
		/// </summary>
		internal static ProcessInstance FormInstance(Guid initiator, params object[] values)
		{
			return FormInstance(Guid.NewGuid(), initiator, "", values);
		}

		/// <summary>The same for an instance of that process, its form data ending with tempVariants.</summary>
		internal static ProcessInstance FormInstance(Guid process, Guid initiator, string tempVariants, params object[] values)
		{
			StringBuilder xml = new StringBuilder("<FORMDATA><Type>Variant</Type>");
			for (int i = 0; i < values.Length; i += 3)
			{
				Guid variable = Guid.NewGuid();
				Run("INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, Name_EN, DataType) VALUES (?, ?, ?, ?, 0)", variable, process, values[i], values[i]);
				xml.AppendFormat("<Variant id=\"{0}\"><VALUE id=\"{1}\">{2}</VALUE></Variant>", variable, values[i + 1],
					SecurityElement.Escape((string)values[i + 2]));
			}
			xml.Append(tempVariants).Append("</FORMDATA>");
			Guid id = Guid.NewGuid();
			Run("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, FormData, State, CreationTime, InitiatorEmId) VALUES (?, ?, ?, 1, ?, ?)",
				id, process, xml.ToString(), DateTime.Now, initiator == Guid.Empty ? null : (object)initiator);
			return ProcessInstanceFactory.Instance.GetProcessInstance(id);
		}

		/// <summary>
		/// An employee of this status and employee type since 2960, on the post as his primary one counted in
		/// its headcount, with an account (stopped unless his status is 1, in service) named "u" + the user id.
		/// </summary>
		internal static void AddEmployee(Guid id, Guid user, string name, int status, int type, Guid position)
		{
			Run("INSERT INTO HM_Employees (EM_ID, Code, Name, Status, IDCardID) VALUES (?, ?, ?, ?, ?)", id, name, name, status, "ID" + name);
			Run("INSERT INTO HM_EM_WorkInfo (EM_ID, Type_, InPositionDate) VALUES (?, ?, ?)", id, type, new DateTime(2960, 1, 1));
			Run(@"INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary, IsInludedInPositionSetting, IsInludedInUnitCount)
				VALUES (?, ?, 1, 1, 1)", position, id);
			Run("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID, isstop) VALUES (?, ?, ?, ?, ?)", user, "u" + user.ToString("N"), name, id, status == 1 ? 0 : 1);
		}

		/// <summary>The employee holding the position.</summary>
		internal static void Hold(Guid position, Guid employee, bool primary)
		{
			DbUtils.RunCommand("INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary) VALUES (?, ?, ?)",
				DbUtils.MakeGuidInParam("", position), DbUtils.MakeGuidInParam("", employee), DbUtils.MakeBitInParam("", primary));
		}

		/// <summary>The employee's user account.</summary>
		internal static void AddAccount(Guid user, string account, string name, Guid employee)
		{
			DbUtils.RunCommand("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID) VALUES (?, ?, ?, ?)", DbUtils.MakeGuidInParam("", user),
				DbUtils.MakeNVarCharInParam("", account, 50), DbUtils.MakeNVarCharInParam("", name, 100), DbUtils.MakeGuidInParam("", employee));
		}

		/// <summary>The id, or a NULL for Guid.Empty.</summary>
		internal static IDbDataParameter OrNull(Guid value)
		{
			return value == Guid.Empty ? DbUtils.MakeNVarCharInParam("", null, 36) : DbUtils.MakeGuidInParam("", value);
		}

		/// <summary>
		/// What start gives, start being the first use of System.Web. Under Mono that use swaps in the web
		/// configuration system, which cannot read App.config outside a web host (and then the scheduler's
		/// Trace of a failed job throws); the client one is put back.
		/// </summary>
		internal static T KeepingClientConfiguration<T>(Func<T> start)
		{
			FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			object clientConfig = configSystem == null ? null : configSystem.GetValue(null);
			T result = start();
			if (configSystem != null) configSystem.SetValue(null, clientConfig);
			return result;
		}

		/// <summary>A web request with an empty session, made HttpContext.Current.</summary>
		internal static HttpContext NewRequest()
		{
			string connectionString = DbUtils.ConnectionString;   // read before System.Web starts (see DbUtils)
			HttpContext context = KeepingClientConfiguration(delegate
			{
				HttpContext request = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
				SessionStateUtility.AddHttpSessionStateToContext(request, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
					new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
				return request;
			});
			HttpContext.Current = context;
			return context;
		}

		/// <summary>A web request whose session holds the connection info, as the pages have it.</summary>
		internal static KDConnectionInfo WithSession(KDConnectionInfo connInfo)
		{
			NewRequest().Session["ConnectionInfo"] = connInfo;
			return connInfo;
		}
	}
}
