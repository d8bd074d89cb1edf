using System;
using System.Collections;
using Kingdee.BOS.SystemFramework;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.WebUI
{
	/// <summary>
	/// The base of the workflow pages: the assignment of the XPDL engine that the request names
	/// (AssignmentID in the query or the form) and its submission, made with the session's
	/// connection (Session["ConnectionInfo"], whose UserID is the submitting user). The business
	/// object of a submit is the assignment's process instance, which the engine already knows; the
	/// back activities, when given, send the process back to them, else it goes on to the chosen
	/// next activities (all when none are chosen), assigned to the chosen employees (ids, comma
	/// separated; their performers when none are chosen). A submit gives false when the assignment is
	/// not open or not the submitter's.
	/// </summary>
	public class KDBasePage : System.Web.UI.Page
	{
		protected string AssignmentID
		{
			get { return Request["AssignmentID"] ?? string.Empty; }
		}

		public bool SubmitAssignment(string businessObjId, string businessObjName, string backActivityIds)
		{
			return Submit(backActivityIds, null, null);
		}

		public bool SubmitAssignment(object businessObj, string backActivityIds, string nextActivityIds, string empIds)
		{
			return Submit(backActivityIds, nextActivityIds, empIds);
		}

		public bool SubmitAssignment(string businessObjId, string businessObjName, string backActivityIds, string nextActivityIds, string empIds)
		{
			return Submit(backActivityIds, nextActivityIds, empIds);
		}

		public bool SubmitAssignment(Hashtable businessObjs, string backActivityIds, string nextActivityIds, string empIds)
		{
			return Submit(backActivityIds, nextActivityIds, empIds);
		}

		/// <summary>
		/// Submits the assignment given; result -1 sends the process back to backActivityIds (activities
		/// of a lower level), 0 and 1 move it on. The outs: the activities started, whether every
		/// assignment of the activity is done, the names of the next activities nobody was assigned to.
		/// </summary>
		public bool SubmitAssignment(string assignment, int result, string backActivityIds, out ArrayList activitInstanceInforList, out bool isAllfollowed, out string noHandlerAcitivitys)
		{
			return Submit(assignment, result < 0 ? backActivityIds : null, null, null, out activitInstanceInforList, out isAllfollowed, out noHandlerAcitivitys);
		}

		private bool Submit(string backActivityIds, string nextActivityIds, string empIds)
		{
			ArrayList activities;
			bool isAllFollowed;
			string noHandlerActivities;
			return Submit(AssignmentID, backActivityIds, nextActivityIds, empIds, out activities, out isAllFollowed, out noHandlerActivities);
		}

		/// <summary>
		/// Every submit goes here: the engine's submit, then, once the whole activity is done, the
		/// outcome of a process that has ended handed on to its business (WorkflowWebUtils.OnAssignmentSubmitted).
		/// </summary>
		private bool Submit(string assignment, string backActivityIds, string nextActivityIds, string empIds,
			out ArrayList activities, out bool isAllFollowed, out string noHandlerActivities)
		{
			bool submitted = AssignmentManager.SubmitAssignment(Session["ConnectionInfo"] as KDConnectionInfo, assignment, backActivityIds, nextActivityIds, empIds,
				out activities, out isAllFollowed, out noHandlerActivities);
			if (submitted && isAllFollowed)
				WorkflowWebUtils.OnAssignmentSubmitted(assignment);
			return submitted;
		}
	}
}
