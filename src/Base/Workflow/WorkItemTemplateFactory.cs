/*
 * Keeps one lazily created factory that creates, reads and deletes the work item templates of
 * workflow steps. Creating and deleting go through a WorkflowEnactmentRuleService. Lookups run
 * parameterized SELECTs on Wf_WorkItemTemplates and wrap the first row in a WorkItemTemplate.
 * Creating reads the new row back by its returned id, and deleting by step first looks up that
 * step's template.
 */
using System;
using System.Data;
using System.Security.Principal;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Base.Workflow.Security;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class WorkItemTemplateFactory
    {
        private static WorkItemTemplateFactory _instance;

        public static WorkItemTemplateFactory Instance
        {
            get
            {
                // The first call builds the instance, and every later call returns that same
                // object.
                if (_instance == null)
                {
                    _instance = new WorkItemTemplateFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get a factory.
        /// </summary>
        private WorkItemTemplateFactory()
        {
        }

        private DataTable __dt;
        public DataTable SchemaTable
        {
            get
            {
                if(__dt == null)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Id", typeof(object));
                    dt.Columns.Add("ActivityId", typeof(object));
                    dt.Columns.Add("Subject", typeof(object));
                    dt.Columns.Add("Content", typeof(object));
                    __dt = dt;
                }
                // Callers get a clone: an empty table with the four columns, which they can fill
                // without changing the cached schema.
                return __dt.Clone();
            }
        }

        public WorkItemTemplate CreateWorkItemTemplate(Guid activityId, string subject, string content)
        {
            Data.WorkflowEnactmentRuleService service = new Data.WorkflowEnactmentRuleService();
            Guid id = service.CreateWorkItemTemplate(activityId, subject, content);

            // Reads the stored row back by the id the service returned, so the result holds what
            // the database saved, or null if no row is found.
            return this.GetWorkItemTemplate(id);
        }

        public WorkItemTemplate GetWorkItemTemplate(Guid templateId)
        {
            string sqlCmd = @"
					SELECT * 
						FROM Wf_WorkItemTemplates 
							WHERE Id = ?
				";

            DataTable dt;
            new DbInfo().RunSelectCommand(sqlCmd, out dt,
                new IDbDataParameter[] { DbUtils.MakeGuidInParam("Id", templateId) });

            // Only the first row is used, and no match gives null.
            if (dt.Rows.Count > 0)
            {
                return new WorkItemTemplate(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }

        public WorkItemTemplate GetWorkItemTemplate(Activity activity)
        {
            string sqlCmd = @"
					SELECT * 
						FROM Wf_WorkItemTemplates 
							WHERE ActivityId = ?
				";

            DataTable dt;
            new DbInfo().RunSelectCommand(sqlCmd, out dt,
                new IDbDataParameter[] { DbUtils.MakeGuidInParam("ActivityId", activity.Id) });

            // If a step has several templates, only the first row returned is wrapped.
            if (dt.Rows.Count > 0)
            {
                return new WorkItemTemplate(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }

        public void DropWorkItemTemplate(Guid templateId)
        {
            Data.WorkflowEnactmentRuleService service = new Data.WorkflowEnactmentRuleService();
            service.DropWorkItemTemplate(templateId);
        }

        public void DropWorkItemTemplate(WorkItemTemplate template)
        {
            this.DropWorkItemTemplate(template.Id);
        }

        public void DropWorkItemTemplate(Activity activity)
        {
            WorkItemTemplate template = this.GetWorkItemTemplate(activity);
            if (template == null)
            {
                return;
            }
            // Only the single template that the step lookup returned is deleted.
            this.DropWorkItemTemplate(template.Id);
        }
    }
}
