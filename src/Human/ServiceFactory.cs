/*
 * Reads and writes workflow service rows, maps processes to owners, and finds the process that
 * applies to an employee. Most methods build a parameterised SQL string, run it through a fresh
 * DbInfo or the static DbUtils helpers, and wrap the rows in Service, Process or collection
 * objects. Resolution works in layers: a direct employee assignment first, then positions, then
 * their jobs, then the organisational unit and each higher unit, with unpublished processes
 * treated as absent at every layer. Writes go through WorkflowEnactmentRuleService, and service
 * deletion runs inside a JobTransaction. The only shared state is the lazily created singleton and
 * its cached schema table.
 */
using System;
using System.Data;
using System.Web;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.SystemManage;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.Human
{
	public class ServiceFactory
	{
		/// <summary>
		/// Created on first read of Instance and reused after that; the class holds no per-call
		/// state beyond the cached schema table.
		/// </summary>
		private static ServiceFactory _instance;

		public static ServiceFactory Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new ServiceFactory();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Template table built once by SchemaTable and never handed out directly.
		/// </summary>
		private DataTable __dt;

		/// <summary>
		/// Returns a fresh empty table with Id, Name and Description columns, so callers can add
		/// rows without touching the cached template.
		/// </summary>
		public DataTable SchemaTable
		{
			get
			{
				lock(this)
				{
				if(__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id",typeof(object));
					__dt.Columns.Add("Name",typeof(object));
					__dt.Columns.Add("Description",typeof(object));					
				}
				}
				// Clone copies only the column schema, not the rows, so each caller gets its own
				// empty table.
				return __dt.Clone();
			}
		}

		/// <summary>
		/// Returns null when no row has this id, and otherwise wraps the first row.
		/// </summary>
		public Service GetService(Guid Id )
		{
			string cmdText = @"
					SELECT * 
						FROM HRMS_Services 
							WHERE Id = ?
				";

			DataTable dt;
			DbInfo  db = new DbInfo();
			// The ? placeholders bind by position, so parameters must be passed in the same order
			// as the placeholders appear in the SQL.
			db.RunSelectCommand(cmdText,out dt,DbUtils.MakeGuidInParam("Id",Id));
			if(dt.Rows.Count == 0)
				return null;
			return new Service(dt.Rows[0]);
		}

        /// <summary>
        /// Same lookup as GetService(Guid), but passes handleDefault on to the Service constructor.
        /// </summary>
        public Service GetService(Guid Id, int handleDefault)
        {
            string cmdText = @"
					SELECT * 
						FROM HRMS_Services 
							WHERE Id = ?
				";

            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt, DbUtils.MakeGuidInParam("Id", Id));
            if (dt.Rows.Count == 0)
                return null;
            return new Service(dt.Rows[0],handleDefault);
        }

		/// <summary>
		/// True when any service row already uses this name; the parameter is sized to 50
		/// characters.
		/// </summary>
		public bool Exists(string name)
		{
			string cmdText = @"
					SELECT *
						FROM Hrms_services
							WHERE Name = ?
				";

			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,DbUtils.MakeNVarCharInParam("name",name,50));
			if( dt.Rows.Count > 0)
			{
				return true;
			}
			
			return false;
		}

        /// <summary>
        /// Checks the name against every service except the one with this id, so keeping a
        /// service's own name during a rename does not count as a clash.
        /// </summary>
        public bool Exists(Guid id, string name)
        {
            string cmdText = @"
					SELECT *
						FROM Hrms_services
							WHERE Name = ? and Id <> ?
				";

            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt,
                DbUtils.MakeNVarCharInParam("name", name, 50),
                DbUtils.MakeGuidInParam("Id", id));
            if (dt.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 根据处理接口获取流程服务方法
        /// </summary>
        /// <param name="handler">处理接口ID</param>
        /// <returns></returns>
        public Service GetService(int handler)
		{
			// Only the fixed set returned by GetHumanServices is searched, so services outside
			// that list are never matched by handler.
			ServiceCollection services = GetHumanServices();
			foreach(Service service in services)
			{
				// Services without a handler are skipped; the first one whose handler Index equals
				// the argument is returned, and null if none matches.
				IBizInfoHandler handle = service.BizInfoHandler;
				if(handle != null)
					if(handle.Index == handler)
						return service;
			}
			return null;
		}
        /// <summary>
        /// Matches only rows with FTopClassID 40; if several share the name, the first row returned
        /// wins.
        /// </summary>
        public Service GetService(string  serviceName)
        {
            string cmdText = @"
					SELECT * 
						FROM HRMS_Services 
							WHERE FTopClassID=40 and Name = ?
				";

            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt,
                DbUtils.MakeNVarCharInParam("Name", serviceName, 50));
            if (dt.Rows.Count == 0)
                return null;
            return new Service(dt.Rows[0]);
        }

        /// <summary>
        /// Finds services linked to the process through HRMS_ServiceProcesses and returns only the
        /// first, or null.
        /// </summary>
        public Service GetService(Process  process)
        {
            string cmdText = @"
					SELECT * 
						FROM HRMS_Services 
							WHERE FTopClassID=40 and Id IN ( 
									SELECT  ServiceId
										FROM HRMS_ServiceProcesses
											WHERE ( ProcessId= ?)
										)
				";

            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt,
                DbUtils.MakeGuidInParam("ProcessId", process.Id));
            if (dt.Rows.Count == 0)
                return null;
            return new Service(dt.Rows[0]);
        }

        /// <summary>
        /// 根据流程方案ID在工作流基础表中找到定义流程的服务ID
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public Service GetServiceByProcessId(string processId)
        {
            // Joins through t_wf_defProcess on FServiceID, so a service is found only if a process
            // definition row points to it.
            string cmdText = @"
					SELECT a.* 
					FROM HRMS_Services a inner join t_wf_defProcess b on a.Id=b.FServiceID
					where a.FTopClassID=40 and b.FProcessID = ?
				";
            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt,
                DbUtils.MakeNVarCharInParam("FProcessID", processId ?? string.Empty, 255));
            if (dt.Rows.Count == 0)
                return null;
            return new Service(dt.Rows[0]);
        }

        /// <summary>
        /// 根据流程方案ID在工作流基础表中找到定义流程的服务ID
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public Service GetServiceByProcessId(string processId, int handleDefault)
        {
            string cmdText = @"
					SELECT a.* 
					FROM HRMS_Services a inner join t_wf_defProcess b on a.Id=b.FServiceID
					where a.FTopClassID=40 and b.FProcessID = ?
				";
            // Uses the static DbUtils helper rather than a DbInfo instance, and passes
            // handleDefault on to the Service constructor.
            DataTable dt;
            DbUtils.RunSelectCommand(cmdText, out dt,
                DbUtils.MakeNVarCharInParam("FProcessID", processId ?? string.Empty, 255));
            if (dt.Rows.Count == 0)
                return null;
            return new Service(dt.Rows[0], handleDefault);
        }

        /// <summary>
		/// 获取人事系统服务
		/// </summary>
		/// <returns></returns>
		public ServiceCollection GetServiceList()
		{
			// The "is null" branch is needed because in SQL a NULL description compared with <> is
			// unknown, and without it services with no description would be dropped. Built-in
			// services are listed first, then by name.
			string cmdText = @"
					SELECT * 
						FROM HRMS_Services 
						where FTopClassID=40 and (description <> 'my' or description is null)
						order by IsBuildIn desc,Name
				";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ServiceCollection(dt);
		}

        /// <summary>
        /// 获取已经启用工作流的流程服务列表(除开"我的审批单")
        /// </summary>
        /// <returns></returns>
        public DataTable GetOpenedServiceList()
        {
            // The UNION adds one fixed service whatever its workflow flag or description, removes
            // duplicate rows, and the ORDER BY sorts the combined result. A NULL IsUseWorkflow
            // counts as opened here, alongside 1 and 2.
            string cmdText = @"SELECT * FROM HRMS_Services 
								Where FTopClassID=40 and (IsUseWorkflow is null or IsUseWorkflow=1 or IsUseWorkflow=2) 
								and (description is null or description <>'my')union					
							select * from HRMS_Services where id='149AD230-9097-4428-B344-C830E8F0734F'
							order by IsBuildIn desc,Name";

            DataTable dt;
            DbInfo db = new DbInfo();
            db.RunSelectCommand(cmdText, out dt);
            return dt;
        }

		public ServiceCollection GetHumanAssistantServices()
		{
			// Services whose HandlerID is greater than zero, within FTopClassID 40.
			string cmdText = @"select * from hrms_services where FTopClassID=40 and HandlerID > 0";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ServiceCollection(dt);
		}

		/// <summary>
		/// 根据流程服务类型获取该类服务
		/// </summary>
		/// <param name="type">业务信息分类类型</param>
		/// <returns></returns>
		public ServiceCollection GetServicesByType(int type)
		{
			// Unlike the other lists, this one has no FTopClassID filter. Services with
			// IsUseWorkflow 0 are excluded and NULL is kept.
			string cmdText = @"SELECT * FROM HRMS_Services Where FType=? AND (IsUseWorkflow <> 0 OR IsUseWorkflow IS NULL) ORDER BY Name";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeInt32InParam( "@FHrms_Service_Type", type )
				);
			return new ServiceCollection(dt);
		}

        /// <summary>
		/// 获取人事管理的流程服务列表
		/// </summary>
		/// <returns>服务列表</returns>
		public ServiceCollection GetHumanServices()
		{
			// Selects a narrower column list than the other queries, limited to a fixed set of ids
			// and ordered by Sequence; GetService(int) depends on this list.
			string cmdText = @"SELECT Id,Name,Description,HandlerID,IsBuildIn,IsUseWorkflow,Sequence,TableID  from hrms_services ";
			cmdText += @" 
						Where id = '0FD0D226-6C6C-47DF-83E0-CC138203C18B' or id = 'B313C077-9F2E-4229-A385-88F26E8A8383' or id = 'F0BE0253-9325-49BD-810F-7D81A5FAFD55' or id = 'E868EBFA-3527-46DD-90E3-1B19B05F4BEA' or id = '859816B9-5CB7-4B6D-9D06-63E61AF0F06D' or id = 'E0C8A753-D8E6-4224-AF80-9751D09A2120' or id = '01BE7EE3-81FA-4542-BB1C-82C2477F428C' or id = '2260C7D0-9A6B-4905-A277-31DCAC29E4E1' or id = 'B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48' or id = 'D08A65FE-E8D0-4FC9-940D-8B6ABC1255AA' or id = '063CC463-F5B4-4865-ADD7-963206A57EE8' or id = '847AE1BB-F261-4C74-B2DB-766812011B2C' or id = 'CC23E83E-4E41-42B1-82BA-4C113949D92E' or id = '1C879F98-047A-4F52-9169-A2735DDE5EE6' or id = '68074E60-F860-414D-A846-D206B0834A8D' or id = 'F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD' or id = '9921E892-A3D2-4876-A899-4BEF52F469E3' or id = '3DA11C5D-F378-45DA-B27A-7FD587DFA266' or id = 'CBE42D56-7537-4704-BCB6-DC36B5B9FAAD' or id = 'ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212' or id = 'FA952CF9-604D-4B24-9702-3D9E1D8174EF' or id = '51B0029C-391B-43C1-BAB9-141BA9EA9DB9' or id = '29C816CC-658A-4E89-B19D-2B212FA7280D' or id = 'EFBC1D1D-8B93-494F-8D29-354D885996BC' or id = 'BE2C4910-6C78-4094-9C2A-4EC4B502E755' or id = '289F8476-BE8A-4EB3-8D84-6C1EE86E2516' or id = '4B472EDB-8AB3-4bfa-BA16-5CED7FAD41DA' or id = 'D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F' order by Sequence";

			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ServiceCollection(dt);
		}

		/// <summary>
		/// 设置是否启用工作流
		/// </summary>
		/// <param name="service">流程服务</param>
		/// <param name="startup">启用类型</param>
		/// <returns></returns>
		public void SetIsUseWorkFlow(Service service, ServiceOperationType startup)
		{
			// Stores the integer value of the ServiceOperationType.
			string cmdText = @"UPDATE HRMS_Services set IsUseWorkflow = ? WHERE ID = ?";
			DbUtils.RunCommand(cmdText,
				DbUtils.MakeInt32InParam("@IsUseWorkflow",(int)startup),DbUtils.MakeGuidInParam("@ID",service.ID)
				);
		}

		public void SetTable(Service service, Guid tableID)
		{
			// Replaces the service's TableID; parameters bind in order, so the table id fills the
			// first placeholder and the service id the second.
			string cmdText = @"UPDATE HRMS_Services set TableID = ? WHERE ID = ?";
			DbUtils.RunCommand(cmdText,
				DbUtils.MakeGuidInParam("@IsUseWorkflow",tableID),DbUtils.MakeGuidInParam("@ID",service.ID)
				);
		}

		/// <summary>
		/// 获取薪酬方案列表
		/// </summary>
		/// <returns>薪酬方案列</returns>
		public DataTable GetSolutionListData()
		{
			// Returns one row per period with status 2 whose solution has status 1, so a solution
			// with several such periods appears several times. The result holds two status
			// columns, one from each table.
			string cmdText = @"
SELECT  AP_Solutions.Id ,
        AP_Solutions.name ,AP_Periods.status,AP_Solutions.status
FROM    AP_Solutions
        INNER JOIN AP_Periods ON AP_Solutions.Id = AP_Periods.solution_id
                                 AND AP_Periods.status = 2 AND AP_Solutions.status=1
ORDER BY AP_Solutions.valid_from
				";

			DataTable dt;
			DbUtils.RunSelectCommand(cmdText,out dt);
			return dt;
		}

		/// <summary>
		/// 获取自定义的流程服务
		/// </summary>
		/// <returns></returns>
		public ServiceCollection GetCustomServiceList()
		{
			// Non-built-in services in FTopClassID 40, ordered by name.
			string  cmdText=@"
					SELECT * 
						FROM HRMS_Services
						where FTopClassID=40 and IsBuildIn=0
						order by Name
				";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ServiceCollection(dt);
		}
		/// <summary>
		/// 获取考勤的流程服务
		/// </summary>
		/// <returns></returns>
		public ServiceCollection GetATSFlowServiceList()
		{
			// Built-in services whose TableID is one of four fixed values.
			string  cmdText=@"					
SELECT *
  FROM HRMS_Services
WHERE FTopClassID=40 and IsBuildIn=1 
and (tableid='051B4C3D-2FA5-46F5-9C82-0A183A5051F4' OR tableid='205F7830-C721-4135-8AD9-4DD17420B3BF' OR tableid='00B49746-CCEB-4822-B2D6-9F9636602106' OR tableid='4986F0F3-EFAE-4758-AD23-5F0F153B61C2')
ORDER BY Name
				";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ServiceCollection(dt);
		}

		/// <summary>
		/// 获取流程,找到流程流程服务方式
		/// </summary>
		/// <param name="service"></param>
		/// <param name="employee"></param>
		/// <returns></returns>
		public Process GetProcess(Service service, Employee employee)
		{	
			return GetProcess(service, employee, false);
		}

		/// <summary>
		/// 获取流程,找到流程流程服务方式
		/// </summary>
		/// <param name="service"></param>
		/// <param name="employee"></param>
		/// <param name="asPrimaryPosition"></param>
		/// <returns></returns>
		public Process GetProcess(Service service, Employee employee ,bool asPrimaryPosition)
		{	
			// A direct assignment to the employee wins over every other layer, but only if it is
			// published.
			Process process = GetProcessInternal(service, employee );

			if(process != null && process.PublicationStatus == PublicationStatus.UnderRevision)
			{
				process = null;
			}

			PositionCollection positions = null;

			if(process == null)
			{
				// Positions are tried in collection order and the first published process found is
				// returned. Example: with positions P1 and P2, where only P2 has a process, P2's
				// process is returned.
				if(!asPrimaryPosition)
				{
					positions = employee.Positions;
					foreach(Position position in positions)
					{
						process = GetProcess(service, position);
						if(process != null)
							return process;			
					}
				}
				else
				{
					process = GetProcess(service, employee.PrimaryPosition);
					if(process!=null)
						return process;
				}
				
			}

			// Jobs are reached only when no position matched, and they are tried in the same order
			// as their positions. Positions without a job are skipped.
			if(process == null)
			{
				if(!asPrimaryPosition)
				{
					foreach(Position position in positions)
					{
						if(position.HasJob)
						{					
							process = GetProcess(service,position.Job);
							if(process != null)
								return process;			
						}				
					}
				}
				else
				{
					if(employee.PrimaryPosition.HasJob)
					{					
						process = GetProcess(service, employee.PrimaryPosition.Job);
						if(process!=null)
							return process;
					}
				}								
			}

			// Last layer: the employee's organisational unit, which climbs up through higher
			// units.
			if(process == null )			
				return GetProcess(service, employee.OrganizationalUnit);			
			else
				return process;
		}

		/// <summary>
		/// The query matches on ServiceId and OwnerId only, not OwnerType, and uses the first row
		/// if several processes qualify. The Position, Job and unit overloads run the same query
		/// with their own id.
		/// </summary>
		private Process GetProcessInternal(Service service, Employee employee)
		{
			string cmdText = @"
					SELECT * 
						FROM Wf_Processes
							WHERE Id IN (
									SELECT ProcessId
										FROM HRMS_ServiceProcesses
											WHERE (ServiceId = ?) AND (OwnerId = ?)
										)
						";
			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id),
				DbUtils.MakeGuidInParam("OwnerId", employee.ID)
				);
			
			if(dt.Rows.Count <= 0)
			{
				return null;
			}
			return new Process(dt.Rows[0]);
		}

		/// <summary>
		/// 获取岗位的流程
		/// </summary>
		/// <param name="service"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public Process GetProcess(Service service, Position position)
		{
			// An unpublished process counts as no process; unlike the unit overload, there is no
			// fallback here.
			Process process = GetProcessInternal(service, position);

			if(process != null && process.PublicationStatus == PublicationStatus.UnderRevision)
			{
				process = null;
			}

			return process;
		}

		private Process GetProcessInternal(Service service, Position position)
		{
			string cmdText = @"
					SELECT * 
						FROM Wf_Processes
							WHERE Id IN (
									SELECT ProcessId
										FROM HRMS_ServiceProcesses
											WHERE (ServiceId = ?) AND (OwnerId = ?)
										)
						";
			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id),
				DbUtils.MakeGuidInParam("OwnerId", position.ID)
				);
			
			if(dt.Rows.Count <= 0)
			{				
				return null;
			}
			
			return new Process(dt.Rows[0]);

		}

		/// <summary>
		/// 获取工作职务的流程
		/// </summary>
		/// <param name="service"></param>
		/// <param name="job"></param>
		/// <returns></returns>
		public Process GetProcess(Service service, Job job)
		{
			// Same rule as for positions: an unpublished process is returned as null.
			Process process = GetProcessInternal(service, job);

			if(process != null && process.PublicationStatus == PublicationStatus.UnderRevision)
			{
				process = null;
			}
			
			return process;
		}

		private Process GetProcessInternal(Service service, Job job)
		{
			string cmdText = @"
					SELECT * 
						FROM Wf_Processes
							WHERE Id IN (
									SELECT ProcessId
										FROM HRMS_ServiceProcesses
											WHERE (ServiceId = ?) AND (OwnerId = ?)
										)
						";
			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id),
				DbUtils.MakeGuidInParam("OwnerId", job.ID)
				);

			if(dt.Rows.Count <= 0)
			{
				return null;
			}
			return new Process(dt.Rows[0]);

		}

		/// <summary>
		/// 获取组织的流程
		/// </summary>
		/// <param name="service"></param>
		/// <param name="organizationalUnit"></param>
		/// <returns></returns>
		public Process GetProcess(Service service, OrganizationalUnit organizationalUnit)
		{
			// A null unit ends the climb up the chain and yields null.
			if(organizationalUnit == null)
				return null;

			Process process = GetProcessInternal(service, organizationalUnit);

			if(process != null && process.PublicationStatus == PublicationStatus.UnderRevision)
			{
				process = null;
			}

			if(process == null)
			{
				// When the unit has no published process, the search recurses into HigherUp until
				// a unit has one or the top is reached. Example: team → department → company,
				// where only the company has a process, so the company's process is returned.
				OrganizationalUnit orgUnit = organizationalUnit.HigherUp;
				if(orgUnit != null)
				{
					return  GetProcess(service, orgUnit);
				}
			}

			return process;
		}

		private Process GetProcessInternal(Service service, OrganizationalUnit organizationalUnit)
		{
			string cmdText = @"
					SELECT * 
						FROM Wf_Processes
							WHERE Id IN (
									SELECT ProcessId
										FROM HRMS_ServiceProcesses
											WHERE (ServiceId = ?) AND (OwnerId = ?)
										)
						";
			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id),
				DbUtils.MakeGuidInParam("OwnerId", organizationalUnit.ID)
				);
			
			if(dt.Rows.Count <= 0)
			{
				return null;
			}
			return new Process(dt.Rows[0]);
		}
		/// <summary>
		/// Guid serviceId , Guid processId, Guid ownerId,int ownerType
		/// 为流程赋予流程业主
		/// </summary>
		/// <param name="service"></param>
		/// <param name="process"></param>
		/// <param name="owner"></param>

		public void SetServiceProcess(Service service, Process process, Job owner)
		{
			// Records the mapping first, then lets the service's handler define key data for the
			// process. The other owner overloads follow the same two steps.
			SetServiceProcess(service.Id, process.Id,owner.ID, (int)WorkflowOwnerType.Job);
			service.BizInfoHandler.DefineKeyData(process,service);
		}

		public void SetServiceProcess(Service service, Process process, Position owner)
		{
			SetServiceProcess(service.Id, process.Id ,owner.ID, (int)WorkflowOwnerType.Position);
			service.BizInfoHandler.DefineKeyData(process,service);
		}
		public void SetServiceProcess(Service service, Process process, Employee owner)
		{
			SetServiceProcess(service.Id, process.Id,owner.ID, (int)WorkflowOwnerType.Employee);
			service.BizInfoHandler.DefineKeyData(process,service);
		}
		public void SetServiceProcess(Service service, Process process, OrganizationalUnit owner)
		{
			SetServiceProcess(service.Id, process.Id,owner.ID, (int)WorkflowOwnerType.OrganizationalUnit);
			service.BizInfoHandler.DefineKeyData(process,service);
		}

		/// <summary>
		/// Upsert keyed on service, owner and owner type: an existing mapping is updated to the new
		/// process, otherwise a new one is created.
		/// </summary>
		internal void SetServiceProcess(Guid serviceId, Guid processId,Guid ownerId,int ownerType)
		{
			WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
			if(ExistProcess(serviceId, ownerId,ownerType))
				ws.UpdateServiceProcess(serviceId, processId,ownerId,ownerType);
			else
				ws.CreateServiceProcess(serviceId, processId,ownerId,ownerType);	
		}
		/// <summary>
		/// Looks the service up by name, then runs the full employee resolution, so a position, job
		/// or unit assignment also counts as existing.
		/// </summary>
		public bool ExistProcess(string serviceName, Employee owner)
		{
			Service service = GetService(serviceName);
			if(service == null)
				return false;
            return GetProcess(service, owner) != null;
        }

        /// <summary>
        /// Delegates to the workflow ProcessManage check by service id string, not to this class's
        /// resolution chain.
        /// </summary>
        public bool ExistProcess(Service service, Employee owner)
        {
            return Kingdee.Erp.Base.Workflow.ProcessManage.ExistProcess(service.ID.ToString(),owner);
        }
		/// <summary>
		/// Position and unit checks reuse GetProcess, so an unpublished process counts as absent,
		/// and for units an assignment on a higher unit counts too.
		/// </summary>
		public bool ExistProcess(Service service,Position owner)
		{
			return GetProcess(service, owner) != null;
		}
		public bool ExistProcess(Service service,OrganizationalUnit owner)
		{
			return GetProcess(service, owner) != null;
		}

		/// <summary>
		/// Unlike the GetProcess checks, this one also matches OwnerType and ignores publication
		/// status; SetServiceProcess uses it to choose between update and create.
		/// </summary>
		private bool ExistProcess(Guid serviceId, Guid ownerId, int ownerType)
		{
			string cmdText = @"
					SELECT count(*) 
						FROM HRMS_ServiceProcesses 
					Where ServiceId =? 
							and OwnerId=? and OwnerType=?

				";
			DbInfo  db = new DbInfo();
			// The count(*) scalar is cast directly to int.
			int count = (int)db.RunScalarCommand(cmdText,
				DbUtils.MakeGuidInParam("ServiceId", serviceId),
				DbUtils.MakeGuidInParam("OwnerId", ownerId),
				DbUtils.MakeInt32InParam("OwnerType", ownerType)
				);
			return count>0;
		}

		public ServiceDataCollection GeServiceDataList(Service service)
		{
			string cmdText = @"
					SELECT * 
						FROM HRMS_ServiceDatas_Main 
							WHERE ServiceId = ? ";
					

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id)
			);
			return new ServiceDataCollection(dt);
		}

		/// <summary>
		/// 获取某个流程服务所有的运作场景
		/// </summary>
		/// <param name="service"></param>
		/// <returns></returns>
		public ProcessCollection GetProcessList(Service service)
		{
			// One row per owner assignment, so a process assigned to three owners appears three
			// times.
			string cmdText = @"
					SELECT b.* 
						FROM HRMS_ServiceProcesses a 
						join  Wf_Processes b on a.ProcessId = b.Id 
							WHERE  a.ServiceId = ? 
							order by a.serviceid";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id)
				);
			return new ProcessCollection(dt);
		}

		/// <summary>
		/// 获取某个流程服务所有的运作场景
		/// </summary>
		/// <param name="service"></param>
		/// <returns></returns>
		public ProcessCollection GetProcess_List(Service service)
		{
			// DISTINCT over the process columns collapses those repeats, so each process appears
			// once, ordered by id.
			string cmdText = @"
					SELECT distinct b.Id,b.name,b.publicationStatus,b.version,b.formid,b.ownertype 

						FROM HRMS_ServiceProcesses a 
							join Wf_Processes b on a.ProcessId = b.Id
							WHERE  a.ServiceId = ? 
							order by b.id";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ServiceId", service.Id)
				);
			return new ProcessCollection(dt);
		}

		/// <summary>
		/// 得到流程业主
		/// </summary>
		/// <param name="processId">流程ID</param>
		/// <returns>流程业主数组</returns>
		public object[] GetProcessOwnerList(Guid processId)
		{
			// Rows for one fixed owner id are left out.
			string cmdText = @"
					SELECT * 
						FROM HRMS_ServiceProcesses 
							WHERE OwnerID !='a65dcd2c-b76f-453b-b547-fab71b8e432c' and  ProcessId = ?
						";

			DataTable dt;
			DbUtils.RunSelectCommand(cmdText,out dt,
				DbUtils.MakeGuidInParam("ProcessId", processId)
				);
			// Each owner sits at the same index as its mapping row.
			object[] owners = new object[dt.Rows.Count];
			for(int i = 0 ; i<dt.Rows.Count; i++)
			{
				int ownerType = DbUtils.GetInt32Value(dt.Rows[i]["OwnerType"]);
				Guid ownerId = DbUtils.GetGuidValue(dt.Rows[i]["OwnerId"]);
			// The stored OwnerType decides which object is loaded for the id. Any type outside the
			// four handled ones throws and ends the whole call.
			switch((WorkflowOwnerType) ownerType)
				{
					case WorkflowOwnerType.Employee:
						owners[i] = Employee.GetEmployee(ownerId);
						break;
					case WorkflowOwnerType.Position:
						owners[i] = Position.GetPosition(ownerId);
						break;
					case WorkflowOwnerType.Job:
						owners[i] = new Job(ownerId);
						break;
					case WorkflowOwnerType.OrganizationalUnit:
						owners[i] = OrganizationalUnit.GetOrganizationalUnit(ownerId);
						break;
					default:
						throw new Exception("TODO");
				}
			}
			return owners;
		}

		/// <summary>
		/// 流程服务列表
		/// </summary>
		/// <returns></returns>
		public ProcessCollection GetProcessList()
		{
			// Every service-process mapping across all services, one row per assignment.
			string cmdText = @"
					SELECT b.* 
						FROM HRMS_ServiceProcesses a , Wf_Processes b
							WHERE a.ProcessId = b.Id  ";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ProcessCollection(dt);
		}

        /// <summary>
        /// 对应流程新建后是否需要单据中带出该流程对应的自定义form表单
        /// </summary>
        /// <param name="serviceId"></param>
        /// <returns></returns>
        public static bool IsNeedForm(Guid serviceId)
        {
            // Returns false for the fourteen listed service ids and true for every other service.
            Guid[] usedServicelist=new Guid[14];
            usedServicelist[0] = new Guid("753AC3D9-0190-4C87-8020-8933F78F62E9");//职位变更
            usedServicelist[1] = new Guid("063CC463-F5B4-4865-ADD7-963206A57EE8");//招聘流程
            usedServicelist[2] = new Guid("B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48");//调动申请单 
            usedServicelist[3] = new Guid("847AE1BB-F261-4C74-B2DB-766812011B2C");//请假申请单
            usedServicelist[4] = new Guid("2260C7D0-9A6B-4905-A277-31DCAC29E4E1");//出差申请单
            usedServicelist[5] = new Guid("060A37FE-E993-49AB-A382-DFCAFF8EAD86");//离职申请单
            usedServicelist[6] = new Guid("1C879F98-047A-4F52-9169-A2735DDE5EE6");//加班申请单
            usedServicelist[7] = new Guid("CC23E83E-4E41-42B1-82BA-4C113949D92E");//外出申请单
            usedServicelist[8] = new Guid("BE2C4910-6C78-4094-9C2A-4EC4B502E755");//购车申请
            usedServicelist[9] = new Guid("289F8476-BE8A-4EB3-8D84-6C1EE86E2516");//辞退申请   
            usedServicelist[10] = new Guid("51B0029C-391B-43C1-BAB9-141BA9EA9DB9");//卡补打申请    
            usedServicelist[11] = new Guid("29C816CC-658A-4E89-B19D-2B212FA7280D");//调班单   
            usedServicelist[12] = new Guid("EFBC1D1D-8B93-494F-8D29-354D885996BC");//离职移交单   
            usedServicelist[13] = new Guid("D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F");//签卡补登申请

            foreach(Guid usedService in usedServicelist)
            {
                if(serviceId==usedService)
                    return false;
            }
            return true;
        }

        public static bool CanSetMoreOwner(Guid serviceId)
        {
            // Its ten ids are the first ten of IsNeedForm's list; those services return false and
            // all others return true.
            Guid[] usedServicelist = new Guid[10];
            usedServicelist[0] = new Guid("753AC3D9-0190-4C87-8020-8933F78F62E9");//职位变更
            usedServicelist[1] = new Guid("063CC463-F5B4-4865-ADD7-963206A57EE8");//招聘流程
            usedServicelist[2] = new Guid("B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48");//调动申请单 
            usedServicelist[3] = new Guid("847AE1BB-F261-4C74-B2DB-766812011B2C");//请假申请单
            usedServicelist[4] = new Guid("2260C7D0-9A6B-4905-A277-31DCAC29E4E1");//出差申请单
            usedServicelist[5] = new Guid("060A37FE-E993-49AB-A382-DFCAFF8EAD86");//离职申请单
            usedServicelist[6] = new Guid("1C879F98-047A-4F52-9169-A2735DDE5EE6");//加班申请单
            usedServicelist[7] = new Guid("CC23E83E-4E41-42B1-82BA-4C113949D92E");//外出申请单
            usedServicelist[8] = new Guid("BE2C4910-6C78-4094-9C2A-4EC4B502E755");//购车申请
            usedServicelist[9] = new Guid("289F8476-BE8A-4EB3-8D84-6C1EE86E2516");//辞退申请

            foreach (Guid usedService in usedServicelist)
            {
                if (serviceId == usedService)
                    return false;
            }
            return true;
        }

		public ProcessCollection GetProcess_List()
		{
			// Same as the list above, but distinct across all services.
			string cmdText = @"
					SELECT distinct b.Id,b.name,b.publicationStatus,b.version,b.formid,b.ownertype  
						FROM HRMS_ServiceProcesses a , Wf_Processes b
							WHERE a.ProcessId = b.Id  ";

			DataTable dt;
			DbInfo  db = new DbInfo();
			db.RunSelectCommand(cmdText,out dt);
			return new ProcessCollection(dt);
		}

		/// <summary>
		/// 更新流程服务
		/// </summary>
		/// <param name="serviceId">服务ID</param>
		/// <param name="name">服务名称</param>
		/// <param name="desc">服务描述</param>
		public void UpdateService(Guid serviceId, string name, string desc)
		{
			// Name and description changes go straight to the rule service; nothing here checks
			// for duplicate names.
			WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
			ws.UpdateService(serviceId, name, desc);
		}
		/// <summary>
		/// 创建流程服务
		/// </summary>
		/// <param name="name">服务名称</param>
		/// <param name="desc">服务描述</param>
		/// <param name="handler">处理接口</param>
		/// <returns></returns>
		public Service CreateService(string name, string desc, int handler)
		{
			WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
			// Re-reads the row that was just created, so the returned Service reflects what was
			// stored.
			Guid id = ws.CreateService(name, desc, handler);
			return GetService(id);
		}

		/// <summary>
		/// 创建流程服务
		/// </summary>
		/// <param name="name">服务名称</param>
		/// <param name="desc">服务描述</param>
		/// <returns></returns>
		public Service CreateService(string name, string desc)
		{
			// Handler 0 means the service is created without a handler.
			return CreateService(name, desc, 0);
		}

		/// <summary>
		/// 删除流程服务
		/// </summary>
		/// <param name="serviceIds">以逗号分隔的多个服务ID</param>
		public void DropService(string serviceIds)
		{
			// Empty entries, such as those from "a,,b" or a trailing comma, are skipped. Each
			// remaining entry must parse as a Guid or the constructor throws, and every id goes
			// through its own DropService call.
			string[] ids = serviceIds.Split(',');
			for(int i = 0; i < ids.Length; i++)
			{
				if(ids[i] == null || ids[i] .Length == 0)
					continue;

				Service service = Instance.GetService(new Guid(ids[i]));
				DropService(service);
			}
		}
		/// <summary>
		/// 删除流程服务
		/// </summary>
		/// <param name="service">服务对象</param>
		public void DropService(Service service)
		{
			// The service travels to the transactional method as the first element of the params
			// array.
			RunInTransactionWithParams op = new RunInTransactionWithParams(DropServiceInTransactoin);
			JobTransaction jt = new JobTransaction();
			jt.RunInTransaction(op, service);
		}

		private void DropServiceInTransactoin(params object[] obj)
		{
			// Anything other than a Service in the first slot is rejected before any deletion
			// starts.
			Service service = obj[0] as Service;
			if( service == null)
				throw new ArgumentException( HRResource.GetResource( "输入的参数必须是Service类型！", "009004025621" ) );

			//删除流程后删除流程所创建的表
			//删除关联表
			WorkflowEnactmentRuleService wfService = new WorkflowEnactmentRuleService();
            // Order: the rule service drops the service and its links, then the two workflow
            // entries keyed by the service id string are deleted, then the service's table if it
            // has one.
            wfService.DropService(service.ID);

            // Reads the connection info from the current HTTP session, so this path needs a live
            // web request with a session.
            Kingdee.BOS.SystemFramework.KDConnectionInfo conInfo = (Kingdee.BOS.SystemFramework.KDConnectionInfo)System.Web.HttpContext.Current.Session["ConnectionInfo"];

            //删除创建的K/3的基础资料编号
            Kingdee.Erp.Base.Workflow.Operate.Delete(conInfo, service.ID.ToString(), null);
            //删除创建的K/3的单据类型
            Kingdee.Erp.Base.Workflow.BusinessObject.Delete(conInfo, service.ID.ToString(), null);

            Kingdee.ERP.HRMS.BusinessFacade.BaseSystem.Table table = service.Table;
			//再删除那个创建的表
            if (table != null)
            {
                // Deletes the service's table through HRDictionary using the id of the Table
                // object read from the service.
                HRDictionary.DeleteTable(DbUtils.ConnectionString, table.ID.ToString());
            }

		}

		/// <summary>
		/// 改变流程服务对应的流程
		/// </summary>
		/// <param name="oldProcesses">旧的流程集合</param>
		/// <param name="newProcess">新的流程</param>
		public void UpdateProcess(ProcessCollection oldProcesses, Process newProcess)
		{
			// The array is sized to the collection's count and filled by its CopyTo before all old
			// processes are replaced with the new one.
			Guid[] ids = new Guid[oldProcesses.Count];
			oldProcesses.CopyTo(ids);
			WorkflowEnactmentRuleService wfService = new WorkflowEnactmentRuleService();
			wfService.UpdateProcess(ids, newProcess.Id);
		}

	}
}
