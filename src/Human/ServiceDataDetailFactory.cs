/*
 * Reads per-step workflow detail rows straight from HRMS_ServiceDatas_Detail with SQL, and hands
 * every create, update and delete to WorkflowEnactmentRuleService. Callers reach it through the
 * shared Instance. Creating a row writes it through the rule service and then reads it back by the
 * returned id, so the caller gets what is stored in the table.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.Human
{
	public class ServiceDataDetailFactory
	{
		/// <summary>
		/// Created on the first read of Instance and shared by all callers after that.
		/// </summary>
		private static ServiceDataDetailFactory _instance;

		#region 属性／构造
		private ServiceDataDetailFactory()
		{
		}

		public static ServiceDataDetailFactory Instance
		{
			get 
			{
				// 如果尚不存在实例则重新构建
				if (_instance == null)
					_instance = new ServiceDataDetailFactory();

				// 返回实例
				return _instance;
			}
		}

		/// <summary>
		/// The column layout is built once and shared. Every column is typed object, so a value of
		/// any type fits.
		/// </summary>
		private static DataTable __dt;
		public  DataTable SchemaTable
		{
			get
			{
				lock(this)
				{
				if(__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("MainDataId", typeof(object));
					__dt.Columns.Add("NodeId", typeof(object));
					__dt.Columns.Add("ActorId", typeof(object));
					__dt.Columns.Add("Sequence", typeof(object));
					__dt.Columns.Add("Feedback", typeof(object));
					__dt.Columns.Add("NodeStatus", typeof(object));
					__dt.Columns.Add("OperationTable", typeof(object));
					__dt.Columns.Add("OperationRowId", typeof(object));
				}
				}
				// Clone copies only the columns and never the rows, so each caller gets its own
				// empty table and cannot change the cached layout.
				return __dt.Clone();
			}
		}
		#endregion

		#region 方法
		public ServiceDataDetail GetServiceDataDetail(Guid serviceId)
		{
			string strSql = @"
					SELECT * 
						FROM HRMS_ServiceDatas_Detail 
							WHERE Id = ? ";
			DbInfo dbInfo = new DbInfo();
			DataTable dt;
			// The ? placeholders are positional, so parameters must be passed in the order they
			// appear in the SQL.
			dbInfo.RunSelectCommand(
				strSql, out dt,
				DbUtils.MakeGuidInParam("Id", serviceId));
			// When no row matches, the method returns null instead of throwing, so callers must
			// check for null.
			if(dt.Rows.Count > 0)
			{
				return new ServiceDataDetail(dt.Rows[0]);
			}
			return null;
		}

		public ServiceDataDetail GetServiceDataDetail(Guid mainDataId, Guid activityId, Guid actorId)
		{
			string strSql = @"
					SELECT * 
						FROM HRMS_ServiceDatas_Detail 
							WHERE MainDataId = ? 
								AND NodeId = ?
								AND ActorId = ?
						";
			DbInfo dbInfo = new DbInfo();
			DataTable dt;
			dbInfo.RunSelectCommand(
				strSql, out dt,
				DbUtils.MakeGuidInParam("MainDataId", mainDataId),
				DbUtils.MakeGuidInParam("NodeId", activityId),
				DbUtils.MakeGuidInParam("ActorId", actorId));
			
			// If several rows share the same main data, node and actor, only the first is used.
			// The query has no ORDER BY, so which row that is can vary.
			if(dt.Rows.Count > 0)
			{
				return new ServiceDataDetail(dt.Rows[0]);
			}
			return null;
		}
  
		public ServiceDataDetail CreateServiceDataDetail(ServiceData mainData, 
			Activity activity, 
			Guid actorId, 
			int sequence, 
			string feedback, 
			int nodeStatus, 
			string operationTable, 
			Guid operationDataId)
		{
			WorkflowEnactmentRuleService ruleService = new WorkflowEnactmentRuleService();
			// The rule service does the insert and returns the new row's Id.
			Guid serviceId = ruleService.CreateServiceDataDetail(mainData.Id,
				activity.Id, actorId, sequence, feedback, 
				nodeStatus, operationTable, operationDataId);

			// Reading the row back returns it as stored, or null if it cannot be found.
			return GetServiceDataDetail(serviceId);
		}

		public void DropServiceDataDetail(ServiceDataDetail serviceDataDetail)
		{
			DropServiceDataDetail(serviceDataDetail.Id);
		}

		public void DropServiceDataDetail(Guid serviceDataDetailId)
		{
			WorkflowEnactmentRuleService ruleService = new WorkflowEnactmentRuleService();
			ruleService.DropServiceDataDetail(serviceDataDetailId);
		}

		/// <summary>
		/// The string is passed to the rule service unchanged.
		/// </summary>
		public void DropServiceDataDetail(string serviceDataDetailIds)
		{
			WorkflowEnactmentRuleService ruleService = new WorkflowEnactmentRuleService();
			ruleService.DropServiceDataDetail(serviceDataDetailIds);
		}

		public void UpdateServiceDataDetail(ServiceDataDetail dataDetail, 
			string feedback, int nodestatus, string operationTable, Guid operationRowId)
		{
			WorkflowEnactmentRuleService ruleService = new WorkflowEnactmentRuleService();
			// Only dataDetail.Id is read. The object passed in keeps its old values, so read it
			// again to see the update.
			ruleService.UpdateServiceDataDetail(dataDetail.Id, feedback, nodestatus, operationTable, operationRowId);
		}
		#endregion
	}
}
