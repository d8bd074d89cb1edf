/*
 * Activity variables are read from the Wf_ActivityVaraints table as ActivityVariant objects, and
 * created or removed through WorkflowEnactmentRuleService. Each create or drop that takes an
 * activity or variant first checks that the owning process may still change, throwing
 * WorkflowException if not. It then calls DoPreUpdateProcess before the service call. Creation
 * reads the new variable back by the Guid the service returns.
 */
#region using

using Kingdee.ERP.HRMS.Base.Workflow;
#endregion

namespace Kingdee.ERP.HRMS.Base.Workflow {
	/// <summary>
	/// 活动变量工厂
	/// </summary>
	public class ActivityVariantFactory : Kingdee.ERP.HRMS.Base.Workflow.VariantFactory {

		#region 单件实例

		/// <summary>
		/// Created on first access to Instance and then shared by every later caller.
		/// </summary>
		private static ActivityVariantFactory _instance;

		public static ActivityVariantFactory Instance {
			get {
				if ( _instance == null ) {
					_instance = new ActivityVariantFactory();
				}
				return _instance;
			}
		}
		#endregion

        public ActivityVariant GetActivityVariant(System.Guid variantId) {
            System.Data.DataTable dataTable;
            new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(@"
					SELECT * 
						FROM Wf_ActivityVaraints 
							WHERE Id = ?
				", out dataTable, new System.Data.IDbDataParameter[]{
Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("Id", variantId)});
			// Ids are unique lookups here, so only the first row is used, and no match gives null
			// rather than an exception.
			if ( dataTable.Rows.Count > 0 ) {
				return new ActivityVariant(dataTable.Rows[0]);
			}
			return null;
		}

        public VariantCollection GetActivityVariantList(Activity activity) {
            System.Data.DataTable data;
            new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(@"
					SELECT *
						FROM Wf_ActivityVaraints
							WHERE ActivityId = ?
				", out data, new System.Data.IDbDataParameter[]{
Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ActivityId", activity.Id)
});
            // Rows are matched on ActivityId, so every variable of the given activity goes into
            // the collection.
            return new VariantCollection(data, this);
        }

		public override Kingdee.ERP.HRMS.Base.Workflow.Variant GetVariant(System.Data.DataRow dataRow) {
			return new ActivityVariant(dataRow);
		}

		public override Kingdee.ERP.HRMS.Base.Workflow.Variant GetVariant(System.Guid variantId) {
			return GetActivityVariant(variantId);
		}

        public ActivityVariant CreateActivityVariant(Activity activity, DataType dataType, string name, string defaultValue) {
			if (! WorkflowUtils.IsAllowedUpdate(activity.Process))
				throw new WorkflowException("can not alter the released process.");
			// The released check must run first, so DoPreUpdateProcess is never reached for a
			// process that cannot change.
			WorkflowUtils.DoPreUpdateProcess(activity.Process);
			
			//流程实例化规则服务
			Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService ws = new Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService();
            System.Guid variantId = ws.CreateActivityVariant(activity.Id, (int)dataType, name, defaultValue);
			// Re-reads the stored row so the caller gets the saved values, not just its own
			// inputs.
			return GetActivityVariant(variantId);
		}

		public void DropActivityVariant(ActivityVariant activityVariant) {
			if (! WorkflowUtils.IsAllowedUpdate(activityVariant.Activity.Process))
				throw new WorkflowException("can not alter the released process.");
			WorkflowUtils.DoPreUpdateProcess(activityVariant.Activity.Process);
			
			//流程实例化规则服务
			Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService ws = new Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService();
			ws.DropActivityVariant(activityVariant.Id);
		}

        public void DropActivityVariant(System.Guid activityVariantId) {
			// An unknown id gives null here, and the overload below then dereferences it, ending
			// in a NullReferenceException rather than WorkflowException.
			ActivityVariant vari = GetActivityVariant(activityVariantId);
			DropActivityVariant(vari);
		}

        public void DropActivityVariant(string activityVariants) {
			// Comma-separated variable ids, each dropped as a variable through the per-id path (so a
			// released process refuses it); empty entries are skipped.
			foreach (string id in activityVariants.Split(',')) if (id.Length != 0) DropActivityVariant(new System.Guid(id));
		}

        public ActivityVariant CreateActivityVariant(Activity activity, System.Xml.XmlNode node) {
			if (! WorkflowUtils.IsAllowedUpdate(activity.Process))
				throw new WorkflowException("can not alter the released process.");
			WorkflowUtils.DoPreUpdateProcess(activity.Process);
			
			//流程实例化规则服务
			Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService ws = new Kingdee.ERP.HRMS.Data.WorkflowEnactmentRuleService();
			// Works like the typed overload, but the service receives the XML node in place of
			// separate type, name and default value.
			System.Guid variantId = ws.CreateActivityVariant(activity.Id, node);
			return GetActivityVariant(variantId);
		}

	}

}
