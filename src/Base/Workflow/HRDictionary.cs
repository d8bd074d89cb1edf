/*
 * Creates or deletes a dictionary table by getting a connection from DbUtils, handing it to a
 * DictTable, running the operation and closing the connection.
 */
using System.Data.OleDb;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// HRDictionary 的摘要说明。
	/// </summary>
	public class HRDictionary
	{
		public HRDictionary()
		{
		}

		public static string CreateTable(string connectionString, string xmlString, string serverID)
		{
			OleDbConnection connection = DbUtils.GetConnection();
			DictTable table = new DictTable();
			table.Connection = connection;
			// CreateInstance must run before Process, which gets the server ID. The table's ID is
			// read after the connection is closed.
			table.CreateInstance(xmlString);
			table.Process(serverID);
			connection.Close();
			return table.ID;
		}

		public static void DeleteTable(string connectionString, string tableID)
		{
			OleDbConnection connection = DbUtils.GetConnection();
			DictTable table = new DictTable();
			table.Connection = connection;
			table.Delete(tableID);
			connection.Close();
		}
	}

}
