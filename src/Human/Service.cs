/*
 * Holds one HR service read from a database row and exposes its workflow settings. The
 * constructors copy columns into readonly and private fields. Table and BizInfoHandler are built
 * on each read, while Datas and Processes are fetched from ServiceFactory and cached after first
 * use. The SetProcess overloads and the Table setter write changes back through ServiceFactory.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.DataServices;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common ;
using Kingdee.ERP.HRMS.WebUI;

namespace Kingdee.ERP.HRMS.Human
{
    public class Service : IEntry
    {
        public readonly Guid Id;
        public readonly string m_name;
        public readonly string Description;
        private int handler;
        private int m_bulidin; //是否内置服务
        private ServiceOperationType m_serviceOperationType;
        private Guid m_tableId;

        /// <summary>
        /// Passes 0 as the HandlerID default and 1 as the IsUseWorkflow default to
        /// DbUtils.GetValue; the second constructor differs only in taking the HandlerID default as
        /// a parameter.
        /// </summary>
        public Service(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out this.Id);
            DbUtils.GetValue(dataRow, "Name", out this.m_name);
            DbUtils.GetValue(dataRow, "HandlerID", out this.handler, 0);
            DbUtils.GetValue(dataRow, "Description", out this.Description);
            DbUtils.GetValue(dataRow, "IsBuildIn", out this.m_bulidin);
            DbUtils.GetValue(dataRow, "TableID", out this.m_tableId);

            int serviceOperationType = 0;
            DbUtils.GetValue(dataRow, "IsUseWorkflow", out serviceOperationType, 1);
            // The integer is cast straight to ServiceOperationType, so the number from the row is
            // kept as is, even one the enum does not name.
            this.m_serviceOperationType = (ServiceOperationType)serviceOperationType;
        }
        
        public Service(System.Data.DataRow dataRow, int handleDefault)
        {
            DbUtils.GetValue(dataRow, "Id", out this.Id);
            DbUtils.GetValue(dataRow, "Name", out this.m_name);
            DbUtils.GetValue(dataRow, "HandlerID", out this.handler, handleDefault);
            DbUtils.GetValue(dataRow, "Description", out this.Description);
            DbUtils.GetValue(dataRow, "IsBuildIn", out this.m_bulidin);
            DbUtils.GetValue(dataRow, "TableID", out this.m_tableId);

            int serviceOperationType = 0;
            DbUtils.GetValue(dataRow, "IsUseWorkflow", out serviceOperationType, 1);
            this.m_serviceOperationType = (ServiceOperationType)serviceOperationType;
        }

        /// <summary>
        /// An empty table GUID yields null, which ServiceOperation treats as an unsupported
        /// process; otherwise each read builds a new Table object from the stored ID.
        /// </summary>
        public Kingdee.ERP.HRMS.BusinessFacade.BaseSystem.Table Table
        {
            get
            {
                if (this.m_tableId == Guid.Empty)
                {
                    return null;
                }

                return new Kingdee.ERP.HRMS.BusinessFacade.BaseSystem.Table(this.m_tableId);
            }
            // Stores the new ID and persists it through ServiceFactory.SetTable in the same call.
            set
            {
                this.m_tableId = value.ID;
                ServiceFactory.Instance.SetTable(this, this.m_tableId);
            }
        }
        
        public Int32 HandleId
        {
            get
            {
                return this.handler;
            }
        }
        
        /// <summary>
        /// Looked up on each read from the handler ID read at construction.
        /// </summary>
        public IBizInfoHandler BizInfoHandler
        {
            get
            {
                return Kingdee.ERP.HRMS.Base.Workflow.BizInfoHandlerManager.Instance.GetBizInfoHandler(this.handler);
            } 
        }
 
        /// <summary>
        /// Writes back only Id, Name and Description; the handler, the built-in flag, the table and
        /// the workflow type are not copied.
        /// </summary>
        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = this.Id;
            dataRow["Name"] = this.m_name;
            dataRow["Description"] = this.Description;
        }

        /// <summary>
        /// Built-in services report their stored operation type as an integer, and every other
        /// service reports 1 whatever the row held.
        /// </summary>
        public int IsUseWorkflow
        {
            get
            {
                if (this.IsBuildIn)
                {
                    return (int)this.m_serviceOperationType;
                }

                return 1;
            }
        }

        /// <summary>
        /// Loaded from ServiceFactory on first read and then reused for the life of this object.
        /// </summary>
        private ServiceDataCollection datas;
        public ServiceDataCollection Datas
        {
            get
            {
                if (this.datas == null)
                {
                    this.datas = ServiceFactory.Instance.GeServiceDataList(this);
                }
                return this.datas;
            }
        }
        
        /// <summary>
        /// Cached like datas: the process list is fetched on first access and not refreshed
        /// afterwards.
        /// </summary>
        private ProcessCollection processes;

        public ProcessCollection Processes
        {
            get
            {
                if (this.processes == null)
                {
                    this.processes = ServiceFactory.Instance.GetProcessList(this);
                }
                return this.processes;
            }
        }

        /// <summary>
        /// The four overloads differ only in the owner type and pass straight to the matching
        /// ServiceFactory.SetServiceProcess.
        /// </summary>
        public void SetProcess(Kingdee.ERP.HRMS.Base.Workflow.Process process, Job owner)
        {
            ServiceFactory.Instance.SetServiceProcess(this, process, owner);
        }

        public void SetProcess(Kingdee.ERP.HRMS.Base.Workflow.Process process, Employee owner)
        {
            ServiceFactory.Instance.SetServiceProcess(this, process, owner);
        }

        public void SetProcess(Kingdee.ERP.HRMS.Base.Workflow.Process process, Position owner)
        {
            ServiceFactory.Instance.SetServiceProcess(this, process, owner);
        }

        public void SetProcess(Kingdee.ERP.HRMS.Base.Workflow.Process process, OrganizationalUnit owner)
        {
            ServiceFactory.Instance.SetServiceProcess(this, process, owner);
        }

        public ServiceDataCollection GetDataList(Process process)
        {
            throw new Exception("TODO");
        }
        #region Delegation Members

        public string Name
        {
            get
            {
                return this.m_name;
            }
        }
        #endregion

        /// <summary>
        /// True only when the stored flag is exactly 1; any other value counts as not built in.
        /// </summary>
        public bool IsBuildIn
        {
            get {
                if (this.m_bulidin != 1)
                    return false;
                return true;
            }
        }

        #region IEntry Members

        /// <summary>
        /// Returns the same value as the public Id field, for the IEntry interface.
        /// </summary>
        public Guid ID
        {
            get
            {
                return Id;
            }
        }

        #endregion
    }
}
