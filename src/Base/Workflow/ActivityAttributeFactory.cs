/*
 * Reads and writes the named settings of workflow activities, each kept as one
 * Wf_ActivityAttributes row holding the value as text plus a numeric data type code. Single
 * settings are saved by first checking whether the row exists and then updating or inserting it.
 * Reads turn the stored text back into an object using that code. A static bulk path upserts every
 * cell of a DataTable and stamps new rows with a process id. UpdateProcessId can later fill that
 * id on rows that still lack one.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ActivityAttributeFactory : IAttributeFactory
	{
		#region 初构造器
		/// <summary>
		/// Shared instance, built the first time Instance is read; the private constructor leaves
		/// Instance as the only way to get one.
		/// </summary>
		static ActivityAttributeFactory _instance;
		private ActivityAttributeFactory()
		{
		}

		public static ActivityAttributeFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ActivityAttributeFactory();
				}
				return _instance;
			}
		}
		#endregion

		#region get, set, remove and exists actvity attribute

		public object GetActivityAttribute(Activity activity, string key)
		{
			// The ? markers are positional, so the parameters below must keep the
			// key-then-activity order of the WHERE clause.
			string strSql = @"
					SELECT AttributeValue, DataType
						FROM Wf_ActivityAttributes
							WHERE (AttributeKey = ?) AND (ActivityId = ?)
				";
			DataTable table;
            DbInfo db = new DbInfo();
			db.RunSelectCommand(strSql, out table,
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
                DbUtils.MakeGuidInParam("ActivityId", activity.Id));
			// A missing setting returns null; when several rows match, only the first is read.
			if(table.Rows.Count == 0)
			{
				return null;
			}
			else
			{
				// The stored text is turned back into an object using the DataType code saved with
				// it.
				return DataTypeUtils.GetValue(DbUtils.GetStringValue(table.Rows[0]["AttributeValue"]),
                    (DataType) DbUtils.GetInt32Value(table.Rows[0]["DataType"]));
			}
		}

		public AttributeCollection GetActivityAttributeList(Activity activity)
		{
			string strSql = @"
					SELECT AttributeKey, AttributeValue, DataType
						FROM Wf_ActivityAttributes
							WHERE (ActivityId = ?)
				";
			DataTable table;
            DbInfo db = new DbInfo();
			db.RunSelectCommand(strSql, out table,
                DbUtils.MakeGuidInParam("ActivityId", activity.Id));

			// Every row of the activity, with key, value and type, is handed to the collection.
			return new AttributeCollection(table);

		}
		
		public void SetActivityAttribute(Activity activity, string key, object value)
		{
			WorkflowEnactmentRuleService dataProvider = new WorkflowEnactmentRuleService();
			// The existence check chooses update or insert; only the insert is given the process id.
			if(ExistsAttribute(activity, key))
			{				
				dataProvider.UpdateActivityAttribute(
					activity.Id,
					key,DataTypeUtils.ConvertToString(value),
                    (int) DataTypeUtils.GetDataType(value));
			}
			else
			{
				dataProvider.AddActivityAttribute(
					activity.Process.Id,
 					activity.Id,
					key, DataTypeUtils.ConvertToString(value),
                    (int) DataTypeUtils.GetDataType(value));
			}
		}
		/// <summary>
		/// Each row belongs to the activity named in its activityId column, and every column from
		/// the second onward becomes a setting keyed by its column name.
		/// </summary>
		public static void SetActivityAttribute(DataTable dt, System.Guid processId)
		{
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataRow dr = dt.Rows[i];
				// The loop starts at 1, so the first column is never stored. Example: columns
				// activityId, Color, Limit and two rows give four upserts.
				for (int j = 1; j < dt.Columns.Count; j++)
				{
					string key=dt.Columns[j].ColumnName;
					object value=dr[j];
					
					// This static overload takes the id as text and parses it into a Guid, so a
					// malformed id throws a FormatException.
					if(ExistsAttribute(dr["activityId"].ToString(), key))
					{
						UpdateActivityAttributes(
							new System.Guid(dr["activityId"].ToString()),
							key,DataTypeUtils.ConvertToString(value),
							(int) DataTypeUtils.GetDataType(value));
					}
					else
					{
						// Only inserts record processId; updated rows keep whatever ProcessID they
						// already had.
						AddActivityAttributes(
							new System.Guid(dr["activityId"].ToString()),
							key, DataTypeUtils.ConvertToString(value),
							(int) DataTypeUtils.GetDataType(value), processId);
					}
				}
			}
		}

		private static bool ExistsAttribute(string activityId, string key)
		{
			string strSql = @"
					SELECT count(*) 
						FROM Wf_ActivityAttributes
							WHERE (AttributeKey = ?) AND (ActivityId = ?)
				";
			DataTable table = null;
			DbUtils.RunSelectCommand(strSql, out table,
                DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
                DbUtils.MakeGuidInParam("ActivityId", new System.Guid(activityId)));

			// The count is read back as text and parsed; any count above zero means the setting
			// exists.
			return int.Parse(table.Rows[0][0].ToString()) > 0;
		}

		private static  void UpdateActivityAttributes(System.Guid activityId, string key, string value, int dataType)
		{
			string strSql = @"
					UPDATE Wf_ActivityAttributes
						SET AttributeValue = ?, DataType = ?
							WHERE ActivityId = ? AND AttributeKey = ?
				";

			// Parameters follow the placeholder order: value, type, activity id, then key. Values
			// are sized to 300 characters and keys to 50.
			DbUtils.RunCommand(strSql,
				DbUtils.MakeNVarCharInParam("AttributeValue", value, 300),
				DbUtils.MakeInt32InParam("DataType", dataType),
                DbUtils.MakeGuidInParam("ActivityId", activityId),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50));
		}

		private static  void AddActivityAttributes(System.Guid activityId, string key, string value, int dataType,System.Guid processId)
		{
			string strSql = @"
					INSERT INTO Wf_ActivityAttributes
						(ActivityId, AttributeKey, AttributeValue, DataType,ProcessID)
							VALUES (?, ?, ?, ?,?)
				";

			DbUtils.RunCommand(strSql,
                DbUtils.MakeGuidInParam("ActivityId", activityId),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
				DbUtils.MakeNVarCharInParam("AttributeValue", value, 300),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeGuidInParam("ProcessID", processId));
		}

		public static void UpdateProcessId(System.Guid activityId,System.Guid processId)
		{
			// Only rows whose ProcessID is still NULL are filled, so settings already linked to a
			// process keep their link.
			string strSql = "UPDATE Wf_ActivityAttributes SET ProcessID =? WHERE ActivityId =? AND ProcessID IS NULL";

			DbUtils.RunCommand(strSql,
				DbUtils.MakeGuidInParam("ProcessID", processId),
                DbUtils.MakeGuidInParam("ActivityId", activityId));
		}

		public void RemoveActivityAttribute(Activity activity, string key)
		{
			WorkflowEnactmentRuleService dataProvider = new WorkflowEnactmentRuleService();
			dataProvider.RemoveActivityAttribute(
				activity.Id, 
				key);			
		}

		public bool ExistsAttribute(Activity activity, string key)
		{
			string strSql = @"
					SELECT count(*) 
						FROM Wf_ActivityAttributes
							WHERE (AttributeKey = ?) AND (ActivityId = ?)
				";

			DbInfo db = new DbInfo();
			// The count comes back from a scalar query and is cast directly to int.
			int c = (int)db.RunScalarCommand(
				strSql,							
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
                DbUtils.MakeGuidInParam("ActivityId", activity.Id));

			return c > 0;
		}
		#endregion

		#region IAttributeFactory
		/// <summary>
		/// Each interface member casts the accessor to Activity, so any other accessor type throws
		/// InvalidCastException.
		/// </summary>
		void IAttributeFactory.SetAttribute(IAttributeAccessor accessor, string key, Object value)
		{
			this.SetActivityAttribute((Activity)accessor, key, value);
		}
		
		Object IAttributeFactory.GetAttribute(IAttributeAccessor accessor, string key)
		{
			return ActivityAttributeFactory.Instance.GetActivityAttribute(
				((Activity) accessor), key);
		}
		
		void IAttributeFactory.RemoveAttribute(IAttributeAccessor accessor, string key)
		{
			ActivityAttributeFactory.Instance.RemoveActivityAttribute(((Activity)accessor), key);
		}
		
		AttributeCollection IAttributeFactory.GetAttributeList(IAttributeAccessor accessor)
		{
			return ActivityAttributeFactory.Instance.GetActivityAttributeList(
				((Activity)accessor));
		}
		#endregion
	}
}
