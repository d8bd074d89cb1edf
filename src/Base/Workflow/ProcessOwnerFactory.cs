/*
 * Reads the owner rows of an approval process from HRMS_ServiceProcesses and turns owner ids into
 * display tables whose columns depend on the owner type code: 14 is handled as positions, 13 as
 * employees, 16 as jobs and 15 as organizational units. The two-argument GetProcessOwnerTypeList
 * builds on the one-argument query, and while building rows it calls DeleteProcessOwner for any
 * owner whose target can no longer be loaded. Writes are handed to a WorkflowEnactmentRuleService
 * created fresh for each call. Reads open a new DbInfo for each call, and Instance lazily holds
 * one shared factory.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessOwnerFactory
	{
		/// <summary>
		/// Shared factory, left null until Instance is first read.
		/// </summary>
		static private ProcessOwnerFactory _instance;

        /// <summary>
        /// The first read creates the factory and later reads return that same object, though the
        /// public constructor still allows separate instances.
        /// </summary>
        static public ProcessOwnerFactory Instance
		{
			get
			{
                if (_instance == null)
                {
                    _instance = new ProcessOwnerFactory();
                }
				return _instance;
			}
		}

		public ProcessOwnerFactory()
		{

		}

		/// <summary>
		/// Returns every owner row of the process, or null when there are none, so callers must
		/// test for null rather than for an empty table.
		/// </summary>
		public DataTable GetProcessOwner( Guid ProcessId )
		{
			DbInfo _dbInfo = new DbInfo();		
			string strSql = @"
					SELECT *
						FROM HRMS_ServiceProcesses
							WHERE ProcessId = ?
				";

			DataTable dt;
			_dbInfo.RunSelectCommand( strSql, out dt, DbUtils.MakeGuidInParam("ProcessId", ProcessId));
			if( dt.Rows.Count != 0)
			{
				return dt;
			}
			else
			{
				return null;
			}
			
		}

		/// <summary>
		/// Runs the same query as GetProcessOwner but always returns the table, even when it has no
		/// rows.
		/// </summary>
		public DataTable GetProcessOwnerType( Guid processId)
		{
            DbInfo _dbInfo = new DbInfo();
			string strSql = @"
					SELECT * 
						FROM HRMS_ServiceProcesses 
							WHERE ProcessId = ? 
						";

			DataTable dt;

			_dbInfo.RunSelectCommand( strSql, out dt, DbUtils.MakeGuidInParam("ProcessId", processId));
			return dt;		
			

		}

		/// <summary>
		/// Like GetProcessOwnerType, but leaves out rows whose ownerid equals the one fixed id
		/// written into the SQL.
		/// </summary>
		public DataTable GetProcessOwnerTypeList(Guid processId)
		{
            DbInfo _dbInfo = new DbInfo();
			string strSql = @"
					SELECT * 
						FROM HRMS_ServiceProcesses 
							WHERE ProcessId = ?  and ownerid<>'a65dcd2c-b76f-453b-b547-fab71b8e432c'
						";

			DataTable dt;

			_dbInfo.RunSelectCommand( strSql, out dt, DbUtils.MakeGuidInParam("ProcessId", processId));
			return dt;		
			

		}

		/// <summary>
		/// Builds a display table from a comma-separated id list without reading
		/// HRMS_ServiceProcesses. Each id must parse as a Guid or new Guid throws; an empty
		/// ownerIds splits into one empty element and so throws as well. An unrecognised ownerType
		/// yields a table with no columns and no rows.
		/// </summary>
		public DataTable GetProcessOwnerList(string ownerIds,string ownerType)
		{
			DataRow dr;
			DataTable dt = new DataTable();
			string[] ids = ownerIds.Split(',');
			if(ids != null || ids.Length != 0)
			{
				switch(ownerType)
				{
					case "14":
					    dt.Columns.Add(new DataColumn("position",typeof(string)));
						dt.Columns.Add(new DataColumn("positionOwner",typeof(string)));
						dt.Columns.Add(new DataColumn("ownerId",typeof(string)));
						for(int i = 0;i < ids.Length ; i++)
						{
                            string id = ids[i];
                            Position position = Position.GetPosition(new Guid(id));
                            if (position == null) continue;
							string name = position.Name;
							// Each owner of the position is appended as "( name ) ", so owners A
							// and B give "( A ) ( B ) ".
							string positionOwner = "";
							for(int m = 0; m != position.Owners.Count; m++)
							{
								positionOwner += "( " + position.Owners[m].Name + " ) ";
							}

							dr = dt.NewRow();
							dr[0] = name;
							dr[1] = positionOwner;
							dr[2] = id;
							dt.Rows.Add(dr);
							
						}
						break;
					case "13":
						dt.Columns.Add(new DataColumn("name",typeof(string)));
						dt.Columns.Add(new DataColumn("position",typeof(string)));
						dt.Columns.Add(new DataColumn("ownerId",typeof(string)));
						for(int i = 0;i < ids.Length ; i++)
						{
                            string id = ids[i];
                            Employee employee = Employee.GetEmployee(new Guid(id));
                            if (employee == null) continue;
							string name = employee.Name;

							string position = "";

							// Every position of the employee is bracketed the same way, with no
							// distinction for the primary one.
							for( int j = 0; j != employee.Positions.Count; j++)
							{
								position += "( " + employee.Positions[j].Name + " ) ";
							}

							dr = dt.NewRow();
							dr[0] = name;
							dr[1] = position;
							dr[2] = id;
							dt.Rows.Add(dr);
						}
						break;
					case "16":
						dt.Columns.Add(new DataColumn("job",typeof(string)));
						dt.Columns.Add(new DataColumn("ownerId",typeof(string)));
						for(int i = 0;i < ids.Length ; i++)
						{
                            string id = ids[i];
                            Job job = new Job(new Guid(id));
							string name = job.Name;

							dr = dt.NewRow();
							dr[0] = name;
							dr[1] = id;
							dt.Rows.Add(dr);
							
						}

						break;
					case "15":
						dt.Columns.Add(new DataColumn("unit",typeof(string)));
						dt.Columns.Add(new DataColumn("ownerId",typeof(string)));
						for(int i = 0;i < ids.Length ; i++)
						{
                            string id = ids[i];

							OrganizationalUnit org = OrganizationalUnit.GetOrganizationalUnit(new Guid(id));
                            if (org == null) continue;
							string name = org.Name;

							dr = dt.NewRow();
							dr[0] = name;
							dr[1] = id;
							dt.Rows.Add(dr);
							
						}
						break;
					
				}
			}
				return dt;
		}

		/// <summary>
		/// Lists the owners of a process with display names and prunes stale records while doing
		/// so. Rows come from the one-argument GetProcessOwnerTypeList, so the fixed excluded id
		/// never appears. A non-empty ownerType is applied to every row whatever its stored type;
		/// an empty one falls back to the ownerType of the first row. When the process has no rows,
		/// an empty table without columns is returned.
		/// </summary>
		public DataTable GetProcessOwnerTypeList(Guid processId,string ownerType)
		{
			
			DataRow dr;
			DataTable dt = GetProcessOwnerTypeList(processId);
			DataTable dts = new DataTable();
			if ( dt != null && dt.Rows.Count != 0 )
			{
				string processOwner = "";
				if(ownerType != "")
				{
					processOwner = ownerType;
					
				}
				else
				{
					processOwner = dt.Rows[0]["ownerType"].ToString();
				}
				switch(processOwner)
				{
						case "14":
							dts.Columns.Add(new DataColumn("position",typeof(string)));
							dts.Columns.Add(new DataColumn("positionOwner",typeof(string)));
							dts.Columns.Add(new DataColumn("ownerId",typeof(string)));
							for(int i = 0;i != dt.Rows.Count ; i++)
							{
								string ownerId = dt.Rows[i]["ownerId"].ToString();
								// When the position cannot be loaded, no row is added and the
								// record is deleted by owner and service. The returned table can
								// therefore have fewer rows than the query, and the database is
								// changed during what looks like a read.
								Position position = Position.GetPosition(new Guid(ownerId));
								string name = "";
								string positionOwner = "";
								if( position != null)
								{
									name = position.Name;
									for(int m = 0; m != position.Owners.Count; m++)
									{
										positionOwner += "( " + position.Owners[m].Name + " ) ";
									}
									dr = dts.NewRow();
									dr[0] = name;
									dr[1] = positionOwner;
									dr[2] = ownerId;
									dts.Rows.Add(dr);
								}
								else
								{
									//Position不存在，则删除该Position审批组记录
									ProcessOwnerFactory.Instance.DeleteProcessOwner(new Guid(dt.Rows[i]["ownerId"].ToString()),new Guid(dt.Rows[i]["serviceId"].ToString()));
								}
							}
						break;
						case "13":
							dts.Columns.Add(new DataColumn("name",typeof(string)));
							dts.Columns.Add(new DataColumn("position",typeof(string)));
							dts.Columns.Add(new DataColumn("ownerId",typeof(string)));
							for(int i = 0;i != dt.Rows.Count ; i++)
							{
								string ownerId = dt.Rows[i]["ownerId"].ToString();
								Employee employee = Employee.GetEmployee(new Guid(ownerId));
								string name = "";
								string position = "";
								if( employee != null)
								{
									name = employee.Name;

									// The primary position's name comes first, then every other
									// position is appended after a comma with the HRResource text
									// added. For example, primary Clerk with a second position
									// Auditor gives "Clerk,Auditor" followed by that text.
									for(int j=0;j!=employee.Positions.Count;j++)
									{
										if(employee.Positions[j].ID == employee.PrimaryPosition.ID)
										{
											position += employee.Positions[j].Name;
										}
									}

									for(int j=0;j!=employee.Positions.Count;j++)
									{
										if(employee.Positions[j].ID != employee.PrimaryPosition.ID)
										{
											//兼职
											position += "," + employee.Positions[j].Name + HRResource.GetResource("[兼职] ","009004025515");
										}
									}
									
									dr = dts.NewRow();
									dr[0] = name;
									dr[1] = position;
									dr[2] = ownerId;
									dts.Rows.Add(dr);
								}
								else
								{
									//Employee不存在，则删除该Employee审批组记录
									ProcessOwnerFactory.Instance.DeleteProcessOwner(new Guid(dt.Rows[i]["ownerId"].ToString()),new Guid(dt.Rows[i]["serviceId"].ToString()));
								}
							}
						break;
						case "16":
							dts.Columns.Add(new DataColumn("job",typeof(string)));
							dts.Columns.Add(new DataColumn("ownerId",typeof(string)));
							for(int i = 0;i != dt.Rows.Count ; i++)
							{
								string ownerId = dt.Rows[i]["ownerId"].ToString();
								Job job = new Job(new Guid(ownerId));
								string name = "";

								if( job != null)
								{
									name = job.Name;
									dr = dts.NewRow();
									dr[0] = name;
									dr[1] = ownerId;
									dts.Rows.Add(dr);
								}
								else
								{
									//Job不存在，则删除该Job审批组记录
									ProcessOwnerFactory.Instance.DeleteProcessOwner(new Guid(dt.Rows[i]["ownerId"].ToString()),new Guid(dt.Rows[i]["serviceId"].ToString()));
								}	
							}

						break;
						case "15":
							dts.Columns.Add(new DataColumn("unit",typeof(string)));
							dts.Columns.Add(new DataColumn("ownerId",typeof(string)));
							for(int i = 0;i != dt.Rows.Count ; i++)
							{
								string ownerId = dt.Rows[i]["ownerId"].ToString();
								// Organizational units are checked with Exists before loading; a
								// missing unit and a unit that loads as null both lead to the same
								// deletion.
								if(OrganizationalUnit.Exists(new Guid(ownerId)))
								{
                                  
									OrganizationalUnit org = OrganizationalUnit.GetOrganizationalUnit(new Guid(ownerId));
									string name = "";
									if( org != null)
									{
										name = org.Name;
										
										dr = dts.NewRow();
										dr[0] = name;
										dr[1] = ownerId;
										dts.Rows.Add(dr);
									}
									else
									{
										//OrganizationalUnit不存在，则删除该OrganizationalUnit审批组记录
										ProcessOwnerFactory.Instance.DeleteProcessOwner(new Guid(dt.Rows[i]["ownerId"].ToString()),new Guid(dt.Rows[i]["serviceId"].ToString()));
									}
								}
								else
								{
									ProcessOwnerFactory.Instance.DeleteProcessOwner(new Guid(dt.Rows[i]["ownerId"].ToString()),new Guid(dt.Rows[i]["serviceId"].ToString()));
								}
								
							}
						break;
					
				}
				return dts;
			}
			else
			{
				return dts;
			}
		}

		/// <summary>
		/// Hands the insert to WorkflowEnactmentRuleService; ownerType is an int here but a string
		/// in the queries and in IsInOtherProcess.
		/// </summary>
		public void CreateProcessOwner(  Guid serviceId, Guid processId, Guid ownerId, int ownerType)
		{
			WorkflowEnactmentRuleService _service = new WorkflowEnactmentRuleService();
            _service.CreateProcessOwner(serviceId, processId, ownerId, ownerType);
		}

		/// <summary>
		/// Passes the new type and the process id straight to the service.
		/// </summary>
		public void UpdateProcessOwnerType( string ownerType, Guid processId)
		{
			WorkflowEnactmentRuleService _service = new WorkflowEnactmentRuleService();
            _service.UpdateProcessOwnerType(ownerType, processId);
		}
		/// <summary>
		/// Deletes by the owner and service pair, not by process; GetProcessOwnerTypeList calls
		/// this for owners that can no longer be loaded.
		/// </summary>
		public void DeleteProcessOwner( Guid ownerId, Guid serviceId )
		{
			WorkflowEnactmentRuleService _service = new WorkflowEnactmentRuleService();
            _service.DeleteProcessOwner(ownerId, serviceId);
		}
		/// <summary>
		/// True when any row already links this owner and type to the service, whatever its
		/// process; ownerType is sent as an NVarChar of up to 50 characters.
		/// </summary>
		public bool IsInOtherProcess(Guid ownerId, string ownerType ,  Guid serviceId )
		{
            DbInfo _dbInfo = new DbInfo();
			string strSql = @"
					SELECT * 
						FROM HRMS_ServiceProcesses 
							WHERE (ownerId = ?) and (ownerType = ?) and (serviceId=?)
						";

			DataTable dt;

			_dbInfo.RunSelectCommand( strSql, out dt, DbUtils.MakeGuidInParam("ownerId", ownerId),DbUtils.MakeNVarCharInParam("ownerType",ownerType,50),DbUtils.MakeGuidInParam("serviceId",serviceId));
			if(dt.Rows.Count!=0)
			{
				return true;
			}
			else
			{
				return false;			
			}

		}
	}
}
