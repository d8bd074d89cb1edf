/*
 * Reads and writes workflow process instances: the lookups and list queries read the
 * Wf_ProcessInstances table, alone or joined to run-time, business-form and organisation tables,
 * through DbUtils. They return the rows as ProcessInstance objects, ProcessInstanceCollection
 * objects or raw DataTables. Creating, deleting and updating instances and their form, instance
 * and variant data go through a new WorkflowExecuteRuleService on each call. Callers reach the
 * class through the lazily built shared Instance, and the creation paths reload the new row
 * through that same Instance once the service has written it. The per-service list queries build
 * SQL text from templates, a pipe-separated 'where|orderby' condition string and
 * @agree#/@disagree# tokens, which HandleCondition expands into state tests on the run object and
 * the joined business row.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// Apart from the cached schema layout, the class keeps no state between calls, so its query
	/// methods can be called in any order on the shared Instance.
	/// </summary>
	public class ProcessInstanceFactory
	{
		/// <summary>
		/// The one shared object, created on first read of Instance and then kept for the life of
		/// the process.
		/// </summary>
		private static ProcessInstanceFactory _instance;
		/// <summary>
		/// Column layout built once by SchemaTable and never handed out directly, only as a clone.
		/// </summary>
		private DataTable dt;

		public static ProcessInstanceFactory Instance
		{
			get
			{
				// The first access creates the object; every later read returns that same object.
				if(_instance==null) 
				{
					_instance=new ProcessInstanceFactory(); 
				}
				return _instance;
			}
		}

		/// <summary>
		/// Gives an empty table whose six object-typed columns mirror the Wf_ProcessInstances
		/// fields that callers fill in.
		/// </summary>
		public DataTable SchemaTable
		{
			get
			{
				// The layout is built only on the first call and cached in dt.
				if (dt == null)
				{
					dt = new DataTable();
					dt.Columns.Add("Id", typeof(object));
					dt.Columns.Add("DefinitionId", typeof(object));
					dt.Columns.Add("InstanceData", typeof(object));
					dt.Columns.Add("State", typeof(object));
					dt.Columns.Add("FormData", typeof(object));
					dt.Columns.Add("CreationTime", typeof(object));
				}
				// Clone copies the columns but no rows, so each caller gets its own empty table
				// and can add rows without touching the cache or other callers' copies.
				return dt.Clone();
			}

		}

		/// <summary>
		/// Pattern:根据ProcessInstanceID返回processInstance对象
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public ProcessInstance GetProcessInstance(Guid Id)
		{

			// The ? placeholder is filled by the single Guid parameter passed to RunSelectCommand
			// below.
			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE Id = ?\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("Id", Id)
				);

			// Only the first row is wrapped in a ProcessInstance; when no row matches, the caller
			// gets null rather than an exception.
			if(dataTable.Rows.Count!=0)
			{
				return new ProcessInstance(dataTable.Rows[0]);
			}

			return null;

		}

		/// <summary>
		/// Pattern:判断一个ProcessInstance ID是否存在
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public bool Exists(Guid Id)
		{
			string sqlString="\r\n\t\t\t\t\tSELECT count(*) \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE Id = ?\r\n\t\t\t\t";

			int count;
			
			// The scalar count comes back as object and is unboxed to int; any non-zero count
			// means a row with that id exists.
			count=(int)DbUtils.RunScalarCommand(sqlString,
				DbUtils.MakeGuidInParam("Id", Id)
				);

			if(count!=0)
			{
				return true;
			}

			return false;

		}

		/// <summary>
		/// 返回具体的processId的指定条件以下记录数
		/// Select count(*) From Wf_ProcessInstances Where DefinitionID=Id
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public int GetProcessInstanceCount(Guid Id)
		{
			// Counts the instances created from the given definition id, not an instance with that
			// id; the result is zero when the definition has none.
			string sqlString="\r\n\t\t\t\t\tSELECT count(*)\r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE DefinitionId = ?\r\n\t\t\t\t";

			int ProcessInstanceCount;
			
			ProcessInstanceCount=(int)DbUtils.RunScalarCommand(sqlString,
				DbUtils.MakeGuidInParam("DefinitionId", Id)
				);

			return ProcessInstanceCount;

		}

		/// <summary>
		/// 返回流程实例对应的数据
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public string GetProcessInstanceInstanceData(Guid Id)
		{
			string sqlString="\r\n\t\t\t\t\tSELECT InstanceData\r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE Id = ?\r\n\t\t\t\t";

			string InstanceData;
			
			// If RunScalarCommand returns null, the cast to string passes the null through to the
			// caller.
			InstanceData=(string)DbUtils.RunScalarCommand(sqlString,
				DbUtils.MakeGuidInParam("Id", Id)
				);

			return InstanceData;

		}
		
		/// <summary>
		/// Same single-column lookup as GetProcessInstanceInstanceData, reading the FormData column
		/// instead.
		/// </summary>
		public string GetProcessInstanceFormData(Guid Id)
		{
			string sqlString="\r\n\t\t\t\t\tSELECT FormData\r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE Id = ?\r\n\t\t\t\t";

			string FormData;
			
			FormData=(string)DbUtils.RunScalarCommand(sqlString,
				DbUtils.MakeGuidInParam("Id", Id)
				);

			return FormData;

		}



		/// <summary>
		/// 删除一个流程的所有流程实例
		/// </summary>
		/// <param name="process"></param>
		public void RemoveProcessInstance(Process process)
		{
            // A null process is ignored here, whereas DropProcessInstance(Process) reads
            // process.Id without a check.
            if (process == null) {
                return;
            }
            WorkflowExecuteRuleService localservice = new WorkflowExecuteRuleService();
            // The service deletes every instance of the definition in one call, keyed by the
            // definition id, not by an instance id.
            localservice.DropProcesssAllInstance(process.Id);

		}

		/// <summary>
		/// Deletes a single instance by its id through the service.
		/// </summary>
		public void DropProcessInstance(Guid Id)
		{
			WorkflowExecuteRuleService localservice=new WorkflowExecuteRuleService();
			localservice.DropProcessInstance(Id);
		}

		/// <summary>
		/// Makes the same service call as RemoveProcessInstance, so every instance of the
		/// definition is removed, not just one; a null process throws NullReferenceException when
		/// process.Id is read.
		/// </summary>
		public void DropProcessInstance(Process process)
		{
            WorkflowExecuteRuleService localservice = new WorkflowExecuteRuleService();
            localservice.DropProcesssAllInstance(process.Id);
		}

		/// <summary>
		/// Delegates to the Guid overload with the instance's own id; a null instance throws when
		/// Id is read.
		/// </summary>
		public void DropProcessInstance(ProcessInstance processInst)
		{
			DropProcessInstance(processInst.Id);
		}

		/// <summary>
		/// Passes the id text to the service unchanged; this method does not split or check it.
		/// </summary>
		public void DropProcessInstance(string Ids)
		{
			WorkflowExecuteRuleService localservice=new WorkflowExecuteRuleService();
			localservice.DropProcessInstance(Ids);
		}

        /// <summary>
        /// Creates an instance under an id chosen by the caller. A null process throws
        /// ArgumentNullException and UnderRevision throws WorkflowException. Unlike the overload
        /// below, UnderTest is not routed separately and takes the regular path.
        /// </summary>
        internal ProcessInstance CreateProcessInstance(Guid toCreatedID, Process process)
        {
            if (process == null) {
                throw new ArgumentNullException("process");
            }

            switch (process.PublicationStatus) {
                case PublicationStatus.UnderRevision: {
                    throw new WorkflowException("can not create a underRevision process's instance.");
                }
                default: {
                    return CreateProcessInstanceInternal(toCreatedID,process);
                }
            }
        }

		/// <summary>
		/// Creates an instance under an id assigned by the service. A null process throws
		/// ArgumentNullException and UnderRevision throws WorkflowException. UnderTest goes to
		/// CreateTestProcessInstanceInternal, and every other status goes to
		/// CreateProcessInstanceInternal.
		/// </summary>
		internal ProcessInstance CreateProcessInstance(Process process)
		{
			if(process==null) {
				throw new ArgumentNullException("process");
			}

			switch(process.PublicationStatus) 
			{
				case PublicationStatus.UnderRevision:
				{
					throw new WorkflowException("can not create a underRevision process's instance.");
				}
				case PublicationStatus.UnderTest:
				{
					return CreateTestProcessInstanceInternal(process);
				}
				default:
				{
					return CreateProcessInstanceInternal(process);
				}
			}
		}
		
		/// <summary>
		/// The service writes the new instance and returns its id. The instance is then read back
		/// from Wf_ProcessInstances, so the result reflects the stored row and is null if that row
		/// cannot be found.
		/// </summary>
		private ProcessInstance CreateTestProcessInstanceInternal(Process process)
		{
			WorkflowExecuteRuleService localservice = new WorkflowExecuteRuleService();
			Guid InstanceId = localservice.CreateProcessInstance(process.Id, null, 0);
			return ProcessInstanceFactory.Instance.GetProcessInstance(InstanceId);
		}

        private ProcessInstance CreateProcessInstanceInternal(Guid toCreatedID, Process process)
        {
            WorkflowExecuteRuleService localservice = new WorkflowExecuteRuleService();
            // The service's return value is not used because the id is already known; the instance
            // is reloaded by toCreatedID.
            localservice.CreateProcessInstance(toCreatedID, process.Id, null, 0);
            return ProcessInstanceFactory.Instance.GetProcessInstance(toCreatedID);
        }

		/// <summary>
		/// Same create-then-reload sequence as the test path, keyed on the id that the service
		/// returns.
		/// </summary>
		private ProcessInstance CreateProcessInstanceInternal(Process process)
		{
			WorkflowExecuteRuleService localservice = new WorkflowExecuteRuleService();
			Guid InstanceId = localservice.CreateProcessInstance(process.Id, null, 0);
			return ProcessInstanceFactory.Instance.GetProcessInstance(InstanceId);
		}

		/// <summary>
		/// 用于审批流查询
		/// </summary>
		/// <param name="process">审批流</param>
		/// <param name="startActor">申请人</param>
		/// <param name="checkActor">当前处理人</param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(Process process, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User startActor, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User checkActor)
		{
			// Defaults logicRelation to true, so both actor tests must pass.
			return GetProcessInstanceList(process, startActor, checkActor, true);
		}
		/// <summary>
		/// Filters instances in memory by who started them and who handles them. With logicRelation
		/// true, a null actor matches everything and both tests must pass. With it false, a null
		/// actor matches nothing and either test is enough, so two nulls give an empty result.
		/// Example with logicRelation false, startActor X and checkActor null: an instance started
		/// by X is added at once; any other instance is dropped because canAdd2 ends up false.
		/// </summary>
		public ProcessInstanceCollection GetProcessInstanceList(Process process, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User startActor, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User checkActor, bool logicRelation)
		{
			ProcessInstanceCollection rst=new ProcessInstanceCollection();
			ProcessInstanceCollection pic=null;
			//条件1
			if(process==null)
			{
				// With no process, every instance in the table is loaded and then filtered here,
				// so the work grows with the whole table.
				pic=Instance.GetProcessInstanceList();
			}
			else
			{
				pic=Instance.GetProcessInstanceList(process);
			}
			bool canAdd1;
			bool canAdd2;

			foreach (ProcessInstance temPic in pic)
			{
				//当启动人为空时
				if(startActor==null)
				{
					// startActor is null in this branch, so canAdd1 simply equals logicRelation: a
					// wildcard under AND, a non-match under OR.
					canAdd1=(startActor==null)?logicRelation:false; 
				}
				else
				{
					// The start test looks only at the actors of the start activity; an instance
					// without one fails the test.
					if(temPic!=null && temPic.StartActivityInstance !=null  && temPic.StartActivityInstance.Actors!=null  &&  temPic.StartActivityInstance.Actors.Contains(startActor))
					{
						canAdd1=true;	
					}
					else 
					{
						canAdd1=false;
					}
				}
				// Under AND this block is entered only when the start test passed; under OR it is
				// always entered.
				if(canAdd1 ||  !logicRelation)
				{
					// OR with a start match: the instance is added without checking the handlers.
					if(!logicRelation && canAdd1!=false)
					{
						rst.Add(temPic);
					}
					else
					{
						if(checkActor==null)
						{
							// Same rule for the handler as for the starter: a wildcard under AND,
							// a non-match under OR.
							canAdd2=(checkActor==null)?logicRelation:false; 
						}
						else
						{
							// Handlers are searched among the non-start activities; the start
							// activity is removed from the collection returned by
							// ActivityInstances before the loop.
							ActivityInstanceCollection aic=temPic.ActivityInstances;
							if(temPic.StartActivityInstance!=null)
							{
								aic.Remove(temPic.StartActivityInstance);
							}
							canAdd2=false;
							// The loop does not stop at the first hit; any activity whose actors
							// contain checkActor sets canAdd2.
							foreach (ActivityInstance ai in aic)
							{
								if(ai.Actors.Contains(checkActor))
								{
									canAdd2=true;
								}
							}
						}
						// Under AND, canAdd1 is already true here, so the handler flag alone
						// decides.
						if(logicRelation)
						{
							if(canAdd1)
							{
								if(canAdd2)
								{
									rst.Add(temPic);
								}
							}
						}
						else
						{
							// Under OR, canAdd1 is always false at this point, so the handler test
							// alone decides.
							if(canAdd1 || canAdd2)
							{
								rst.Add(temPic);	
							}
						}



					}
				}
			}
			return rst;
		}

		/// <summary>
		/// Pattern:根据一个审批流程或者返回内部所有的流程实例记录
		/// </summary>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(Process process)
		{
			// Instances of one definition, newest first; a null process throws when process.Id is
			// read.
			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE DefinitionId = ?\r\n\t\t\t\t\t\t\t\tOrder by CreationTime desc\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("DefinitionId", process.Id)
				);

			return new ProcessInstanceCollection(dataTable);

		}
		/// <summary>
		/// 按传入的sql语句查询
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="noUse"></param>
		/// <returns></returns>
		public DataTable GetProcessInstanceList(string sqlString, int noUse)
		{
			// Runs the caller's SQL text as given. The int is not read; it only sets this overload
			// apart from the one that takes a string of ids.
			DataTable dataTable;
			DbUtils.RunSelectCommand(sqlString, out dataTable);

			return dataTable;

		}

		/// <summary>
		/// Pattern:返回所有流程实例记录
		/// </summary>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList()
		{

			// Every instance regardless of definition, newest first.
			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tOrder by CreationTime desc\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable);

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// 返回一个单据可用于查询的数据
		/// </summary>
		/// <param name="serviceId"></param>
		/// <param name="bizTable"></param>
		/// <param name="condition">顺序不可以改,condition1|condition2</param>
		/// <returns></returns>
		public DataTable GetProcessInstanceList(Guid serviceId,string bizTable,string condition)
		{
			// Builds the status list for one service's instances in four steps. If the business
			// table is not given, it is found from the service. The table name picks the join
			// column. The condition string fills in the WHERE and ORDER BY parts. The service id
			// is bound as a parameter.
			string sqlString;

			//查询单据的表名
			if(bizTable==null)
			{
				// First lookup: the system table registered for the service through
				// HRMS_Services.tableid.
				sqlString="select sys_table_name from hrms_tables a\r\n\t\t\t\t\t\t\t\tinner join HRMS_Services b on a.id=b.tableid\r\n\t\t\t\t\t\t\t\twhere b.id=?";

				object obj=DbUtils.RunScalarCommand(sqlString,Isolation.None,DbUtils.MakeGuidInParam("id",serviceId));
				
				// With no registered table, the method falls back to the service's handlerid,
				// which maps to a fixed set of business tables.
				if(obj==null)
				{
					sqlString="select handlerid from hrms_services where id=?";
					obj=DbUtils.RunScalarCommand(sqlString,Isolation.None,DbUtils.MakeGuidInParam("id",serviceId));
					if(obj==null)
						return null;
					else
					{
						// handlerid must be stored as an integer for this unboxing. Values other
						// than 1 to 7 return null, and so does a missing handler.
						int i=(int)obj;
						switch(i)
						{
							case 1:
								bizTable="Wf_biz_VacationInfo";
								break;
                            case 2:
                                bizTable = "Wf_biz_EmployeeIndueInfo";
                                break;
							case 3:
								bizTable="Wf_biz_DimissionInfo";
								break;
							case 4:
								bizTable="Wf_biz_RedployInfo";
								break;
							case 5:
								bizTable="Wf_biz_FireInfo";
								break;
							case 6:
								bizTable="Wf_biz_RetireInfo";
								break;
							case 7:
								bizTable="Wf_biz_ConfirmVacationInfo";
								break;
							default:
								return null;
						}
					}

				}
				else
				{
					bizTable=obj.ToString();
				}
			}

			//单据对应的实例数据表中的字段

			string instDataTableName;		//实例数据表中的实例数据的字段名称
			// The match ignores case. These five tables link to the instance through processinsid,
			// hr_wf_bill through FBillID, and any other table, including the fire and retire
			// tables, through id.
			switch(bizTable.ToLower())
			{
				case "wf_biz_vacationinfo":
                case "wf_biz_redployinfo":
                case "wf_biz_confirmvacationinfo":
                case "wf_biz_employeeindueinfo":
                case "wf_biz_dimissioninfo":
						instDataTableName="processinsid";
						break;
				case "hr_wf_bill":
						instDataTableName="FBillID";
						break;
				default:
						instDataTableName="id";
						break;
			}

			//添加查询条件
			sqlString="\r\n\t\t\t\t\tSELECT d.Id, d.DefinitionId, d.InitiatorEmId, d.CreationTime,\r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then case when h.{1} is null then case when d.InstanceData is not null then case d.state when 4 then '"+Common.HRResource.GetResource("不同意","009015026557")+"' \r\n\t\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("同意","009015026556")+"' end \r\n\t\t\t\t\t\t\t\t\telse CASE WHEN b.FormId IS NULL THEN '"+Common.HRResource.GetResource("同意","009015026556")+"' ELSE '"+Common.HRResource.GetResource("不同意","009015026557")+"' END end \r\n\t\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("同意","009015026556")+"' end \r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("终止","009015026555")+"' \r\n\t\t\t\t\t\t\t\twhen 'open.running' then '"+Common.HRResource.GetResource("审批中","009015026554")+"' \r\n\t\t\t\t\t\t\t\twhen 'open.not_running.suspended' then '"+Common.HRResource.GetResource("挂起","009015026559")+"'\r\n\t\t\t\t\t\t\t\twhen 'open.not_running.not_started' then '"+Common.HRResource.GetResource("未开始","009015026558")+"'\r\n\t\t\t\t\t\t\tend as Status,HM_Employees.Name AS EmployeeName,ORG_Position.Name AS PositionName\r\n\t\t\t\t\tFROM Wf_ProcessInstances d \r\n                        inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tINNER JOIN HM_Employees ON HM_Employees.EM_ID = d.InitiatorEmId\r\n\t\t\t\t\t\tINNER JOIN ORG_Position_Employee ON ORG_Position_Employee.EMID = HM_Employees.EM_ID AND IsPrimary = 1\r\n\t\t\t\t\t\tINNER JOIN ORG_Position ON ORG_Position.ID = ORG_Position_Employee.PositionID\r\n\t\t\t\t\t\tleft join {0} h on h.{1}=d.id\r\n\t\t\t\t\tWhere b.FServiceID= ?\r\n\t\t\t\t\t{2} {3}\r\n\t\t\t\t";

			// The template takes {0} as the business table, {1} as its join column, {2} as extra
			// WHERE text and {3} as the ORDER BY. An empty condition becomes '|' so that Split
			// yields two parts. Any other condition must contain a '|' or strs[1] is out of range,
			// and a null condition throws on Split.
			if(condition=="")
				condition="|";
			string[]strs=condition.Split('|');
			if(strs[0]!="")
			{
				// The WHERE part is wrapped in parentheses so that an OR inside it stays under the
				// service filter. Example: "a.fstate = '@agree#'|" gives " and (a.fstate =
				// '@agree#')" before the tokens are expanded.
				strs[0]=" and ("+strs[0]+")";
			}
			if(strs[1]!="")
			{	
				// Sorting on a.fstate is redirected to the computed Status alias, so the list
				// sorts by the label it shows. The replacement is case-sensitive, so 'A.FState' is
				// left as it is.
				if(strs[1].IndexOf("a.fstate")!=-1)
				{
					strs[1]=strs[1].Replace("a.fstate","Status");
				}
				strs[1]=" order by "+strs[1];
			}
			else
			{
				// Without an order part, the newest instances come first.
				strs[1]="Order by d.CreationTime desc";
			}

			// In the template, a completed run with a business row shows as agree. Without that
			// row, instances with InstanceData use state 4 for disagree, and the others use the
			// definition's FormId. Only strs[0] passes through HandleCondition, and its search for
			// 'a.fstate' is case-sensitive because this overload does not lower the text first.
			string sql=String.Format(sqlString,
				bizTable,instDataTableName,HandleCondition(strs[0]),strs[1]);


			DataTable dataTable;
			// Only the FServiceID placeholder is a parameter; the table, the column and the
			// condition are already part of the SQL text.
			DbUtils.RunSelectCommand(sql, Isolation.None, out dataTable, DbUtils.MakeGuidInParam("ServiceID", serviceId));
			return dataTable;
		}

		/// <summary>
		/// Returns the list for one service and, through dt2, the assignees with FStatus 2 for each
		/// listed instance. The service id selects one of several templates, each joining its own
		/// business table on h.id and exposing its own columns. An unknown id falls back to a
		/// template built from the initiator's primary position. condition must not be null.
		/// </summary>
		public DataTable GetProcessInstanceList(string serviceId,string condition,out DataTable dt2)
		{
            
			// dt2 is assigned first so the out parameter is set on every return path.
			dt2=null;
			string sqlString="";
			
			// Upper-casing the id lets the match work whatever the case of the id text.
			switch (serviceId.ToUpper())
			{
				case "F0BE0253-9325-49BD-810F-7D81A5FAFD55": //请假
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.emplyeename,h.positionname,h.orgunitname,h.VacationType,h.BeginTime,h.EndTime, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_VacationInfo h on h.id=d.id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// Generic column names in the condition are renamed to the names each template
					// exposes; this vacation table spells the column emplyeename. The renames are
					// plain case-sensitive text replacements and run before the condition is
					// lowered.
					condition=condition.Replace("h.employeename","h.emplyeename");
					break;
				case "E868EBFA-3527-46DD-90E3-1B19B05F4BEA": //销假
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.emplyeename,h.positionname,h.orgunitname,h.VacationType,h.BeginTime,h.EndTime, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_ConfirmVacationInfo h on h.id=d.id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					break;
                case "0FD0D226-6C6C-47DF-83E0-CC138203C18B": //试用期
                    sqlString = "\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,h.positionname,h.ApplicationDate,\r\n\t\t\t\t\t\t\th.deptname,convert(char(10),h.Entrydate) + '-' +convert(char(10),h.IndueDate) as tryusedate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_EmployeeIndueInfo h on h.id=d.id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
                    break;
                case "859816B9-5CB7-4B6D-9D06-63E61AF0F06D": //离职申请
					sqlString="\r\n\t\t\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,h.positionname,h.deptname,\r\n\t\t\t\t\t\t\t\th.DimissionType,h.Dimissiondate,c.Name as Reason, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_DimissionInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join HM_EM_Code_DimmissionReason c on c.ID=h.reason\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					break;
				case "E0C8A753-D8E6-4224-AF80-9751D09A2120": //开除申请
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,h.position,h.unit,\r\n\t\t\t\t\t\t\th.FireType,c.Name as Reason,h.Firedate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_FireInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join HM_EM_Code_DimmissionReason c on c.ID=h.firereason\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// This table names its position column h.position, so position filters are
					// redirected there.
					condition=condition.Replace("h.positionname","h.position");
					break;
				case "01BE7EE3-81FA-4542-BB1C-82C2477F428C": //退休申请
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,h.position,h.unit,\r\n\t\t\t\t\t\t\td.CreationTime,h.RetireType,c.Name as Reason,h.retiredate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_RetireInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join HM_EM_Code_DimmissionReason c on c.ID=h.retirereason\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					condition=condition.Replace("h.positionname","h.position");
					break;
				case "B313C077-9F2E-4229-A385-88F26E8A8383": //调动申请
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,e.Name as Applicant,\r\n\t\t\t\t\t\t\td.CreationTime,h.RedployType,h.reason as Reason,h.RedployDate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_RedployInfo h on h.id=d.id\r\n\t\t\t\t\t\tinner join hm_employees e on d.Initiatoremid=e.em_id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// The employee filter here targets the initiator's name from hm_employees, and
					// the position filter targets the b_positionname column.
					condition=condition.Replace("h.positionname","h.b_positionname");
					condition=condition.Replace("h.employeename","e.Name");
					break;
				case "68074E60-F860-414D-A846-D206B0834A8D": //离境
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,h.position,h.unitname,\r\n\t\t\t\t\t\t\te.name as typename,c.Name as Reason,h.inUnActivatedServicedate as todate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\t    FROM Wf_ProcessInstances d \r\n                        inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_InUnActivatedServiceInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join HM_EM_Code_InUnActServReason c on c.ID=h.inUnActivatedServiceReason\r\n                        left join Wf_biz_InUnActivatedServiceType e on e.id=h.inUnActivatedServiceType\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					condition=condition.Replace("h.positionname","h.position");
					break;
				case "F2441AB5-E15E-4E2C-844C-FC2E7E28AAAD": //归(复)职
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,e.Name as Applicant,\r\n\t\t\t\t\t\t\td.CreationTime,\r\n                            case '"+Common.HRResource.GetCultureInfo().Name.ToLower()+"'\r\n\t\t\t\t\t\t         when 'en' then c.fname_en\r\n\t\t\t\t\t             when 'zh-cht' then c.fname_cht\r\n\t\t\t\t                 else c.fname\r\n\t\t\t\t\t\t\tend as typename,cast(h.InActiveServiceReason as nvarchar(100)) as Reason,h.InActiveServiceDate as todate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_InActiveServiceInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join hr_base_publiccode c on c.fID=h.InActiveServiceType\r\n\t\t\t\t\t\tinner join hm_employees e on d.Initiatoremid=e.em_id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					condition=condition.Replace("h.positionname","h.b_positionname");
					condition=condition.Replace("h.employeename","e.Name");
					break;
				case "9921E892-A3D2-4876-A899-4BEF52F469E3": //调出
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,e.Name as Applicant,\r\n\t\t\t\t\t\t\td.CreationTime,\r\n                            case '"+Common.HRResource.GetCultureInfo().Name.ToLower()+"'\r\n\t\t\t\t\t\t         when 'en' then c.fname_en\r\n\t\t\t\t\t             when 'zh-cht' then c.fname_cht\r\n\t\t\t\t                 else c.fname\r\n\t\t\t\t\t\t\tend as typename,cast(h.transferoutReason as nvarchar(100)) as Reason,h.transferoutDate as todate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_TransferOutInfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join hr_base_publiccode c on c.fID=h.transferoutType\r\n\t\t\t\t\t\tinner join hm_employees e on d.Initiatoremid=e.em_id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// This template filters positions on a_positionname and employees on the
					// initiator's name.
					condition=condition.Replace("h.positionname","h.a_positionname");
					condition=condition.Replace("h.employeename","e.Name");
					break;
				case "3DA11C5D-F378-45DA-B27A-7FD587DFA266": //调入
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,e.Name as Applicant,\r\n\t\t\t\t\t\t\td.CreationTime,h.transferinDate as todate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join Wf_biz_TransferinInfo h on h.id=d.id\r\n\t\t\t\t\t\tinner join hm_employees e on d.Initiatoremid=e.em_id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// Here position filters use c_positionname.
					condition=condition.Replace("h.positionname","h.c_positionname");
					condition=condition.Replace("h.employeename","e.Name");
					break;
				case "ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212": //再入职
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,h.employeename,e.Name as Applicant,\r\n\t\t\t\t\t\t\td.CreationTime,\r\n                            case '"+Common.HRResource.GetCultureInfo().Name.ToLower()+"'\r\n\t\t\t\t\t\t         when 'en' then c.fname_en\r\n\t\t\t\t\t             when 'zh-cht' then c.fname_cht\r\n\t\t\t\t                 else c.fname\r\n\t\t\t\t\t\t\tend as typename,cast(h.reengageReason as nvarchar(100)) as Reason,h.reengageDate as todate, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join wf_biz_reengageinfo h on h.id=d.id\r\n\t\t\t\t\t\tleft join hr_base_publiccode c on c.fID=h.transferoutType\r\n\t\t\t\t\t\tinner join hm_employees e on d.Initiatoremid=e.em_id\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					condition=condition.Replace("h.positionname","h.b_positionname");
					condition=condition.Replace("h.employeename","e.Name");
					break;
				default:
					sqlString="\r\n\t\t\t\t\tSELECT distinct d.Id, d.DefinitionId,c.name as applicant,e.name as positionname, \r\n\t\t\t\t\t\t\tcase a.FState \r\n\t\t\t\t\t\t\t\twhen 'closed.completed' then '"+Common.HRResource.GetResource("同意","009015026556")+"'\r\n\t\t\t\t\t\t\t\twhen 'closed.terminated' then '"+Common.HRResource.GetResource("退回","009004052237")+"' \r\n\t\t\t\t\t\t\t\telse '"+Common.HRResource.GetResource("审批中","009015026554")+"'\r\n\t\t\t\t\t\t\tend as Status, d.InitiatorEmId, d.CreationTime\r\n\t\t\t\t\tFROM Wf_ProcessInstances d inner join t_Wf_defProcess b ON b.FProcessID = d.DefinitionID\r\n\t\t\t\t\t\tinner join t_wf_runobject a on a.FKey=d.Id\r\n\t\t\t\t\t\tinner join hm_employees c on c.em_id=d.InitiatorEmId\r\n\t\t\t\t\t\tinner join ORG_Position_Employee f on f.emid=c.em_id and f.IsPrimary=1\r\n\t\t\t\t\t\tinner join org_position e on e.id=f.positionid\r\n\t\t\t\t\tWhere b.FServiceID= '{0}' {1} {2}";
					// Fallback template: the applicant is the initiator and positionname is the
					// initiator's primary position, so the generic names are mapped to those
					// joins.
					condition=condition.Replace("h.positionname","e.name");
					condition=condition.Replace("h.employeename","c.Name");
					break;

			}
			
			// Same '|' rule as the Guid overload, but here the WHERE part gets no parentheses, so
			// an OR in it binds with ordinary AND precedence against the service filter.
			if(condition=="")
				condition="|";
			string[]strs=condition.Split('|');
			if(strs[0]!="")
			{
				strs[0]=" and "+strs[0];
			}
			if(strs[1]!="")
			{
				strs[1]=" order by "+strs[1];
			}
			else
			{
				strs[1]="Order by d.CreationTime desc";
			}
			if(sqlString!="")
			{
				// {0} is the service id with single quotes doubled, {1} is the lower-cased WHERE
				// part after token expansion, and {2} is the ORDER BY. Lowering happens after the
				// column renames, so the token search finds 'a.fstate' whatever case the caller
				// used.
				sqlString=String.Format(sqlString,
					serviceId.Replace("'","''"),HandleCondition(strs[0].ToLower()),strs[1]);
			
				//查询申请表单数据
				DataTable dataTable;
				// The main list query; its table is returned after the assignee query below has
				// run.
				DbUtils.RunSelectCommand(sqlString, Isolation.None, out dataTable);
                
				// Assignee query: its {0} receives the main query text, rewritten to select
				// instance ids and stripped of ordering, as the derived table z.
				string sqlStr="select z.id, FResourceName,d.FullName+'/'+c.Name as FUnitPos\r\n\t\t\t\t\t\t\tfrom t_wf_runassignment a inner join ORG_Position_Employee b on a.FResourceID=b.EMID and b.IsPrimary=1\r\n\t\t\t\t\t\t\t\tinner join org_position c on c.ID=b.PositionID and c.IsPrincipal=1\r\n\t\t\t\t\t\t\t\tinner join ORG_Unit d on  d.ID=c.UnitID\r\n\t\t\t\t\t\t\t\tinner join ({0}) z on a.FProcessInstID=z.id\r\n\t\t\t\t\t\t\twhere FStatus=2\r\n\t\t\t\t\t\t\torder by a.FCreationDateTime";
				
				System.Text.RegularExpressions.Regex reg;
				// Without RegexOptions.Singleline, '.' does not match line breaks, so each match
				// stays within one line of the SQL text, and Replace rewrites every such match.
				reg = new System.Text.RegularExpressions.Regex(@"select.*from",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				sqlString=reg.Replace(sqlString,"select distinct d.Id from ");
            
				// Removes, on each line, everything from an 'order' match to the end of that line,
				// since SQL Server rejects ORDER BY in a derived table without TOP.
				reg = new System.Text.RegularExpressions.Regex(@"order.*",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				sqlString=reg.Replace(sqlString,"");
				// dt2 rows carry z.id so that callers can match assignees to rows of the returned
				// table.
				DbUtils.RunSelectCommand(String.Format(sqlStr,sqlString),Isolation.None,out dt2);
				
				return dataTable;
			}
			else
			{
				return null;
			}
		}

		private string HandleCondition(string condition)
		{
			return ReplaceDisagreeTokens(ReplaceAgreeTokens(condition));
		}

		//找出@agree#格式的实体，转成SQL语句
		private string ReplaceAgreeTokens(string condition)
		{
			// Expects a comparison on 'a.fstate' whose quoted value holds @agree#. Example: "x=1
			// and a.fstate = '@agree#'" keeps 'x=1 and ', reads the operator ' = ', emits " (
			// a.FState = 'closed.completed' and h.id is not null)", then recurses on the text
			// after the closing quote.
			int iFrom=condition.IndexOf("@agree#");
			if(iFrom==-1)
			{
				// Text without the token comes back unchanged; this also ends the recursion.
				return condition;
			}
			string frontS=condition.Substring(0,iFrom);
			// The operator is the text between the last 'a.fstate' before the token and the next
			// quote.
			iFrom=frontS.LastIndexOf("a.fstate");
			string backS=condition.Substring(iFrom+8,condition.Length-iFrom-8);
			int iTo=backS.IndexOf("'");			
			if(iTo>-1)
			{
				string operat=backS.Substring(0,iTo);
				int iLast=backS.IndexOf("'",iTo+1);
				
				if(iLast>-1)
				{
					// '=' or a plain 'like' counts as a positive match: completed, with a business
					// row. Any other operator, such as '<>' or 'not like', becomes the negation:
					// not completed, or no business row.
					if(operat.IndexOf("=")>-1 || (operat.IndexOf("like")>-1 && operat.IndexOf("not like")<=-1))
						return condition.Substring(0,iFrom)+ " ( a.FState = 'closed.completed' and h.id is not null)" + ReplaceAgreeTokens(backS.Substring(iLast+1,backS.Length-iLast-1));
					else
						return condition.Substring(0,iFrom)+ " ( a.FState<> 'closed.completed' or h.id is null)" + ReplaceAgreeTokens(backS.Substring(iLast+1,backS.Length-iLast-1));
				}
				else
					return condition;
			}
			else
				return condition;
		}

		//找出@disagree#格式的实体，转成SQL语句
		private string ReplaceDisagreeTokens(string condition)
		{
			// Mirror of ReplaceAgreeTokens: a positive @disagree# test means completed with no
			// business row, and the negated form means not completed or a business row present.
			int iFrom=condition.IndexOf("@disagree#");
			if(iFrom==-1)
			{
				return condition;
			}
			string frontS=condition.Substring(0,iFrom);
			iFrom=frontS.LastIndexOf("a.fstate");
			string backS=condition.Substring(iFrom+8,condition.Length-iFrom-8);
			int iTo=backS.IndexOf("'");			
			// If either quote is missing, the remaining text is returned as it is, including any
			// later tokens.
			if(iTo>-1)
			{
				string operat=backS.Substring(0,iTo);
				int iLast=backS.IndexOf("'",iTo+1);
				
				if(iLast>-1)
				{
					if(operat.IndexOf("=")>-1 || (operat.IndexOf("like")>-1 && operat.IndexOf("not like")<=-1))
						return condition.Substring(0,iFrom)+ " ( a.FState = 'closed.completed' and h.id is null)" + ReplaceDisagreeTokens(backS.Substring(iLast+1,backS.Length-iLast-1));
					else
						return condition.Substring(0,iFrom)+ " ( a.FState<> 'closed.completed' or h.id is not null )" + ReplaceDisagreeTokens(backS.Substring(iLast+1,backS.Length-iLast-1));
				}
				else
					return condition;
			}
			else
				return condition;
		}

		/// <summary>
		/// 根据操作者人查询其工作池的审批流实例,即根据申请者、参加者,并按状态及时间倒序
		/// </summary>
		/// <param name="ownerOrActorOrWorkitemParticipant"></param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(
			Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee ownerOrActorOrWorkitemParticipant)
		{
			// The employee matches as initiator through ID or as work-item participant through
			// userID; the two ? placeholders take the two parameters below in that order. DISTINCT
			// collapses the extra rows the left joins produce, one per work item and participant,
			// and the CategoryId filter keeps only definitions in that one category.
			string sqlString="\r\n\t\t\t\tselect distinct a.Id, a.DefinitionId, a.State, a.InitiatorEmId, a.CreationTime\r\n\t\t\t\t From Wf_ProcessInstances a\r\n\t\t\t\t\tleft join Wf_ActivityInstances b ON a.Id = b.ProcessInstID\r\n\t\t\t\t\tleft join Wf_WorkItems c ON b.id=c.ActivityInstId\r\n\t\t\t\t\tleft join Wf_WorkItemParticipants d ON c.id=d.WorkItemId\r\n\t\t\t\t\tleft join Wf_ProcessGagoryMembers e ON e.ProcessId=a.DefinitionId\r\n\t\t\t\tWhere \r\n   \t\t\t\t ((a.InitiatorEmId= ? ) OR d.ParticipantId= ?)\r\n\t\t\t\t\tand e.CategoryId='5AECB506-68A9-4D32-B9ED-6E3710C35CBB' \r\n\t\t\t\t\t\r\n\t\t\t\tOrder by a.State desc,a.CreationTime desc\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("InitiatorEmId", ownerOrActorOrWorkitemParticipant.ID),
				DbUtils.MakeGuidInParam("ParticipantId", ownerOrActorOrWorkitemParticipant.userID)
				);

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// 根据操作者人查询其工作池的审批流实例,即根据申请者、参加者,并按状态及时间倒序
		/// </summary>
		/// <param name="ownerOrActorOrWorkitemParticipant"></param>
		/// <param name="serviceId"></param>
		/// <param name="status"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(
			Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee ownerOrActorOrWorkitemParticipant,
			Guid serviceId, int status, DateTime from, DateTime to)
		{
			// int.MinValue for status and DateTime.MinValue for either bound mean "no filter".
			// With Guid.Empty the category filter applies; otherwise the service filter applies.
			// Initiator matches are dropped for one fixed service id, so when that service is
			// requested only participant matches remain.
			string sqlString;
			if(serviceId==Guid.Empty)
			{	
			    sqlString="\r\n\t\t\t\tselect distinct a.Id, a.DefinitionId, a.State, a.InitiatorEmId, a.CreationTime\r\n\t\t\t\t From Wf_ProcessInstances a\r\n\t\t\t\tleft join Wf_ActivityInstances b ON a.Id = b.ProcessInstID\r\n\t\t\t\tleft join Wf_WorkItems c ON b.id=c.ActivityInstId\r\n\t\t\t\tleft join Wf_WorkItemParticipants d ON c.id=d.WorkItemId\r\n\t\t\t\tleft join Wf_ProcessGagoryMembers e ON e.ProcessId=a.DefinitionId\r\n\t\t\t\tWhere \r\n   \t\t\t\t ((a.InitiatorEmId= ? ) OR d.ParticipantId= ?)\r\n\t\t\t\t\tand e.CategoryId='5AECB506-68A9-4D32-B9ED-6E3710C35CBB' \r\n\t\t\t\t";
			}
			else
			{
				sqlString="\r\n\t\t\t\tselect distinct a.Id, a.DefinitionId, a.State, a.InitiatorEmId, a.CreationTime\r\n\t\t\t\t From Wf_ProcessInstances a\r\n\tleft join Wf_ActivityInstances b ON a.Id = b.ProcessInstID\r\n\tleft join Wf_WorkItems c ON b.id=c.ActivityInstId\r\n\tleft join Wf_WorkItemParticipants d ON c.id=d.WorkItemId\r\n\tleft join HRMS_ServiceProcesses e ON e.ProcessId = a.DefinitionId\r\n\tWhere ((a.InitiatorEmId= ? and e.ServiceId<> 'B313C077-9F2E-4229-A385-88F26E8A8383') OR d.ParticipantId= ?)\r\n\tand e.ServiceId= '"+serviceId+"'";
			}
			if(status!=int.MinValue)
			{
				// The status is appended as a number in the SQL text, not as a parameter.
				sqlString+=" \n and a.State="+status;
			}
			if(from!=DateTime.MinValue)
			{
				// Both bounds are inclusive and are written as yyyy-MM-ddTHH:mm:ss.fff under the
				// invariant culture, so the literal does not depend on the thread's culture.
				sqlString+=" \n and a.CreationTime >='"+from.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)+"'";
			}
			if (to!=DateTime.MinValue)
			{
				sqlString+=" \n and a.CreationTime <='"+to.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)+"'";
			}
			// The ordering is appended last, after every optional filter.
			sqlString+=" \n Order by a.State desc,a.CreationTime desc";
			//执行查询得到数据集
			DataTable dataTable;

			// The parameter order must match the placeholders: initiator id first, then
			// participant id.
			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("InitiatorEmId", ownerOrActorOrWorkitemParticipant.ID),
				DbUtils.MakeGuidInParam("ParticipantId", ownerOrActorOrWorkitemParticipant.userID)
				);

			return new ProcessInstanceCollection(dataTable);

		}
		/// <summary>
		/// 根据可操作者人查询其工作池的审批流实例,并按时间倒序
		/// </summary>
		/// <param name="ownerOrActor"></param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceListAsActor(
			Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee ownerOrActor)
		{
			// Matches on actor rows of activity instances rather than on work-item participants,
			// using the employee's userID. With inner joins and no DISTINCT, an instance can
			// appear once for each matching actor row.
			string sqlString="\r\n\t\t\t\tselect a.* From Wf_ProcessInstances a\r\n\t\t\t\t\tinner join Wf_ActivityInstances b ON a.Id = b.ProcessInstID\r\n\t\t\t\t\tinner join Wf_ActivityInstanceActors c ON b.id=c.ActivityInstId \t\t\t\t\t\r\n\t\t\t\tWhere c.ActorId= ?\r\n\t\t\t\tOrder by a.CreationTime desc\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("ParticipantId", ownerOrActor.userID)
				);

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// Pattern:根据ProcessInstanceID列表返回流程实例记录
		/// </summary>
		/// <param name="processIds"></param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(string processIds)
		{
			#region Contract
			// A null string throws; an empty string or one with only commas produces IN (NULL),
			// which matches no row.
			if(processIds==null)
			{
				throw new ArgumentNullException("processIds");
			}
			#endregion
			string[] idsArray=processIds.Split(',');

			string sqlString="\r\n\t\t\t\t\tSELECT *\r\n\t\t\t\t\t\tFROM Wf_ProcessInstances\r\n\t\t\t\t\t\t\tWHERE ID IN\r\n\t\t\t\t\t\t\t\t\t(\r\n\t\t\t\t";
			// Each non-empty piece is quoted with its inner quotes doubled, and pieces are not
			// trimmed. A comma is added only when a value already precedes it, which is detected
			// by the trailing quote. Example: 'a,,b' gives IN ('a','b').
			for(int i=0;i<idsArray.Length;i++)
			{
				if(idsArray[i] ==null || idsArray[i].Length == 0) 
				{
					continue;
				}
				else
				{
					if (sqlString.EndsWith("'"))
					{
						sqlString+=",";
					}
					sqlString+="'"+idsArray[i].Replace("'","''") +"'";
				}
			}
			if (!sqlString.EndsWith("'")) sqlString+="NULL";
			sqlString+=") Order by CreationTime desc";
			DataTable dataTable;
			try 
				{
				DbUtils.RunSelectCommand(sqlString, out dataTable);

			}
			catch
			{
				// On any failure the original exception is replaced by one whose message is the
				// SQL text.
				throw new Exception (sqlString);
			}

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// 根据一个审批流及其状态查询其流程实例
		/// </summary>
		/// <param name="process">审批流程</param>
		/// <param name="state">记录状态</param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(Process process, ProcessInstanceState state)
		{
			// Both filters are parameters: the definition id, then the state as its integer value.
			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE DefinitionId = ? and State=?\r\n\t\t\t\t\t\t\t\t\tOrder by CreationTime desc\r\n\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("DefinitionId", process.Id),
				DbUtils.MakeInt32InParam("State", ((int)state))
				);

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// Pattern:根据多个已经存在的Process实例返回ProcessInstance集内容
		/// </summary>
		/// <param name="processes"></param>
		/// <returns></returns>
		public ProcessInstanceCollection GetProcessInstanceList(params Process[] processes)
		{
			//1.整理数据
			//2.生成查询语句
			//3.返回ProcessInstanceCollection材料片
			
			System.Text.StringBuilder builder=new System.Text.StringBuilder();
			// ivalue counts the appended ids so the trailing comma is removed only when at least
			// one id was added. Example: two processes give 'id1','id2'.
			int ivalue=0;
			foreach(Process each in processes)
			{
				builder.Append('\'');
				builder.Append(each.Id.ToString());
				builder.Append('\'');
				builder.Append(',');
				ivalue++;
			}
			if(ivalue>0)
			{
				builder.Remove(builder.Length-1,1);
			}

			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcessInstances \r\n\t\t\t\t\t\t\tWHERE DefinitionId in ( "+builder.ToString()+" ) Order by CreationTime desc";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable);

			return new ProcessInstanceCollection(dataTable);

		}

		/// <summary>
		/// Pattern:根据一个processInstance对象创建变量实例集内容
		/// </summary>
		/// <param name="instance"></param>
		public void CreateProcessInstanceVaraints(ProcessInstance instance)
		{
			// For each variant defined on the instance's definition, a variant instance is created
			// for this instance with a null initial value; a definition without variants creates
			// nothing.
			WorkflowExecuteRuleService localservice=new WorkflowExecuteRuleService();

			string sqlString="\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_ProcesseVariants \r\n\t\t\t\t\t\t\tWHERE ProcessId = ? \r\n\t\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("ProcessId", instance.Definition.Id)
				);

			Guid VariantId;
			foreach(DataRow row in dataTable.Rows)
			{
				DbUtils.GetValue(row, "Id", out VariantId);
				localservice.CreateProcessVariantInstance(instance.Id, VariantId, null);		
			}

		}


		/// <summary>
		/// Pattern:根据一个流程实例对象保存当前的表单数据
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="formData"></param>
		public void SetFormData(ProcessInstance instance, string formData)
		{
			// The service stores the form data against the instance id.
			WorkflowExecuteRuleService localservice=new WorkflowExecuteRuleService();
			localservice.SetProcessInstanceFormData(instance.Id, formData);
		}

		/// <summary>
		/// Pattern:根据一个流程实例和instanceData向工作流Wf_ProcessInstances表中保存工作流实例相关数据
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="instanceData"></param>
		public void SetInstanceData(ProcessInstance instance, string instanceData)
		{
			// The service stores the instance data against the instance id;
			// GetProcessInstanceInstanceData reads it back.
			WorkflowExecuteRuleService localservice=new WorkflowExecuteRuleService();
			localservice.SetProcessInstanceData(instance.Id, instanceData);
		}

		/// <summary>
		/// Pattern:根据一个流程实例查询其所有的流程变量实例
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public VariantInstanceCollection GatVariantInstances(ProcessInstance instance)
		{
			string sqlString="\r\n\t\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\t\tFROM Wf_ProcesseVariantInstances \r\n\t\t\t\t\t\t\t\tWHERE ProcessInstId = ? \r\n\t\t\t\t\t\t";

			DataTable dataTable;

			DbUtils.RunSelectCommand(sqlString, out dataTable,
				DbUtils.MakeGuidInParam("ProcessInstId", instance.Id)
				);

			// Rows become VariantInstanceCollection items, with the shared
			// ProcessVariantInstanceFactory passed along.
			return new VariantInstanceCollection(dataTable, ProcessVariantInstanceFactory.Instance);

		}

		#region 查询当前活动的审批人(如果多个人并行审批，则带出这些人)
		public DataTable GetProcessInstanceParter(string processInstId)
		{
			// Lists assignees with FStatus 0, 1 or 2, each with the full unit name and position
			// name, oldest assignment first. Quotes in the id are doubled, and a null id
			// concatenates as an empty string, giving FProcessInstID=''. Unlike the assignee query
			// in the service list, positions here need not be principal.
			string sqlStr="select FResourceName,d.FullName+'/'+c.Name as FUnitPos\r\n\t\t\t\t\t\t\tfrom t_wf_runassignment a inner join ORG_Position_Employee b on a.FResourceID=b.EMID and b.IsPrimary=1\r\n\t\t\t\t\t\t\t\tinner join org_position c on c.ID=b.PositionID \r\n\t\t\t\t\t\t\t\tinner join ORG_Unit d on  d.ID=c.UnitID\r\n\t\t\t\t\t\t\twhere a.FProcessInstID='"+(processInstId==null?null:processInstId.Replace("'","''"))+"' and (FStatus=0 or FStatus=1 or FStatus=2)\r\n\t\t\t\t\t\t\torder by a.FCreationDateTime";

			DataTable dataTable;
			DbUtils.RunSelectCommand(sqlStr, out dataTable);

			return dataTable;
		}
		#endregion
	}
}
