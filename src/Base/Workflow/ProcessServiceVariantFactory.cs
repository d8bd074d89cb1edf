/*
 * Reads and changes the variables stored in Wf_serviceVariants for workflow services. Lookups run
 * SQL directly through DbInfo or DbUtils and wrap the rows as ProcessServiceVariant objects or a
 * VariantCollection. Create, clone and drop go through WorkflowEnactmentRuleService, and each
 * create reads the new row back by the id that service returns. Lookups by process reach variants
 * through HRMS_ServiceProcesses, which links processes to their services. As a VariantFactory, the
 * class gives base-type callers each row as this variant subtype through its GetVariant overrides.
 */
using System;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Assistant;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessServiceVariantFactory : VariantFactory
    {
        static ProcessServiceVariantFactory _instance;

        /// <summary>
        /// Builds one shared instance the first time it is read. The constructor stays public, so
        /// callers can still create their own instances.
        /// </summary>
        public static ProcessServiceVariantFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProcessServiceVariantFactory();
                }

                return _instance;
            }
        }

        #region CallService
        public ProcessServiceVariantFactory() { }

        public bool ExistsVariant(string variantName, Guid serviceID)
        {
            // Counts rows that match both the name and the service, so the same name on another
            // service does not count.
            string cmdText
                 = @"
					SELECT count(*)
						FROM Wf_serviceVariants
							WHERE Name = ? and ServiceID= ?
				";
            // The ? markers are filled in the order the parameters are listed, so that order must
            // follow the WHERE clause. The parameter names are not used for binding, which is why
            // the second one can be empty.
            int iCnt = (int)new DbInfo().RunScalarCommand(cmdText, new IDbDataParameter[]{ 
            DbUtils.MakeNVarCharInParam("Name", variantName, 50),
            DbUtils.MakeGuidInParam("", serviceID)
            });
            return iCnt > 0;
        }

        /// <summary>
        /// Ignores the service and returns true if any service has a variant with this name.
        /// </summary>
        public bool ExistsVariant(string variantName)
        {
            string cmdText
                 = @"
					SELECT count(*)
						FROM Wf_serviceVariants
							WHERE Name = ?
				";
            int iCnt = (int)new DbInfo().RunScalarCommand(cmdText, new IDbDataParameter[]{ 
            DbUtils.MakeNVarCharInParam("Name", variantName, 50)
            });
            return iCnt > 0;
        }

        public ProcessServiceVariant GetProcessServiceVariant(Guid variantId)
        {
            string cmdText
                = @"
					SELECT *
						FROM Wf_serviceVariants
							WHERE Id = ?
				";

            DataTable dataTable;
            new DbInfo().RunSelectCommand(cmdText, out dataTable, DbUtils.MakeGuidInParam("Id", variantId));

            // Returns null when no row has that id, so callers must check the result.
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            return new ProcessServiceVariant(dataTable.Rows[0]);
        }

        public DataTable GetProcessServiceVariantList(Guid ServiceId)
        {
            // IsSysData is a display label: an IsAllowChange of 0 gets the built-in resource text
            // and any other value gets the custom text. Sorting on IsAllowChange puts the built-in
            // rows (0) ahead of the custom ones, and each group is then sorted by name.
            string cmdText
                = @"
					SELECT *,case IsAllowChange 
						when 0 then '" + HRResource.GetResource("系统内置", "009004025516") + "' else '" + HRResource.GetResource("自定义", "009004025517") + @"' end as IsSysData
						FROM Wf_serviceVariants
							WHERE (ServiceId  = ?)
								ORDER BY IsAllowChange,name
				";

            DataTable dataTable;
            DbUtils.RunSelectCommand(cmdText, out dataTable, DbUtils.MakeGuidInParam("ServiceId", ServiceId));

            return dataTable;
        }


        /// <summary>
        /// Runs the same query as the overload above, but against the connection described by
        /// connInfo instead of the default one.
        /// </summary>
        public DataTable GetProcessServiceVariantList(Guid ServiceId,string connInfo)
        {
            string cmdText
                = @"
					SELECT *,case IsAllowChange 
						when 0 then '" + HRResource.GetResource("系统内置", "009004025516") + "' else '" + HRResource.GetResource("自定义", "009004025517") + @"' end as IsSysData
						FROM Wf_serviceVariants
							WHERE (ServiceId  = ?)
								ORDER BY IsAllowChange,name
				";

            DataTable dataTable;
            DbUtils.RunSelectCommand(cmdText,connInfo, out dataTable, DbUtils.MakeGuidInParam("ServiceId", ServiceId));

            return dataTable;
        }

        public DataTable GetProcessServiceVariantInfo(Guid ServiceId)
        {
            // Finds the service's own table through hrms_services.TableID. It returns that table's
            // fields whose system name contains positionid or EM_ID and whose data type is
            // uniqueidentifier.
            string cmdText
                = @"
					select * from hrms_fields where 
						(sys_field_name_ like '%positionid%' or sys_field_name_ like '%EM_ID%') and DataType='uniqueidentifier' and 
						tableid=(select TableID from hrms_services where id=?)
				";
            DataTable dataTable;
            DbUtils.RunSelectCommand(cmdText, out dataTable, DbUtils.MakeGuidInParam("id", ServiceId));
            return dataTable;
        }
        #endregion

        public ProcessServiceVariant GetProcessServiceVariant(Process process, string name)
        {
            // Only searches services linked to the process. Ordering by Name cannot tell apart
            // rows that share the name, so if several linked services have this variant, the first
            // row returned is used.
            string cmdText
                = @"
					SELECT *
						FROM Wf_serviceVariants
							WHERE Name = ? and ServiceId  IN ( 
									SELECT  ServiceId
										FROM HRMS_ServiceProcesses
											WHERE ( ProcessId= ?)
										)
								ORDER BY Name
				";

            DataTable dataTable;
            new DbInfo().RunSelectCommand(cmdText, out dataTable, 
                                            DbUtils.MakeNVarCharInParam("Name", name, 50),
                                            DbUtils.MakeGuidInParam("ProcessId", process.Id));

            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            return new ProcessServiceVariant(dataTable.Rows[0]);
        }

        public VariantCollection GetProcessServiceVariantList(Process process)
        {
            string cmdText
                = @"
					SELECT *
						FROM Wf_serviceVariants
							WHERE ServiceId  IN ( 
									SELECT  ServiceId
										FROM HRMS_ServiceProcesses
											WHERE ( ProcessId= ?)
										)
								ORDER BY Name
				";

            DataTable dataTable;
            new DbInfo().RunSelectCommand(cmdText, out dataTable, 
                                            DbUtils.MakeGuidInParam("ProcessId", process.Id));

            // Hands the whole result table and this factory to the collection.
            return new VariantCollection(dataTable,this);
        }
		
        /// <summary>
        /// Used by code that works through the base VariantFactory, so it receives
        /// ProcessServiceVariant objects.
        /// </summary>
        public override Variant GetVariant(DataRow dataRow)
        {
            return new ProcessServiceVariant(dataRow);
        }

        public override Variant GetVariant(Guid variantId)
        {
            return this.GetProcessServiceVariant(variantId);
        }

        public ProcessServiceVariant CreateProcessServiceVariant(
            Guid serviceId, DataType dataType, string name, string defaultValue)
        {
            WorkflowEnactmentRuleService api = new WorkflowEnactmentRuleService();
            // The rule service stores the variant and returns only its id. Reading the row back
            // gives the caller the values as they were stored.
            Guid variantId = api.CreateProcessServiceVariant(serviceId, (int)dataType, name, defaultValue);
            return GetProcessServiceVariant(variantId);
        }

        public ProcessServiceVariant CreateProcessServiceVariant(Process process,
            DataType dataType, string name, string defaultValue)
        {
            WorkflowEnactmentRuleService api = new WorkflowEnactmentRuleService();

            // The rule service call needs a service id, so the process's service is looked up
            // first.
            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(process);
            Guid serviceId = service.ID;

            Guid variantId = api.CreateProcessServiceVariant(serviceId, (int)dataType, name, defaultValue);
            return GetProcessServiceVariant(variantId);
        }

        public ProcessServiceVariant CreateProcessServiceVariant(Process process,
                                                            XmlNode node)
        {
            WorkflowEnactmentRuleService api = new WorkflowEnactmentRuleService();
            // This overload passes the process id and the XML node straight to the rule service,
            // which reads the node itself.
            Guid variantId = api.CreateProcessServiceVariant(process.Id, node);
            return GetProcessServiceVariant(variantId);
        }

        //角色添加变量
        public void CloneProcessServiceVariant(Guid serviceId, int handlerId)
        {
            Guid sourceServiceId;
            // Each supported handler type maps to a fixed source service, and that service's
            // variants are copied onto serviceId. Any other handler id returns without doing
            // anything.
            switch (handlerId)
            {
                case (int)CoreModuleSelfHandlerType.WorkflowAudit:
                    sourceServiceId = new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55");
                    break;
                case (int)CoreModuleSelfHandlerType.WorkflowAudited:
                    sourceServiceId = new Guid("0FD0D226-6C6C-47DF-83E0-CC138203C18B");
                    break;
                case (int)CoreModuleSelfHandlerType.WorkItemAssigned:
                    sourceServiceId = new Guid("859816B9-5CB7-4B6D-9D06-63E61AF0F06D");
                    break;
                case (int)CoreModuleSelfHandlerType.WorkItemCompleted:
                    sourceServiceId = new Guid("B313C077-9F2E-4229-A385-88F26E8A8383");
                    break;
                default:
                    return;
            }
            WorkflowEnactmentRuleService api = new WorkflowEnactmentRuleService();
            api.CloneProcessServiceVariant(sourceServiceId, serviceId);
        }

        public void DropProcessServiceVariant(Guid VariantId)
        {
            WorkflowEnactmentRuleService api = new WorkflowEnactmentRuleService();
            api.DropProcessServiceVariant(VariantId);
            
        }

        public void DropProcessServiceVariant(String VariantIds)
        {
            // Takes a comma-separated list of ids. Empty entries, as in "a,,b" or a trailing
            // comma, are skipped. Ids are dropped one at a time, so a malformed entry throws from
            // the Guid constructor after the earlier ids have already been dropped.
            String[] strVariantIds = VariantIds.Split(',');
            for (int i = 0; i < strVariantIds.Length; i++)
            {
                if (strVariantIds[i] != null && strVariantIds[i].Length > 0)
                {
                    this.DropProcessServiceVariant(new Guid(strVariantIds[i]));
                }
            }
        }

        /// <summary>
        /// 是否允许修改
        /// </summary>
        /// <param name="VariantId"></param>
        /// <returns></returns>
        public bool IsAllowUpdate(Guid VariantId)
        {
            string cmdText
                   = @"
					SELECT *
						FROM Wf_serviceVariants
							WHERE Id = ?
				";

            DataTable dataTable;
            new DbInfo().RunSelectCommand(cmdText, out dataTable, DbUtils.MakeGuidInParam("Id", VariantId));

            // Expects the id to name an existing row, because Rows[0] is read without checking the
            // count. A bit value of 0 comes back as a bool whose text is "False", the same case
            // the list query labels built-in. Any other value allows the update.
            string IsAllowChange = dataTable.Rows[0]["IsAllowChange"].ToString();
            if (IsAllowChange == "False")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

}
