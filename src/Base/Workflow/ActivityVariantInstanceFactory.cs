/*
 * Turns rows of Wf_ActivityVaraintInstances into activity variable instance objects: from a row
 * already loaded, from one id, or as the whole set for one activity instance. Creating and
 * deleting rows goes through WorkflowExecuteRuleService. After a create, the new row is read back
 * by the id the service returns. The batch delete splits a comma-separated id list and deletes
 * each id in turn.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ActivityVariantInstanceFactory : VariantInstanceFactory
    {
        /// <summary>
        /// The one shared factory, made the first time Instance is read; the per-activity list also
        /// hands it to its collection.
        /// </summary>
        private static ActivityVariantInstanceFactory _instance;
        public static ActivityVariantInstanceFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityVariantInstanceFactory();
                }
                return _instance;
            }

        }

        /// <summary>
        /// Wraps a row that is already loaded, so no query runs here.
        /// </summary>
        public override VariantInstance GetVariantInstance(DataRow dataRow)
        {
            return new ActivityVariantInstance(dataRow);          
        }

        public override VariantInstance GetVariantInstance(Guid variantId)
        {
            DataTable dataTable;

            new DbInfo().RunSelectCommand(@"
					SELECT * 
						FROM Wf_ActivityVaraintInstances 
							WHERE Id = ?
				", out dataTable,
                DbUtils.MakeGuidInParam("Id", variantId)
             );

            // If no row has this id the result is null; otherwise only the first row is used.
            if (dataTable.Rows.Count > 0)
            {
                return new ActivityVariantInstance(dataTable.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获取当前活动实例中所有的活动变量实例
        /// </summary>
        /// <param name="instance">当前的活动实例</param>
        /// <returns>返回当前活动实例的活动变量实例集合</returns>
        public VariantInstanceCollection GetActivityVariantInstanceList(ActivityInstance instance)
        {
            DataTable dataTable;

            new DbInfo().RunSelectCommand(@"
					SELECT *
						FROM Wf_ActivityVaraintInstances
							WHERE ActivityInstId = ?
				", out dataTable,
                DbUtils.MakeGuidInParam("ActivityInstId", instance.Id)
            );

            // An activity instance with no variables gives an empty table, not null.
            return new VariantInstanceCollection(dataTable, Instance);
        }

        public ActivityVariantInstance CreateActivityVariantInstance(ActivityInstance instance, ActivityVariant variant, string defaultValue)
        {
            WorkflowExecuteRuleService executeService = new WorkflowExecuteRuleService();
            Guid instanceId = executeService.CreateActivityVariantInstance(instance.Id, variant.Id, defaultValue);
            // The cast holds because GetVariantInstance(Guid) only builds ActivityVariantInstance;
            // the result is null if the new row cannot be read back.
            return (ActivityVariantInstance)this.GetVariantInstance(instanceId);
        }

        public void DropActivityVariantInstance(ActivityVariantInstance activityVariantInstance)
        {
            WorkflowExecuteRuleService executeService = new WorkflowExecuteRuleService();
            executeService.DropActivityVariantInstance(activityVariantInstance.Id);
        }

        /// <summary>
        /// 删除一个活动变量实例
        /// </summary>
        public void DropActivityVariantInstance(Guid activityVariantId)
        {
            WorkflowExecuteRuleService executeService = new WorkflowExecuteRuleService();
            executeService.DropActivityVariantInstance(activityVariantId);
        }

        public void DropActivityVariantInstance(string activityVariants)
        {
            // Split keeps empty entries, so "a,,b," gives four entries; the check below skips the
            // two empty ones.
            string[] activityVariantIds = activityVariants.Split(',');
            for (int i = 0; i < activityVariantIds.Length; i++)
            {
                if (activityVariantIds[i] != null && activityVariantIds[i].Length != 0)
                {
                    // Text that is not a GUID throws a FormatException, and ids deleted before it
                    // stay deleted.
                    DropActivityVariantInstance(new Guid(activityVariantIds[i]));
                }
            }
        }

        public void SetInstanceValue(ActivityVariantInstance activityVariantInst, object value)
        {
            throw new Exception("TODO");
        }
    }
}
