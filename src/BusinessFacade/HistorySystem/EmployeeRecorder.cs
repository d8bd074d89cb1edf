using System;
using System.Collections;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
	/// <summary>
	/// The employee change ledger (HM_EM_ChangeRecord): an employee leaving the company, coming back,
	/// or moving between positions. Each call notes one change with the position and unit before and
	/// after it; Record writes the noted changes, with the operator and language, and forgets them.
	/// OuterCompany is dated by its argument, the other changes by TakeEffectDate.
	/// </summary>
	public class EmployeeRecorder
	{
		private class Change
		{
			public string Kind;
			public Guid EmployeeID;
			public Position Before;
			public Position After;
			public DateTime Date;
			public string Reason;
		}

		private readonly ArrayList _changes = new ArrayList();

		public string CurrentLanguage { get; set; }
		public Guid OperatorID { get; set; }
		public DateTime TakeEffectDate { get; set; }

		/// <summary>The employee leaves the company from oldPosition (may be null) on date.</summary>
		public void OuterCompany(Employee employee, Position oldPosition, DateTime date, string dimissionReasonDesc)
		{
			Note("OuterCompany", employee, oldPosition, null, date, dimissionReasonDesc);
		}

		/// <summary>The employee comes back into the company on enterPos.</summary>
		public void ReEnterCompany(Employee emp, Position enterPos, string chgReason)
		{
			Note("ReEnterCompany", emp, null, enterPos, TakeEffectDate, chgReason);
		}

		public void ChangePosition(Employee emp, Position befPos, Position aftPos, string value)
		{
			Note("ChangePosition", emp, befPos, aftPos, TakeEffectDate, value);
		}

		/// <summary>A secondment from positionA to positionB (inUnit is not recorded).</summary>
		public void ChangeTransferPosition(Employee emp, Position positionA, Position positionB, int inUnit, string value)
		{
			Note("ChangeTransferPosition", emp, positionA, positionB, TakeEffectDate, value);
		}

		/// <summary>The end of a secondment: from the seconded position posB to posC (posA was the original one).</summary>
		public void ChangeEndTransferPosition(Employee emp, Position posA, Position posB, Position posC, string value)
		{
			Note("ChangeEndTransferPosition", emp, posB, posC, TakeEffectDate, value);
		}

		private void Note(string kind, Employee employee, Position before, Position after, DateTime date, string reason)
		{
			Change change = new Change();
			change.Kind = kind;
			change.EmployeeID = employee.ID;
			change.Before = before;
			change.After = after;
			change.Date = date;
			change.Reason = reason;
			_changes.Add(change);
		}

		public void Record()
		{
			foreach (Change change in _changes)
			{
				DbUtils.RunCommand(@"INSERT INTO HM_EM_ChangeRecord (ID, EM_ID, FChangeType,
					FOldPositionID, FOldPositionName, FOldUnitID, FOldUnitName,
					FNewPositionID, FNewPositionName, FNewUnitID, FNewUnitName,
					FEffectDate, FReason, FOperatorID, FLanguage, FCreateTime)
					VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
					DbUtils.MakeGuidInParam("", Guid.NewGuid()),
					DbUtils.MakeGuidInParam("", change.EmployeeID),
					DbUtils.MakeVarCharInParam("", change.Kind, 30),
					IdParam(change.Before), NameParam(change.Before), UnitIdParam(change.Before), UnitNameParam(change.Before),
					IdParam(change.After), NameParam(change.After), UnitIdParam(change.After), UnitNameParam(change.After),
					DbUtils.MakeInParam("", DbUtils.GetNullValue(change.Date)),
					DbUtils.MakeNVarCharInParam("", change.Reason, 500),
					DbUtils.MakeGuidInParam("", OperatorID),
					DbUtils.MakeVarCharInParam("", CurrentLanguage, 20),
					DbUtils.MakeDateTimeInParam("", DateTime.Now));
			}
			_changes.Clear();
		}

		private static System.Data.IDbDataParameter IdParam(Position position)
		{
			return position == null ? DbUtils.MakeNVarCharInParam("", null, 36) : DbUtils.MakeGuidInParam("", position.ID);
		}

		private static System.Data.IDbDataParameter NameParam(Position position)
		{
			return DbUtils.MakeNVarCharInParam("", position == null ? null : position.Name, 150);
		}

		private static System.Data.IDbDataParameter UnitIdParam(Position position)
		{
			return DbUtils.MakeInParam("", DbUtils.GetNullValue(position == null ? Guid.Empty : position.OrgUnitID));
		}

		private static System.Data.IDbDataParameter UnitNameParam(Position position)
		{
			OrganizationalUnit unit = position == null || position.OrgUnitID == Guid.Empty ? null : position.OrganizationalUnit;
			return DbUtils.MakeNVarCharInParam("", unit == null ? null : unit.Name, 150);
		}
	}
}
