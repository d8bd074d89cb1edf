/*
 * Queues job-level period changes in memory and writes them to the database only when Record runs,
 * so a caller can note several ends and starts and commit them together. Each queued entry is an
 * object array whose slots Record reads back by position.
 */
using System;
using System.Collections;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
	/// <summary>
	/// The job-level history of employees (HM_EM_JobLevelHistory): one row per period an employee
	/// holds a job level, open (FEndDate NULL) while it lasts. StopJobLevel notes the end of the
	/// employee's open period, StartJobLevel a new one; Record writes what was noted, stops first.
	/// </summary>
	public class JobLevelRecorder
	{
		private readonly ArrayList _stops = new ArrayList();
		private readonly ArrayList _starts = new ArrayList();

		/// <summary>
		/// Read when Record runs, not when a change is queued, so it must be set before Record;
		/// every row written in one call gets the same operator.
		/// </summary>
		public Guid OperatorID { get; set; }
		public string CurrentLanguage { get; set; }

		public void StopJobLevel(Employee employee, string remark, DateTime fireDate)
		{
			_stops.Add(new object[] { employee.ID, remark, fireDate });
		}

		public void StartJobLevel(Employee employee, string jobName, string jobLevelAName, DateTime inJlDate, string jobCategoryName, string jobSystem, string jobLevelRangeName)
		{
			_starts.Add(new object[] { employee.ID, jobName, jobLevelAName, inJlDate, jobCategoryName, jobSystem, jobLevelRangeName });
		}

		public void Record()
		{
			// Stops run before starts, because this update matches FEndDate IS NULL and would
			// otherwise also close a period just inserted.
			foreach (object[] stop in _stops)
			{
				// Closes every open row of the employee; if the same employee is stopped twice,
				// the second update finds nothing open and changes no rows.
				DbUtils.RunCommand(@"UPDATE HM_EM_JobLevelHistory SET FEndDate = ?, FEndRemark = ?, FEndOperatorID = ?
					WHERE EM_ID = ? AND FEndDate IS NULL",
					DbUtils.MakeInParam("", DbUtils.GetNullValue((DateTime)stop[2])),
					DbUtils.MakeNVarCharInParam("", (string)stop[1], 500),
					DbUtils.MakeGuidInParam("", OperatorID),
					DbUtils.MakeGuidInParam("", (Guid)stop[0]));
			}
			foreach (object[] start in _starts)
			{
				DbUtils.RunCommand(@"INSERT INTO HM_EM_JobLevelHistory (ID, EM_ID, FJobName, FJobLevelName, FStartDate,
					FJobCategoryName, FJobSystem, FJobLevelRangeName, FOperatorID, FLanguage, FCreateTime)
					VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
					DbUtils.MakeGuidInParam("", Guid.NewGuid()),
					DbUtils.MakeGuidInParam("", (Guid)start[0]),
					DbUtils.MakeNVarCharInParam("", (string)start[1], 100),
					DbUtils.MakeNVarCharInParam("", (string)start[2], 100),
					DbUtils.MakeInParam("", DbUtils.GetNullValue((DateTime)start[3])),
					DbUtils.MakeNVarCharInParam("", (string)start[4], 100),
					DbUtils.MakeNVarCharInParam("", (string)start[5], 100),
					DbUtils.MakeNVarCharInParam("", (string)start[6], 100),
					DbUtils.MakeGuidInParam("", OperatorID),
					DbUtils.MakeVarCharInParam("", CurrentLanguage, 20),
					DbUtils.MakeDateTimeInParam("", DateTime.Now));
			}
			_stops.Clear();
			_starts.Clear();
		}
	}
}
