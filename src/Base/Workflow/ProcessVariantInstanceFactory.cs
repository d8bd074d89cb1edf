/*
 * Stores and reads the values that process variables hold in running process instances. Reads
 * query Wf_ProcesseVariantInstances directly through DbInfo with positional ? parameters.
 * Creating, setting and dropping values go through WorkflowExecuteRuleService instead. Creation
 * re-reads the new row by the Id the service returns, so callers get what was stored. The Instance
 * property hands out one shared factory, which also builds the list collections.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessVariantInstanceFactory : VariantInstanceFactory
	{
		/// <summary>
		/// Holds the one shared factory; it is created on the first read of Instance and reused
		/// after that.
		/// </summary>
		private static ProcessVariantInstanceFactory _instance;

		public static ProcessVariantInstanceFactory Instance
		{
			get
			{
				if (_instance == null) 
				{
					_instance = new ProcessVariantInstanceFactory();
				}

				return _instance;
			}
		}

		public void SetInstanceValue(ProcessVariantInstance procVariantInst, object value)
		{
			// The instance validates the value and turns it into its string form, and only that
			// string reaches the service; an invalid value throws ArgumentException with a
			// localized message and writes nothing.
			if (procVariantInst.Validate(value))
			{
				string strValue = procVariantInst.ToString(value);

				WorkflowExecuteRuleService ruleServ = new WorkflowExecuteRuleService();

				ruleServ.SetProcessVariantInstanceValue(procVariantInst.Id, strValue);			

				return;
			}

			throw new ArgumentException(HRResource.GetResource("非法的变量值。","009004025519"));
		}

		public override VariantInstance GetVariantInstance(DataRow dataRow)
		{
			return new ProcessVariantInstance(dataRow);
		}

		/// <summary>
		/// Looks up the value of one definition within one process instance and returns the first
		/// matching row, or null when that instance holds no value for it.
		/// </summary>
		public ProcessVariantInstance GetProcessVariantInstance(ProcessInstance processInst,
			ProcessVariant processVariant)
		{
			string strSql = @"
					SELECT * 
						FROM Wf_ProcesseVariantInstances 
							WHERE ProcessInstId = ?
								AND DefinitionId = ?
				";

			DbInfo db = new DbInfo();
			DataTable tb;

			// Parameters bind to the ? markers by position, so their order must match the WHERE
			// clause: process instance first, then definition.
			db.RunSelectCommand(strSql, out tb, 
				DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id),
				DbUtils.MakeGuidInParam("DefinitionId", processVariant.Id)
			);

			if (tb.Rows.Count != 0)
			{
				return new ProcessVariantInstance(tb.Rows[0]);
			}

			return null;
		}
		/// <summary>
		/// Builds a ProcessVariantInstance from the first row with this Id, or returns null when
		/// none exists.
		/// </summary>
		public override VariantInstance GetVariantInstance(Guid variantId)
		{
			string strSql = @"
					SELECT * 
						FROM Wf_ProcesseVariantInstances 
							WHERE Id = ?
				";

			DbInfo db = new DbInfo();
			DataTable tb;

			db.RunSelectCommand(strSql, out tb, 
				DbUtils.MakeGuidInParam("Id", variantId)
			);

			if (tb.Rows.Count != 0)
			{
				return new ProcessVariantInstance(tb.Rows[0]);
			}

			return null;
		}

		public VariantInstanceCollection GetProcessVariantInstanceList(ProcessInstance instance)
		{
			string strSql = @"
					SELECT *
						FROM Wf_ProcesseVariantInstances
							WHERE ProcessInstId = ?
				";

			DbInfo db = new DbInfo();
			DataTable tb;
			
			db.RunSelectCommand(strSql, out tb, 
				DbUtils.MakeGuidInParam("ProcessInstId", instance.Id)
				);

			// Always returns a new collection and never null; the shared factory is passed along
			// with the rows.
			return new VariantInstanceCollection(tb, Instance);
		}
		
		public ProcessVariantInstance CreateProcessVariantInstance(ProcessInstance instance, ProcessVariant variant, string defaultValue)
		{
			WorkflowExecuteRuleService ruleService = new WorkflowExecuteRuleService();

			Guid variantInstanceId = ruleService.CreateProcessVariantInstance(instance.Id, variant.Id, defaultValue);

			// The cast holds because GetVariantInstance(Guid) only builds ProcessVariantInstance
			// objects; the result is null if the new row cannot be read back.
			return (ProcessVariantInstance)GetVariantInstance(variantInstanceId);
		}

		public void DropProcessVariantInstance(ProcessVariantInstance processVariantInstance)
		{
			WorkflowExecuteRuleService ruleService = new WorkflowExecuteRuleService();

			ruleService.DropProcessVariantInstance(processVariantInstance.Id);
		}

		public void DropProcessVariantInstance(Guid processVariantId)
		{
			WorkflowExecuteRuleService ruleService = new WorkflowExecuteRuleService();

			ruleService.DropProcessVariantInstance(processVariantId);
		}


		/// <summary>
		/// Takes a comma-separated list of Ids. For "a,,b", the empty entry is skipped, and each
		/// other entry must parse as a Guid. A bad entry throws, but entries before it have already
		/// been dropped.
		/// </summary>
		public void DropProcessVariantInstance(string processVariants)
		{
			string[] ftemp = processVariants.Split(',');

			for(int i=0; i<ftemp.Length; i++)
			{
				if(ftemp[i] != null && ftemp[i].Length!=0)
					this.DropProcessVariantInstance( new Guid(ftemp[i]));
			}
		}
	}
}
