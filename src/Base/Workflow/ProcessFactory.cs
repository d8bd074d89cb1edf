/*
 * Manages workflow process definitions stored in Wf_Processes through one shared instance. Reads
 * run SQL directly through DbInfo and wrap the rows in Process or ProcessCollection objects.
 * Creates, clones, drops and property changes go to WorkflowEnactmentRuleService, and creates and
 * clones then read the stored row back with GetProcess(Guid). Property setters follow a fixed
 * order: WorkflowUtils.IsAllowedUpdate refuses published processes, then
 * WorkflowUtils.DoPreUpdateProcess runs, and only then is the service called.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.Xml;

	using Kingdee.ERP.HRMS.Common;

	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
	using Kingdee.ERP.HRMS.Application;
	using Kingdee.ERP.HRMS.Base.Workflow;

	/// <summary>
	///   PUBLIC CLASS <c>ProcessFactory</c> 流程工厂
	/// </summary>
	public class ProcessFactory
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor is private, so Instance is the
        /// only way to get a ProcessFactory.
        /// </summary>
        static ProcessFactory _instance;

        #region Properties

        /// <summary>
        ///   PUBLIC STATIC PROPERTY <c>Instance</c> - 获得工厂实例
        /// </summary>
		public static ProcessFactory Instance
		{
			get
			{
				// The first access builds the object, and every later access returns that same
				// object.
				if(_instance==null)
				{
					_instance=new ProcessFactory();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Template for SchemaTable, built on first use and kept for the life of the instance.
		/// </summary>
		DataTable __dt=null;

		public DataTable SchemaTable
		{
			get
			{
				if(__dt==null)
				{
					// Every column is typed object, so any value the caller puts in a row is
					// accepted without conversion.
					__dt=new DataTable();
					__dt.Columns.Add("Id",typeof(object));
					__dt.Columns.Add("Name",typeof(object));
					__dt.Columns.Add("Description",typeof(object));
					__dt.Columns.Add("PackageId",typeof(object));
					__dt.Columns.Add("StartActivityId",typeof(object));
					__dt.Columns.Add("ResponsibleId",typeof(object));
					__dt.Columns.Add("PublicationStatus",typeof(object));
					__dt.Columns.Add("IsCrossCompany",typeof(object));
					__dt.Columns.Add("Version",typeof(object));
					__dt.Columns.Add("DataSchema",typeof(object));
					__dt.Columns.Add("Layout",typeof(object));
					__dt.Columns.Add("CreationTime",typeof(object));
					__dt.Columns.Add("FormId",typeof(object));
				}
				// DataTable.Clone copies only the columns, not the rows, so each caller gets an
				// empty table and changes to it never reach the cached template.
				return __dt.Clone();
			}
		}
		#endregion

		/// <summary>
		///   PRIVATE CONSTRUCTOR <c>ProcessFactory</c>
		/// </summary>
		private ProcessFactory()
		{
		}

        ///<summary>
        ///  得到流程对象
        /// </summary>
        ///<param name="procId"></param>
        ///<returns></returns>
        public Process GetProcess(Guid procId)
        {
            // Looks up one row by primary id and returns it as a Process, or null when no row has
            // that id.
            string sqlText = @"
					SELECT * 
						FROM Wf_Processes 
							WHERE Id = ?
				";
            DataTable dt;
            DbInfo db 
                = new DbInfo();
            db.RunSelectCommand(
                sqlText,
                out dt,
                DbUtils.MakeGuidInParam("Id", procId));

            if (dt.Rows.Count > 0)
            {
                return new Process(dt.Rows[0]);
            }
            return null;
        }

        ///<summary>
        ///  得到流程包含的活动数量
        /// </summary>
        ///<param name="procId"></param>
        ///<returns></returns>
        public int GetActivityNum(Guid procId)
        {
            // Counts the Wf_Activities rows whose ProcessId matches; a process with no activities
            // gives 0.
            string sqlText = @"
					SELECT count(*)
						FROM Wf_Activities
							WHERE ProcessId = ?
				";
            DbInfo db = new DbInfo();
            // The scalar result is unboxed straight to int.
            return (int)db.RunScalarCommand(
                sqlText,
                DbUtils.MakeGuidInParam("ProcessId", procId));
        }

        public Process CreateProcess(Package package
            , User author
            , string name
            , string description
            , int version
            , bool isCrossCompany
            , string layout)
        {
            // A null author is passed on as Guid.Empty; package itself is dereferenced, so it must
            // not be null.
            return CreateProcess(package.Id
                , author == null ? Guid.Empty : author.ID
                , name
                , description
                , version
                , isCrossCompany
                , layout);
        }

		public Process CreateProcess(Guid packageId
			,	Guid authorId
			,	string name
			,	string description
			,	int version
			,	bool isCrossCompany
			,	string layout)
		{
			// Check if process already exists
			if(this.Exists(packageId,name,version))
			{
				// The same name with a different version is allowed; only an exact package, name
				// and version match is rejected here.
				throw new WorkflowException(" the same name and same version's process already exist in the package."
                    +"Name = " +name);
			}
			Guid id;
			WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
			// The new process always starts as UnderRevision, so setters that check
			// IsAllowedUpdate can still change it.
			id=srv.CreateProcess(
				packageId
				,authorId
				,name
				,(int)PublicationStatus.UnderRevision
				,isCrossCompany
				,description
				,version
				,layout);
			// The service returns only the new id, so the row is read back to return a Process
			// that holds the stored values.
			return Instance.GetProcess(id);
		}

		/// <summary>
		/// The XML document is handed to the service unchanged, and the resulting row is read back
		/// by its new id.
		/// </summary>
		public Process CreateProcess(XmlDocument xmlDoc)
		{
			Guid id;
			WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
			id = srv.CreateProcess(xmlDoc);
			return Instance.GetProcess(id);
		}

        public Process CreateProcess(XmlDocument xmlDoc, bool isUseNewID)
        {
            Guid id;
            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            // isUseNewID is passed through; what it changes is decided inside the service.
            id = srv.CreateProcess(xmlDoc, isUseNewID);
            return Instance.GetProcess(id);
        }

        public bool Exists(Guid packageId, string procName, int version)
        {
            // Name is sent as NVarChar of length 50, and the method returns true when at least one
            // row matches all three values.
            string sqlText = @"
					SELECT count(*)
						FROM Wf_Processes 
							WHERE PackageId = ?
								AND Name = ?
								AND Version = ?
				";
            DbInfo db = new DbInfo();
            object returnValue = db.RunScalarCommand(
                sqlText,
                DbUtils.MakeGuidInParam("PackageId", packageId),
                DbUtils.MakeNVarCharInParam("Name", procName, 50),
                DbUtils.MakeInt32InParam("Version", version));
            return DbUtils.GetInt32Value(returnValue) > 0;
        }


        public bool Exists(Guid packageId, string procName)
        {
            // Same check without the version, so it returns true if any version of the name exists
            // in the package.
            string sqlText = @"
					SELECT count(*)
						FROM Wf_Processes 
							WHERE PackageId = ?
								AND Name = ?
								
				";
            DbInfo db = new DbInfo();
            object returnValue = db.RunScalarCommand(
                sqlText,
                DbUtils.MakeGuidInParam("PackageId", packageId),
                DbUtils.MakeNVarCharInParam("Name", procName, 50));
            return DbUtils.GetInt32Value(returnValue) > 0;
        }

        public Process GetProcess(Package package, string name, int version)
        {
            // Exact match on package, name and version; returns the first row found, or null when
            // none matches.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE (PackageId = ?) 
								AND (Name = ?)
								AND (Version = ?)
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("PackageId", package.Id)
                , DbUtils.MakeNVarCharInParam("Name", name, 50)
                , DbUtils.MakeInt32InParam("Version", version));

            if(dataTable.Rows.Count>0)
                return new Process(dataTable.Rows[0]);

            return null;
        }

        public void DropProcess(Process process)
        {
            DropProcess(process.Id);
        }

        /// <summary>
        /// Removes every process of the package in one service call, without the per-process
        /// IsAllowedUpdate call made in DropProcess(Guid).
        /// </summary>
        public void DropProcess(Package package)
        {
            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.DropPackageAllProcess(package.Id);
        }

        public void DropProcess(Guid processId)
        {
            // Every single-process drop path ends here, so this WorkflowUtils.IsAllowedUpdate call
            // runs before each service delete.
            WorkflowUtils.IsAllowedUpdate(processId);

            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.DropProcess(processId);
        }

        public void DropProcess(string processIds)
        {
            // The comma-separated ids are resolved to rows first, and each one is dropped through
            // the per-id path.
            ProcessCollection processs = Instance.GetProcessList(processIds);
            foreach(Process proc in processs)
            {
                DropProcess(proc);
            }
        }

        public PublicationStatus GetProcessStatus(Guid processId)
        {
            // Loads the whole row to read one field; GetPublicationStatus reads only that column.
            Process proc = GetProcess(processId);
            if (proc == null)
            {
                throw new WorkflowException("can not get Process from DB with Guid "+processId);
            }
            return proc.PublicationStatus;
        }

        public void DropProcess(Package package, string name, int version)
        {
            Process proc = GetProcess(package, name, version);
            // A package, name and version with no matching row is ignored without an error.
            if(proc!=null)
            {
                DropProcess(proc);
            }
        }

        /// <summary>
        /// Changes the status directly, without the IsAllowedUpdate and DoPreUpdateProcess steps
        /// the public setters run.
        /// </summary>
        internal void SetProcessStatus(Process process, PublicationStatus status)
        {
            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.ChangeProcessPulicationsStatus(process.Id, (int)status);
        }

        public Process GetProcess(Package package, string name)
        {
            // Version DESC puts the highest version first, so with versions 1, 2 and 3 under this
            // name the row for version 3 is returned.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE (PackageId = ?) AND (Name = ?)
								ORDER BY name,Version DESC
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("PackageId", package.Id)
                , DbUtils.MakeNVarCharInParam("Name", name, 50));

            if (dataTable.Rows.Count > 0)
                return new Process(dataTable.Rows[0]);

            return null;
        }

        public ProcessCollection GetProcessList(Package package, string processName)
        {
            // Returns every version of the name, newest first; an unknown name gives an empty
            // collection.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE (PackageId = ?) AND (Name = ?)
								ORDER BY name,Version DESC
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("PackageId", package.Id)
                , DbUtils.MakeNVarCharInParam("Name", processName, 50));

            return new ProcessCollection(dataTable);
        }

        public ProcessCollection GetProcessList(Package package, string processName, Process notIncludeProcess)
        {
            // The placeholders are positional, so the parameters must stay in package, name,
            // excluded-id order whatever their names are.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE (PackageId = ?) 
								AND (Name = ?)
								AND (Id <> ?)
								ORDER BY name,Version DESC
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("PackageId", package.Id)
                , DbUtils.MakeNVarCharInParam("Name", processName, 50)
                , DbUtils.MakeGuidInParam("NotIncludeProcId", notIncludeProcess.Id));

            return new ProcessCollection(dataTable);
        }

        public ProcessCollection GetProcessList(Package package)
        {
            // Processes are ordered by name, then newest version first within each name.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE (PackageId = ?)
								ORDER BY name,Version DESC
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("PackageId", package.Id));
            return new ProcessCollection(dataTable);
        }

        public void Clone(Process source, ref Process destination)
        {
            // The service copies the source and returns the copy's id; destination is replaced by
            // the copy read back from the database.
            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            Guid id = srv.CloneProcess(source.Id);
            destination = Instance.GetProcess(id);
        }

        public PublicationStatus GetPublicationStatus(Guid processId)
        {
            string sqlText = @"
					SELECT PublicationStatus
						FROM Wf_Processes
							WHERE Id = ?
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText,
                out dataTable,
                DbUtils.MakeGuidInParam("Id", processId));
            // Unlike GetProcess, which returns null, a missing id throws a WorkflowException here.
            if (dataTable.Rows.Count <= 0)
            {
                throw new WorkflowException("can not get Process form DB with Guid "+processId);
            }

            int ps;
            // The stored integer is cast to the PublicationStatus enum without a range check.
            DbUtils.GetValue(dataTable.Rows[0], "PublicationStatus", out ps);

            return (PublicationStatus)ps;
        }

        public void SetActivityForm(Process process, Form.Form form)
        {
            // A process that IsAllowedUpdate rejects raises a WorkflowException with a localized
            // message, so nothing is changed.
            if (!WorkflowUtils.IsAllowedUpdate(process))
            {
                throw new WorkflowException(
                    HRMS.Common.HRResource.GetResource("已经发布的流程不能更改！", "009004025502"));
            }
            // DoPreUpdateProcess runs only after the permission check and before the form id is
            // written.
            WorkflowUtils.DoPreUpdateProcess(process);
            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.SetProcessForm(process.Id, form.Id);
        }

        public void SetResponsible(Process process, Guid responsibleId)
        {
            if (!WorkflowUtils.IsAllowedUpdate(process))
            {
                throw new WorkflowException(
                    HRMS.Common.HRResource.GetResource("已经发布的流程不能更改！", "009004025502"));
            }

            // Same order as SetActivityForm: check, pre-update step, then the service write.
            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.SetProcessResponsible(process.Id, responsibleId);
        }

        public void SetProcessStartActivity(Process process, Activity activity)
        {
            if (!WorkflowUtils.IsAllowedUpdate(process))
            {
                throw new WorkflowException(
                    HRMS.Common.HRResource.GetResource("已经发布的流程不能更改！", "009004025502"));
            }
            // The activity is stored only by its Id.
            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService srv = new WorkflowEnactmentRuleService();
            srv.SetProcessStartActivity(process.Id, activity.Id);
        }

        public ProcessCollection GetProcessList(ProcessCategory category)
        {
            // Joins processes to the category membership table, so only processes listed as
            // members of this category are returned, sorted by name and newest version first.
            string sqlText = @"
					SELECT a.*
						FROM Wf_Processes a ,Wf_ProcessGagoryMembers b 
							WHERE a.Id = b.ProcessId and b.CategoryId = ?
								ORDER BY a.name,a.Version DESC
					
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeGuidInParam("CategoryId", category.Id));
            return new ProcessCollection(dataTable);
        }

        public ProcessCollection GetProcessList()
        {
            // No filter and no ORDER BY, so the row order is whatever the database returns.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes 
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText, out dataTable);
            return new ProcessCollection(dataTable);
        }

        public ProcessCollection GetProcessListInNameLike(string likeStatement)
        {
            // likeStatement is used as the whole LIKE pattern, so the caller must supply any
            // wildcards; null becomes an empty string.
            string sqlText = @"
					SELECT *
						FROM Wf_Processes 
						WHERE Name like ?";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText
                , out dataTable
                , DbUtils.MakeNVarCharInParam("Name", likeStatement == null ? string.Empty : likeStatement, 4000));
            return new ProcessCollection(dataTable);
        }

        public ProcessCollection GetProcessList(string processIds)
        {
            if(processIds==null)
            {
                throw new ArgumentNullException("processIds");
            }
            // Only commas separate ids, so an id with spaces around it is sent with those spaces.
            string[] ids = processIds.Split(new char[] {','});

            string sqlText = @"
					SELECT *
						FROM Wf_Processes
							WHERE ID IN
									(
				";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // Empty entries are skipped. For "a,,b" the split gives "a", "" and "b", the
            // parameters are Id0 and Id2, and the SQL ends in IN (?,?).
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != null && ids[i].Length > 0)
                {
                    // A comma goes in before every placeholder except the first, keeping the IN
                    // list well formed.
                    if (parameters.Count != 0)
                    {
                        sqlText = sqlText + ",";
                    }
                    sqlText = sqlText + "?";
                    // Each id is sent as an NVarChar string of length 50, not as a Guid parameter.
                    parameters.Add(DbUtils.MakeNVarCharInParam("Id" + i, ids[i], 50));
                }
            }
            sqlText = sqlText + (parameters.Count == 0 ? "NULL)" : ")");
            DbInfo db = new DbInfo();
            DataTable dataTable;
            // Any failure of the query is reported as a plain Exception whose message is the
            // generated SQL text.
            try
            {
                db.RunSelectCommand(sqlText, out dataTable, parameters.ToArray());
            }
            catch
            {
                throw new Exception(sqlText);
            }
            return new ProcessCollection(dataTable);
        }

        /// <summary>
        /// Returns the same rows as GetProcessList() as a raw DataTable, without wrapping them in a
        /// ProcessCollection.
        /// </summary>
        public DataTable GetProcessDataTable()
        {
            string sqlText = @"
					SELECT *
						FROM Wf_Processes 
				";
            DbInfo db = new DbInfo();
            DataTable dataTable;
            db.RunSelectCommand(sqlText, out dataTable);
            return dataTable;
        }
	}
}
