<%@ Page Language="C#" EnableSessionState="True" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Text" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.BusinessFacade.HumanSystem" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Data" %>
<script runat="server">
	// What the form's script asks the server (PostDataText / GeneralSearch), answered as plain text:
	//   source=search&kind=&range=&filter=   the candidates of a picker kind, [{"id":..,"name":..}]; range holds
	//                                       unit codes (comma separated) that bound units, positions and
	//                                       employees (none: no bound), filter the category of 'pubcode'
	//   source=getpositionid&emid=          the employee's primary position
	//   source=getpositionproperty|getunitfullname&positionId=   the position's property, its unit's full name
	//   source=checktableviewright          1 (every signed-in user may look at the employee's cards)

	// Employees with the unit of their primary post: the pickers of employees, those out of position and
	// those to re-engage list them all.
	const string Employees = "SELECT e.EM_ID, e.Name, u.Code FROM HM_Employees e INNER JOIN ORG_Position_Employee pe ON pe.EmID = e.EM_ID AND pe.IsPrimary = 1 INNER JOIN ORG_Position p ON p.ID = pe.PositionID INNER JOIN ORG_Unit u ON u.ID = p.UnitID ORDER BY e.Code";

	// The lists of the picker kinds: id and name, then the unit code where the range applies.
	static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
	{
		{ "employee", Employees },
		{ "outofposition", Employees },
		{ "reengage", Employees },
		{ "orgunit", "SELECT ID, Name, Code FROM ORG_Unit ORDER BY Code" },
		{ "position", "SELECT p.ID, p.Name, u.Code FROM ORG_Position p INNER JOIN ORG_Unit u ON u.ID = p.UnitID ORDER BY u.Code, p.Name" },
		{ "speciality", "SELECT ID, Name, NULL FROM HM_EM_Speciality ORDER BY Index_" },
		{ "dimissionreason", "SELECT ID, Name, NULL FROM HM_EM_Code_DimmissionReason ORDER BY Index_" },
		{ "Wf_biz_RedeployType", "SELECT ID, Name, NULL FROM Wf_biz_RedeployType ORDER BY Name" },
		{ "Wf_biz_DemissionType", "SELECT ID, Name, NULL FROM Wf_biz_DemissionType ORDER BY Name" },
		{ "Wf_biz_FireType", "SELECT ID, Name, NULL FROM Wf_biz_FireType ORDER BY Name" },
		{ "Wf_biz_RetireType", "SELECT ID, Name, NULL FROM Wf_biz_RetireType ORDER BY Name" },
		{ "Wf_biz_InUnActivatedServiceType", "SELECT ID, Name, NULL FROM Wf_biz_InUnActivatedServiceType ORDER BY ID" },
		{ "HM_EM_Code_InUnActServReason", "SELECT ID, Name, NULL FROM HM_EM_Code_InUnActServReason ORDER BY Name" },
	};

	void Page_Load(object sender, EventArgs e)
	{
		Response.ContentType = "text/plain";
		switch (Request["source"])
		{
			case "search":
				Response.Write(Search(Request["kind"], Request["range"], Request["filter"]));
				break;
			case "getpositionid":
				Employee employee = Employee.GetEmployee(new Guid(Request["emid"]));
				Response.Write(employee == null || employee.PrimaryPosition == null ? "" : employee.PrimaryPosition.ID.ToString());
				break;
			case "getpositionproperty":
				Response.Write(new Position(new Guid(Request["positionId"])).PositionTypeName);
				break;
			case "getunitfullname":
				OrganizationalUnit unit = new Position(new Guid(Request["positionId"])).OrganizationalUnit;
				Response.Write(unit == null ? "" : unit.FullName);
				break;
			case "checktableviewright":
				Response.Write("1");
				break;
		}
	}

	static string Search(string kind, string range, string filter)
	{
		DataTable table;
		string sql;
		if (string.Equals(kind, "pubcode", StringComparison.OrdinalIgnoreCase))
			DbUtils.RunSelectCommand("SELECT FID, FName, NULL FROM hr_base_publiccode WHERE FCategoryTypeID = ? ORDER BY FName", out table,
				DbUtils.MakeNVarCharInParam("", filter, 36));
		else if (kind != null && Kinds.TryGetValue(kind, out sql))
			DbUtils.RunSelectCommand(sql, out table);
		else
			return "[]";
		string[] codes = Array.ConvertAll((range ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), c => c.Trim());
		StringBuilder json = new StringBuilder("[");
		foreach (DataRow row in table.Rows)
		{
			string code = row[2] is DBNull ? null : row[2].ToString();
			if (code != null && codes.Length > 0 && !Array.Exists(codes, c => code.StartsWith(c, StringComparison.OrdinalIgnoreCase)))
				continue;
			if (json.Length > 1)
				json.Append(",");
			json.Append("{\"id\":\"" + HttpUtility.JavaScriptStringEncode(row[0].ToString())
				+ "\",\"name\":\"" + HttpUtility.JavaScriptStringEncode(row[1].ToString()) + "\"}");
		}
		return json.Append("]").ToString();
	}
</script>
