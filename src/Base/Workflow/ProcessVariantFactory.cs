/*
 * Manages process variable definitions stored in Wf_ProcesseVariants, read by name, by Id or by
 * owning process. Most creates go through WorkflowEnactmentRuleService, and one inserts the row
 * directly. Every create re-reads the definition by its new Id, so the returned object reflects
 * the stored row. Overloads that take a Process call WorkflowUtils.DoPreUpdateProcess before
 * writing. Drop and the XML create also first reject processes that WorkflowUtils.IsAllowedUpdate
 * refuses. Overloads that take a string process Id or a model process skip these steps. Overloads
 * with connInfo pass a connection string down to DbUtils or the service.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow.Common;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessVariantFactory : VariantFactory
	{
		private static ProcessVariantFactory _instance;

		public static ProcessVariantFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ProcessVariantFactory();
				}

				return _instance;
			}
		}

		/// <summary>
		/// The name is bound as NVarChar(50), and the query is not limited to one process. When
		/// several processes share a name, the first row returned wins; null means no match.
		/// </summary>
		public ProcessVariant GetProcessVariant(string variantName)
		{
			string strSql = @"
					SELECT *
						FROM Wf_ProcesseVariants
							WHERE Name = ?
				";

			DbInfo db = new DbInfo();
			DataTable tb;

			db.RunSelectCommand(strSql, out tb, 
				DbUtils.MakeNVarCharInParam("Name", variantName, 50));

			if (tb.Rows.Count != 0)
			{
				return new ProcessVariant(tb.Rows[0]);
			}

			return null;
		}


		/// <summary>
		/// Reads through the static DbUtils.RunSelectCommand rather than a DbInfo instance; every
		/// create overload depends on this lookup to return its result.
		/// </summary>
		public ProcessVariant GetProcessVariant(Guid variantId)
		{
			string strSql = @"
					SELECT *
						FROM Wf_ProcesseVariants
							WHERE Id = ?
				";

			DataTable tb;

			DbUtils.RunSelectCommand(strSql, out tb,
				DbUtils.MakeGuidInParam("Id", variantId));

			if (tb.Rows.Count != 0)
			{
				return new ProcessVariant(tb.Rows[0]);
			}

			return null;
		}

		/// <summary>
		/// Runs the same Id lookup against the connection that connInfo describes rather than the
		/// default one.
		/// </summary>
		public ProcessVariant GetProcessVariant(Guid variantId,string connInfo)
		{
			string strSql = @"
					SELECT *
						FROM Wf_ProcesseVariants
							WHERE Id = ?
				";

			DataTable tb;

			DbUtils.RunSelectCommand(strSql,connInfo, out tb,
				DbUtils.MakeGuidInParam("Id", variantId));

			if (tb.Rows.Count != 0)
			{
				return new ProcessVariant(tb.Rows[0]);
			}

			return null;
		}
		/// <summary>
		/// Rows come back sorted by Name, so the collection follows name order.
		/// </summary>
		public VariantCollection GetProcessVariantList(Process process)
		{
			string strSql = @"
					SELECT *
						FROM Wf_ProcesseVariants
							WHERE ProcessId = ?
								ORDER BY Name
				";

			DbInfo db = new DbInfo();
			DataTable tb;

			db.RunSelectCommand(strSql, out tb,
				DbUtils.MakeGuidInParam("ProcessId", process.Id)
				);

			return new VariantCollection(tb, this);
		}

		public override Variant GetVariant(DataRow dataRow)
		{
			return new ProcessVariant(dataRow);
		}

		public override Variant GetVariant(Guid variantId)
		{
			return GetProcessVariant(variantId);
		}

		/// <summary>
		/// DataType is passed as its integer value. DoPreUpdateProcess runs before the service
		/// creates the row.
		/// </summary>
		public ProcessVariant CreateProcessVariant(Process  process, 
			DataType dataType, string name, string defaultValue)
		{
			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(process.Id, (int)dataType, name, defaultValue);			

			return GetProcessVariant(variantId);
		}

		/// <summary>
		/// Same as the overload above, plus the traditional-Chinese and English display names.
		/// </summary>
		public ProcessVariant CreateProcessVariant(Process  process, 
			DataType dataType, string name, string name_cht, string name_en, string defaultValue)
		{
			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(process.Id, (int)dataType, name, name_cht, name_en, defaultValue);			

			return GetProcessVariant(variantId);
		}
		/// <summary>
		/// The model process carries its Id as a string, and new Guid parses it. A malformed Id
		/// throws FormatException before the service is called. No pre-update step runs here.
		/// </summary>
		public ProcessVariant CreateProcessVariant(Erp.Base.Workflow.Model.Process  process, 
			DataType dataType, string name, string name_cht, string name_en, string defaultValue)
		{
			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(
				new Guid(process.Id),
				(int)dataType,
				name,
				name_cht,
				name_en,
				defaultValue);			

			return GetProcessVariant(variantId);
		}
		/// <summary>
		/// A malformed processId throws FormatException before any write.
		/// </summary>
		public ProcessVariant CreateProcessVariant(string processId, 
			DataType dataType, string name,string name_cht,string name_en,string defaultValue)
		{
			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(
				new Guid(processId),
				(int)dataType,
				name,
				name_cht,
				name_en,
				defaultValue);			

			return GetProcessVariant(variantId);
		}
		public ProcessVariant CreateProcessVariant(string processId, 
			DataType dataType, string name,string defaultValue)
		{
			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(
				new Guid(processId),
				(int)dataType,
				name,
				defaultValue);			

			return GetProcessVariant(variantId);
		}
		/// <summary>
		/// connInfo goes to the service as its first argument; the definition is then re-read
		/// through GetProcessVariant(Guid, string) on the same connection.
		/// </summary>
		public ProcessVariant CreateProcessVariant(string connInfo,string processId, 
			DataType dataType, string name,string name_cht,string name_en,string defaultValue)
		{
			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();
			Guid variantId;

			variantId = enactmentService.CreateProcessVariant(
				connInfo,
				new Guid(processId),
				(int)dataType,
				name,
				name_cht,
				name_en,
				defaultValue);			

			return GetProcessVariant(variantId, connInfo);
		}
		/// <summary>
		/// Inserts the row itself through DbUpdate instead of the service. The Id is generated here
		/// with Guid.NewGuid, so the row can be re-read without a value coming back. Names are
		/// bound as NVarChar(50) and the default value as long text. No IsAllowedUpdate or
		/// DoPreUpdateProcess step runs.
		/// </summary>
		public ProcessVariant CreateProcessVariantNoComPlus(Process  process, 
			DataType dataType, string name, string name_cht, string name_en, string defaultValue)
		{
			string strSql = @"
					INSERT INTO Wf_ProcesseVariants
						(Id, ProcessId,DataType,Name,Name_CHT,Name_EN,DefaultValue)
					VALUES (?,?,?,?,?,?,?)
				";

			Guid id = Guid.NewGuid();
			DbUpdate db=new DbUpdate();
			db.RunCommand(strSql, 
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ProcessId", process.Id),
				DbUtils.MakeInt32InParam("DataType", (int)dataType),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Name_CHT", name_cht, 50),
				DbUtils.MakeNVarCharInParam("Name_EN", name_en, 50),
				DbUtils.MakeLongVarWCharInParam("DefaultValue", defaultValue));
			return GetProcessVariant(id);
		}
		/// <summary>
		/// The release check comes first, so a released process throws WorkflowException before
		/// DoPreUpdateProcess runs or anything is deleted.
		/// </summary>
		public void DropProcessVariant(ProcessVariant processVariant)
		{
			Process process = processVariant.Process;

			if (! WorkflowUtils.IsAllowedUpdate(process))
			{
				throw new WorkflowException("can not alter the released process.");
			}

			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();

			enactmentService.DropProcessVariant(processVariant.Id);
		}
		/// <summary>
		/// Loads the definition first so the drop can check its owning process.
		/// </summary>
		public void DropProcessVariant(Guid processVariantId)
		{
			ProcessVariant processVariant = GetProcessVariant(processVariantId);

			DropProcessVariant(processVariant);
		}


		/// <summary>
		/// Works like the instance-value list drop: empty entries are skipped, and a bad Id or a
		/// refused process stops the loop after earlier Ids are already dropped.
		/// </summary>
		public void DropProcessVariant(string processVariantIds)
		{
			string[] ftemp = processVariantIds.Split(',');

			for(int i=0; i<ftemp.Length; i++)
			{
				if(ftemp[i] != null && ftemp[i].Length!=0)
					this.DropProcessVariant( new Guid(ftemp[i]));
			}
		}
		/// <summary>
		/// Applies the same release check as drop. The XML node goes unchanged to the service,
		/// which returns the new Id that is then read back.
		/// </summary>
		public ProcessVariant CreateProcessVariant(Process process, XmlNode node)
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
			{
				throw new WorkflowException("can not alter the released process.");
			}

			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentService = new WorkflowEnactmentRuleService();

			Guid processVariantId = enactmentService.CreateProcessVariant(process.Id, node);

			return GetProcessVariant(processVariantId);
		}

	}
}
