/*
 * Looks up, creates and deletes workflow process categories and links processes to them. Reads go
 * straight to the database through DbInfo with parameterized SELECTs on the category table, joined
 * to the membership table when filtering by process. The rows come back as ProcessCategory objects
 * or collections. Every write is handed to WorkflowEnactmentRuleService, and CreateCategory joins
 * the two paths by writing through the service and reading the new row back by its id. The shared
 * instance also caches the three named categories after their first successful lookup.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessCategoryFactory
    {
        /// <summary>
        /// Template built once on first use and never handed out itself, only as a structural copy.
        /// </summary>
        static private DataTable _schemaTable = null;
        private static readonly object syncRoot = new object();

        private ProcessCategoryFactory()
        {
        }

        static public DataTable SchemaTable
        {
            get
            {
                lock(syncRoot)
                {
                if (_schemaTable == null)
                {
                    _schemaTable = new DataTable();

                    _schemaTable.Columns.Add("Id");
                    _schemaTable.Columns.Add("Name");
                    _schemaTable.Columns.Add("Name_CHT");
                    _schemaTable.Columns.Add("Name_EN");
                    _schemaTable.Columns.Add("Description");
                }
                }

                // Clone copies the five columns but no rows, so each caller gets a fresh empty
                // table it can change without affecting the template or the next caller.
                return _schemaTable.Clone();
            }
        }

        private static ProcessCategoryFactory _instance = null;

        /// <summary>
        /// Lazily creates the one instance on first access. The constructor is private, so this is
        /// how outside code gets a factory, and the category caches below live on that instance.
        /// </summary>
        static public ProcessCategoryFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProcessCategoryFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Joins categories to the membership rows whose ProcessId matches, giving every category
        /// the process belongs to. A process in no category yields a collection over an empty
        /// table, and a null process throws at the Id read.
        /// </summary>
        public ProcessCategoryCollection GetProcessCategoryList(Process process)
        {
            DbInfo dbInfo = new DbInfo();
            string commandText = @"
					SELECT a.* 
						FROM Wf_ProcessCategories a,Wf_ProcessGagoryMembers b
							WHERE a.Id = b.CategoryId and b.ProcessId = ?
				";

            DataTable table;

            dbInfo.RunSelectCommand(
                commandText,
                out table,
                DbUtils.MakeGuidInParam("Id", process.Id)
            );			

            return new ProcessCategoryCollection(table);
        }

        /// <summary>
        /// Reads the whole category table with no filter or ordering, so row order is whatever the
        /// database returns.
        /// </summary>
        public ProcessCategoryCollection GetAllProcessCategoryList()
        {
            DbInfo dbInfo = new DbInfo();
            string commandText = @"
					SELECT * 
						FROM Wf_ProcessCategories 
				";

            DataTable table;

            dbInfo.RunSelectCommand(
                commandText,
                out table);			

            return new ProcessCategoryCollection(table);
        }

        public ProcessCategory GetProcessCategory(Guid catId)
        {
            DbInfo dbInfo = new DbInfo();
            string commandText = @"
					SELECT * 
						FROM Wf_ProcessCategories 
							WHERE Id = ?
				";

            DataTable table;

            dbInfo.RunSelectCommand(
                commandText,
                out table,
                DbUtils.MakeGuidInParam("Id", catId)
            );

            // No row means no category with that id, and the result is null, so callers must check
            // before using it.
            if (table.Rows.Count != 0)
            {
                return new ProcessCategory(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Matches the Name column exactly, sent as an NVarChar parameter of size 50. If several
        /// rows share the name, only the first row returned is used.
        /// </summary>
        public ProcessCategory GetProcessCategory(string name)
        {
            DbInfo dbInfo = new DbInfo();
            string commandText = @"
					SELECT * 
						FROM Wf_ProcessCategories 
							WHERE Name = ?
				";

            DataTable table;

            dbInfo.RunSelectCommand(
                commandText,
                out table,
                DbUtils.MakeNVarCharInParam("Name", name, 50)
            );

            if (table.Rows.Count != 0)
            {
                return new ProcessCategory(table.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Rejects null arguments before any service is created. The Guid overload below has no
        /// such check and passes its ids through unchanged.
        /// </summary>
        public void AddProcessToCategory(ProcessCategory category, Process process)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            if (process == null)
            {
                throw new ArgumentNullException("process");
            }

            WorkflowEnactmentRuleService workflowSrv = new WorkflowEnactmentRuleService();
            workflowSrv.AddProcessToCategory(category.Id, process.Id);
        }

        public void AddProcessToCategory(Guid categoryid, Guid processid)
        {
            WorkflowEnactmentRuleService workflowSrv = new WorkflowEnactmentRuleService();
            workflowSrv.AddProcessToCategory(categoryid, processid);

        }


        /// <summary>
        /// Drop and remove read category.Id and process.Id directly, so a null argument ends in a
        /// NullReferenceException here rather than an ArgumentNullException.
        /// </summary>
        public void DropCategory(ProcessCategory category)
        {
            WorkflowEnactmentRuleService workflowSrv = new WorkflowEnactmentRuleService();
            workflowSrv.DropProcessCategory(category.Id);
        }

        public void RemoveProcessFromCategory(ProcessCategory category, Process process)
        {
            WorkflowEnactmentRuleService workflowSrv = new WorkflowEnactmentRuleService();
            workflowSrv.RemoveProcessFromCategory(category.Id, process.Id);
        }

        /// <summary>
        /// The service returns the new id, and the row is read back by it, so the result holds the
        /// stored values. If no row is found by that id, the result is null.
        /// </summary>
        public ProcessCategory CreateCategory(string name, string desc)
        {
            WorkflowEnactmentRuleService workflowSrv = new WorkflowEnactmentRuleService();
            Guid catId = workflowSrv.CreateProcessCategory(name, desc);

            return GetProcessCategory(catId);
        }

        /// <summary>
        /// These fields belong to the instance, but callers share Instance, so in practice they act
        /// as process-wide caches.
        /// </summary>
        ProcessCategory m_Appraiseinstance = null;
        ProcessCategory m_RecruitInstance = null;
        ProcessCategory m_TrainningInstance = null;
        /// <summary>
        /// 绩效评估category
        /// </summary>
        public ProcessCategory AppraiseCategory
        {
            get
            {
                // Only a non-null result is kept, so while the category is missing every access
                // queries again. Once it is found, later changes to that row are not seen.
                if (m_Appraiseinstance == null)
                {
                    m_Appraiseinstance = GetProcessCategory("绩效评估");  
                }
                return m_Appraiseinstance;
            }
        }
        /// <summary>
        /// 审批category
        /// </summary>
        public ProcessCategory TrainningCategory
        {
            get
            {
                // Same caching rule as AppraiseCategory, keyed by the name literal below.
                if (m_TrainningInstance == null)
                {
                    m_TrainningInstance = GetProcessCategory("审批");
                }
                return m_TrainningInstance;
            }
        }

        /// <summary>
        /// 面试category
       /// </summary>
        public ProcessCategory RecruiteCategory
        {
            get
            {
                if (m_RecruitInstance == null)
                {
                    m_RecruitInstance = GetProcessCategory("面试");
                }
                return m_RecruitInstance;
            }
        }
    }
}
