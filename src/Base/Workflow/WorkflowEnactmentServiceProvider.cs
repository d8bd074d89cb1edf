/*
 * Gives one entry point for workflow definitions: creating, finding, updating and removing
 * processes and packages. Reads go through the ProcessFactory and PackageFactory singletons.
 * Package creation, package removal and process updates go through a new
 * WorkflowEnactmentRuleService, after which the result is loaded again from the factories.
 * GetRecruitProcess runs its own SQL to pick a process from the recruit category by its number of
 * activities.
 */
using System;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;
using System.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Summary description for WorkflowEnactmentServiceProvider.
    /// </summary>
    public class WorkflowEnactmentServiceProvider
    {
        public WorkflowEnactmentServiceProvider()
        {
        }	

        public Process CreateProcess(string procName, string procDesc)
        {
            // Creates the process in the global package with a null user.
            return ProcessFactory.Instance.CreateProcess(PackageFactory.Instance.Global, (Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User)null, procName, procDesc, 1, false, null); 
        }

        public bool ExistsProcess(Package package, string processName, int version)
        {
            return ProcessFactory.Instance.Exists(package.Id, processName, version);
        }

        public void RemoveProcess(Process process)
        {
            ProcessFactory.Instance.DropProcess(process);
        }

        /// <summary>
        /// 根据流程描述xml创建流程实体
        /// </summary>
        /// <param name="xmlDoc">流程描述xml</param>
        /// <returns>流程实体</returns>
        public Process CreateProcess(XmlDocument xmlDoc)
        {
            return ProcessFactory.Instance.CreateProcess(xmlDoc);
        }

        public Package CreatePackage(string packageName, string packageDesc)
        {
            // Throws WorkflowException for a duplicate name instead of creating a second package.
            // The new package is then loaded back by its ID.
            if (PackageFactory.Instance.Exist(packageName))
            {
                throw new WorkflowException("package already exist.");
            }

            Guid packageID;
            WorkflowEnactmentRuleService wf = new WorkflowEnactmentRuleService();
            packageID = wf.CreateProcessPackage(packageName, packageDesc);

            return PackageFactory.Instance.GetPackage(packageID);
        }

        public bool ExistPackage(string packageName)
        {
            return PackageFactory.Instance.Exist(packageName);
        }

        public Package GetPackage(string packageName)
        {
            return PackageFactory.Instance.GetPackage(packageName);
        }

        public Process GetProcess(Guid processId)
        {
            return ProcessFactory.Instance.GetProcess(processId);
        }

        public void RemovePackage(string packageName)
        {
            WorkflowEnactmentRuleService wf = new WorkflowEnactmentRuleService();
            wf.DropProcessPackage(packageName);
        }

        /// <summary>
        /// Drops the package by its Id and sets the caller's reference to null, so the caller
        /// cannot use it afterwards.
        /// </summary>
        public void RemovePackage(ref Package package)
        {
            WorkflowEnactmentRuleService wf = new WorkflowEnactmentRuleService();
            wf.DropProcessPackage(package.Id);
            package = null;
        }

        public Process UpdateProcess(Process process, XmlDocument xmlDoc)
        {
            WorkflowEnactmentRuleService wf = new WorkflowEnactmentRuleService();
            // The update works on the stored definition, so the returned Process is a fresh load,
            // not the object passed in.
            wf.UpdateProcess(process.Id, xmlDoc);

            return ProcessFactory.Instance.GetProcess(process.Id);
        }

		/// <summary>
		/// Picks a process in the recruit category with exactly level + 1 activities; for example,
		/// level 2 matches a process with 3 activities. Returns null when no process matches.
		/// </summary>
		public Process GetRecruitProcess(int level)
		{
			string cmdText = @"
					SELECT Top 1 b.Id 
						FROM Wf_ProcessGagoryMembers a, Wf_Processes b 
							WHERE a.CategoryId = ? and a.ProcessId  = b.Id 
								and (select count(*) from Wf_Activities where ProcessId = B.Id) = ? 
					";

			DbInfo info = new DbInfo();

			System.Data.DataTable dt;

			// The parameters follow the order of the ? marks: the category ID first, then the
			// activity count.
			info.RunSelectCommand(
				cmdText,
				out dt,
				DbUtils.MakeGuidInParam("CategoryId", ProcessCategoryFactory.Instance.RecruiteCategory.Id), 
				DbUtils.MakeInt32InParam("", level+1));

			if(dt.Rows.Count != 0)
			{
				Guid guid;
				DbUtils.GetValue(dt.Rows[0], "Id", out guid);
				return ProcessFactory.Instance.GetProcess(guid);
			}

			return null;
		}
    }
}
