/*
 * Reads service records and their detail lines straight from the database with parameterised SQL,
 * and hands creation, deletion and status changes to WorkflowEnactmentRuleService. After creating
 * a record, CreateServiceData reads it back by the returned id, so callers get the row as stored.
 * One lazily created instance is shared, and the schema table is built once and handed out as
 * empty copies.
 */
namespace Kingdee.ERP.HRMS.Human
{
	using System;
	using System.Data;
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Base.Workflow;
	using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;



	public class ServiceDataFactory
	{
		private static ServiceDataFactory _instance;
		private static DataTable __dt;

		/// <summary>
		/// The private constructor means outside code reaches the factory only through Instance.
		/// </summary>
		private ServiceDataFactory()
		{
		}

		public static ServiceDataFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ServiceDataFactory();
				}
				return _instance;
			}
		}

		public System.Data.DataTable SchemaTable
		{
			get
			{
				lock(this)
				{
				if (__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("ProcInstId", typeof(object));
					__dt.Columns.Add("ServiceId", typeof(object));
					__dt.Columns.Add("ApplicantId", typeof(object));
					__dt.Columns.Add("BeginTime", typeof(object));
					__dt.Columns.Add("Location", typeof(object));
					__dt.Columns.Add("Status", typeof(object));
					__dt.Columns.Add("DataId", typeof(object));
				}
				}
				// Clone copies the columns but no rows, so each caller gets its own empty table
				// and cannot alter the shared template.
				return __dt.Clone();
			}
		}
		

		// 取得服务单详细
		public ServiceDataDetailCollection GetServiceDataDetailList(ServiceData sdata) {
			DataTable dt;
			
			string sql = @"
					SELECT * 
						FROM HRMS_ServiceDatas_Detail 
							WHERE MainDataId = ? ";
			DbInfo dbInfo = new DbInfo();
			// Detail rows are linked to their main record through MainDataId, which holds the main
			// record's Id.
			dbInfo.RunSelectCommand(sql, out dt, new IDbDataParameter[]{ DbUtils.MakeGuidInParam("ServiceId", sdata.Id) });
			
			return new ServiceDataDetailCollection(dt);
		}
		

		public ServiceData CreateServiceData(ProcessInstance processIns, Service service, Employee applicant, DateTime beginTime, string location, int status, Guid dataId)
		{
			WorkflowEnactmentRuleService workFacad = new WorkflowEnactmentRuleService();

			Guid ret = workFacad.CreateServiceData(processIns.Id,
				service.Id,
				applicant.ID,
				beginTime,
				location,
				status,
				dataId);

            // The read-back goes through GetServiceData, so this returns null if the new id
            // matches no row.
            return GetServiceData(ret);
        }

		public void DropServiceData(ServiceData serviceData)
		{
            DropServiceData(serviceData.Id);
		}

		public void DropServiceData(Guid serviceDataId)
		{
			WorkflowEnactmentRuleService workFacad = new WorkflowEnactmentRuleService();
			workFacad.DropServiceData(serviceDataId);
		}

		/// <summary>
		/// Hands the id text to the service unchanged for a batch delete.
		/// </summary>
		public void DropServiceData(string serviceDataIds)
		{
			WorkflowEnactmentRuleService workFacad = new WorkflowEnactmentRuleService();
			workFacad.DropServiceData(serviceDataIds);
		}


		public ServiceData GetServiceData(Guid serviceId)
		{
			DataTable dt;

			string sql = @"
					SELECT * 
						FROM HRMS_ServiceDatas_Main 
							WHERE Id = ? ";
			DbInfo dbInfo = new DbInfo();
			dbInfo.RunSelectCommand(sql, out dt, new IDbDataParameter[]{ DbUtils.MakeGuidInParam("Id", serviceId) });

			// If no row matches, this returns null rather than throwing, so callers must check the
			// result.
			if (dt.Rows.Count != 0)
			{
				return new ServiceData(dt.Rows[0]);
			}else
			{
				return null;
			}
		}

		public void SetStatus(ServiceData serviceData, int status)
		{
			WorkflowEnactmentRuleService workFacad = new WorkflowEnactmentRuleService();
			// The status is changed only through the service, and the passed ServiceData object is
			// not updated here.
			workFacad.SetServiceDataStatus(serviceData.Id, status);
		}
	}
}
