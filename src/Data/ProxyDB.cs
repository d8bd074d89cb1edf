using System;
using System.Collections.Generic;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Approval proxies: rows of HR_WF_Proxy (keyed by FID) and the processes each covers
	/// (HR_WF_ProxyProcess). Selects add the names FAgent, FPrincipal and FCreator of the employees.
	/// </summary>
	public class ProxyDB
	{
		private const string SelectSql = @"SELECT * FROM (SELECT p.*, a.Name AS FAgent, pr.Name AS FPrincipal, c.Name AS FCreator
			FROM HR_WF_Proxy p
			LEFT JOIN HM_Employees a ON a.EM_ID = p.FAgentID
			LEFT JOIN HM_Employees pr ON pr.EM_ID = p.FPrincipalID
			LEFT JOIN HM_Employees c ON c.EM_ID = p.FCreatorID) t WHERE ";

		/// <summary>Inserts a row; the keys are column names.</summary>
		public void Insert(Dictionary<string, object> fields)
		{
			List<string> markers = new List<string>();
			foreach (string key in fields.Keys)
				markers.Add("?");
			DbUtils.RunCommand("INSERT INTO HR_WF_Proxy (" + string.Join(", ", fields.Keys) + ") VALUES (" + string.Join(", ", markers) + ")",
				Params(fields.Values));
		}

		/// <summary>Writes every column of fields to the row whose FID is fields["FID"].</summary>
		public void Update(Dictionary<string, object> fields)
		{
			List<string> sets = new List<string>();
			List<object> values = new List<object>();
			foreach (KeyValuePair<string, object> field in fields)
			{
				if (field.Key == "FID")
					continue;
				sets.Add(field.Key + " = ?");
				values.Add(field.Value);
			}
			values.Add(fields["FID"]);
			DbUtils.RunCommand("UPDATE HR_WF_Proxy SET " + string.Join(", ", sets) + " WHERE FID = ?", Params(values));
		}

		/// <summary>The proxies that match a condition on HR_WF_Proxy's columns and the names.</summary>
		public DataTable Select(string condition)
		{
			DataTable table;
			DbUtils.RunSelectCommand(SelectSql + condition + " ORDER BY FCreateDate", out table);
			return table;
		}

		/// <summary>The proxies whose columns equal the given values.</summary>
		public DataTable Select(Dictionary<string, object> dict)
		{
			List<string> conditions = new List<string>();
			conditions.Add("1 = 1");
			foreach (string key in dict.Keys)
				conditions.Add(key + " = ?");
			DataTable table;
			DbUtils.RunSelectCommand(SelectSql + string.Join(" AND ", conditions) + " ORDER BY FCreateDate", out table, Params(dict.Values));
			return table;
		}

		/// <summary>Sets the status of the proxies; returns how many there are.</summary>
		public int UpdateProxyStatus(int status, Guid[] ids)
		{
			int count = (int)DbUtils.RunScalarCommand("SELECT COUNT(*) FROM HR_WF_Proxy WHERE FID IN (" + Markers(ids) + ")", Params(ids));
			List<object> values = new List<object>();
			values.Add(status);
			foreach (Guid id in ids)
				values.Add(id);
			DbUtils.RunCommand("UPDATE HR_WF_Proxy SET FStatus = ? WHERE FID IN (" + Markers(ids) + ")", Params(values));
			return count;
		}

		public void Delete(Guid[] ids)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_Proxy WHERE FID IN (" + Markers(ids) + ")", Params(ids));
		}

		/// <summary>Removes the process links of the proxies.</summary>
		public void ClearProcess(Guid[] guids)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_ProxyProcess WHERE FProxyID IN (" + Markers(guids) + ")", Params(guids));
		}

		public void AddProcess(Guid proxyId, Guid processId)
		{
			DbUtils.RunCommand("INSERT INTO HR_WF_ProxyProcess (FProxyID, FProcessID) VALUES (?, ?)",
				DbUtils.MakeGuidInParam("", proxyId), DbUtils.MakeGuidInParam("", processId));
		}

		/// <summary>The processes of a proxy (column FProcessID).</summary>
		public DataTable GetProcessList(Guid proxyID)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT FProcessID FROM HR_WF_ProxyProcess WHERE FProxyID = ?", out table,
				DbUtils.MakeGuidInParam("", proxyID));
			return table;
		}

		private static string Markers(Guid[] ids)
		{
			return string.Join(", ", Array.ConvertAll(ids, id => "?"));
		}

		private static IDbDataParameter[] Params(System.Collections.IEnumerable values)
		{
			List<IDbDataParameter> parameters = new List<IDbDataParameter>();
			foreach (object value in values)
				parameters.Add(DbUtils.MakeInParam("", value));
			return parameters.ToArray();
		}
	}
}
