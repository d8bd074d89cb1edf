/*
 * Persists named attribute values for each process in Wf_ProcessAttributes, storing each value as
 * a string with a numeric data-type code so it can be rebuilt on read. Writes go through
 * WorkflowEnactmentRuleService, which updates or inserts depending on a prior count query, while
 * reads and the existence check query the table directly through DbInfo. One lazily created
 * instance serves all callers. The IAttributeFactory members cast the accessor to Process and
 * forward to the typed methods.
 */
#define TRACE
using System.Diagnostics;

using System.Data;

using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// ProcessAttributeFactory
	/// </summary>
	public class ProcessAttributeFactory : IAttributeFactory
	{
		/// <summary>
		/// Created on first read of Instance; the private constructor means this is the only
		/// instance.
		/// </summary>
		private static ProcessAttributeFactory _instance;

		private ProcessAttributeFactory()
		{
		}

		public static ProcessAttributeFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ProcessAttributeFactory();
				}

				return _instance;
			}
		}

		#region SetProcessAttribute
		/// <summary>
		/// SetProcessAttribute
		/// </summary>
		public void SetProcessAttribute(Process process, string key, object value)
		{
			WorkflowEnactmentRuleService service = new WorkflowEnactmentRuleService();
			
			// Checking first means a key already stored for this process is updated rather than
			// added a second time.
			if (ExistsAttribute(process, key))
			{
				// The value is stored as text, and its DataType code is stored beside it so
				// GetProcessAttribute can convert the text back to the original type.
				service.UpdateProcessAttribute(process.Id, key, DataTypeUtils.ConvertToString(value), (int)DataTypeUtils.GetDataType(value));
			}
			else
			{
				service.AddProcessAttribute(process.Id, key, DataTypeUtils.ConvertToString(value), (int)DataTypeUtils.GetDataType(value));
			}
		}
		#endregion

		#region GetProcessAttribute
		public object GetProcessAttribute(Process process, string key)
		{
			DataTable dt;
			string sql = @"
					SELECT AttributeValue, DataType
						FROM Wf_ProcessAttributes
							WHERE (AttributeKey = ?) AND (ProcessId = ?)
				";

			DbInfo dbInfo = new DbInfo();
			
			// Parameters bind by position to the ? markers, so their order must match the SQL: key
			// first, then process id. The key is sent as an NVarChar of length 50.
			dbInfo.RunSelectCommand(sql, out dt, 
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
				DbUtils.MakeGuidInParam("ProcessId", process.Id));

			// Only the first matching row is read; an absent key yields null.
			if (dt.Rows.Count > 0)
			{
				return DataTypeUtils.GetValue(
					DbUtils.GetStringValue(dt.Rows[0]["AttributeValue"]),
					(DataType)DbUtils.GetInt32Value(dt.Rows[0]["DataType"])
					);
			}
			else
			{
				return null;
			}
			
		}
		#endregion
		
		#region RemoveProcessAttribute
		public void RemoveProcessAttribute(Process process, string key)
		{
			WorkflowEnactmentRuleService service = new WorkflowEnactmentRuleService();
			service.RemoveProcessAttribute(process.Id, key);
		}
		#endregion
		
		#region GetProcessAttributeList
		public AttributeCollection GetProcessAttributeList(Process process)
		{
			DataTable dt;

			string sql = @"
					SELECT AttributeKey, AttributeValue, DataType
						FROM Wf_ProcessAttributes
							WHERE (ProcessId = ?)
				";

			DbInfo dbInfo = new DbInfo();

			dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ProcessId", process.Id));

			// The table carries key, value and type columns for every attribute of the process,
			// and AttributeCollection is built from it.
			return new AttributeCollection(dt);


		}
		#endregion

		#region ExistsAttribute
		public bool ExistsAttribute(Process process, string key)
		{
			string sql = @"
					SELECT count(*) 
						FROM Wf_ProcessAttributes
							WHERE (AttributeKey = ?) AND (ProcessId = ?)
				";

			DbInfo dbInfo = new DbInfo();

			// The count(*) scalar is cast straight to int, and a count above zero means the key
			// exists.
			int count = (int)dbInfo.RunScalarCommand(sql, 
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
				DbUtils.MakeGuidInParam("ProcessId", process.Id));

			return count > 0;
		}
		#endregion

		#region IAttributeFactory Members

		void IAttributeFactory.SetAttribute(IAttributeAccessor accessor, string key, object value)
		{
			// The cast throws InvalidCastException when the accessor is not a Process.
			SetProcessAttribute((Process)accessor, key, value);
		}

		object IAttributeFactory.GetAttribute(IAttributeAccessor accessor, string key)
		{
			return GetProcessAttribute((Process)accessor, key);
		}

		void IAttributeFactory.RemoveAttribute(IAttributeAccessor accessor, string key)
		{
			RemoveProcessAttribute((Process)accessor, key);
		}

		AttributeCollection IAttributeFactory.GetAttributeList(IAttributeAccessor accessor)
		{
			return GetProcessAttributeList((Process)accessor);
		}

		#endregion
	}
}
