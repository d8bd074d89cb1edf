using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
	/// <summary>
	/// The business history of employees. Save records one approved business (its type, the business
	/// object and the employee) in HRMS_BizHistory; RecordEmp keeps a snapshot of the employee row
	/// (name, code, status) in the entry/exit ledger HM_EM_EmpHistory, keyed by ID card or passport
	/// number so that it follows a person who is engaged again; RecordWithdrawLog logs the withdrawal
	/// of a business record in HRMS_WithdrawLog. The type ids below name the businesses.
	/// </summary>
	public class HistoryControl
	{
		private readonly Guid _typeId;
		private readonly Guid _objectId;
		private readonly Guid _employeeId;

		public static Guid DimissionType { get { return new Guid("52110CF3-71B7-48FC-A84D-FD60170F615A"); } }
		public static Guid FireType { get { return new Guid("44A0ED03-C85C-4788-8243-2F85E073668B"); } }
		public static Guid RetireType { get { return new Guid("38FF34D0-AF91-4F70-85F0-FAF0F8B31E60"); } }
		public static Guid ReEngageType { get { return new Guid("89A3CA10-6BD0-4065-92FA-3CAF8CD37484"); } }
		public static Guid RedeployType { get { return new Guid("EE50F0FC-1C32-44EE-8EA5-34C3FD7F4BAD"); } }
		public static Guid InToUnType { get { return new Guid("78C13F0D-7E07-4DC9-9464-35822CF8802A"); } }
		public static Guid UnToInType { get { return new Guid("A767B728-36E5-4D8F-93EF-1DBC40293F13"); } }
		public static Guid TransferOutType { get { return new Guid("B35B0006-9A6E-49CB-B611-573FEFBF3668"); } }
		public static Guid TransferInType { get { return new Guid("1D328287-0CED-4F2C-99CB-AFFE5A88CDEC"); } }
		public static Guid RankChangeType { get { return new Guid("6066A776-6D36-4F97-8CD4-B519A700F5A6"); } }
		public static Guid InDueType { get { return new Guid("6F83CF05-9DFB-4810-B20F-37324235DC85"); } }

		public HistoryControl()
		{
		}

		/// <summary>A business of the given type on the object (a record, or the employee himself) of the employee.</summary>
		public HistoryControl(System.Guid typeId, Guid objectId, Guid employeeId)
		{
			_typeId = typeId;
			_objectId = objectId;
			_employeeId = employeeId;
		}

		public void Save()
		{
			DbUtils.RunCommand("INSERT INTO HRMS_BizHistory (ID, FTypeID, FObjectID, EM_ID, FCreateTime) VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", _typeId),
				DbUtils.MakeGuidInParam("", _objectId), DbUtils.MakeGuidInParam("", _employeeId),
				DbUtils.MakeDateTimeInParam("", DateTime.Now));
		}

		public void RecordEmp(Guid currentEmID, string idNumber, Guid typeId, Guid userID)
		{
			DbUtils.RunCommand(@"INSERT INTO HM_EM_EmpHistory (ID, EM_ID, FIDNumber, FTypeID, FName, FCode, FStatus, FOperatorID, FCreateTime)
				SELECT ?, EM_ID, ?, ?, Name, Code, Status, ?, ? FROM HM_Employees WHERE EM_ID = ?",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeNVarCharInParam("", idNumber, 50),
				DbUtils.MakeGuidInParam("", typeId), DbUtils.MakeGuidInParam("", userID),
				DbUtils.MakeDateTimeInParam("", DateTime.Now), DbUtils.MakeGuidInParam("", currentEmID));
		}

		public void RecordWithdrawLog(Guid recordId, Guid operatorType, string reason, Guid currentUserId)
		{
			DbUtils.RunCommand(@"INSERT INTO HRMS_WithdrawLog (ID, FRecordID, FOperatorType, FReason, FOperatorID, FCreateTime)
				VALUES (?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", recordId),
				DbUtils.MakeGuidInParam("", operatorType), DbUtils.MakeNVarCharInParam("", reason, 2000),
				DbUtils.MakeGuidInParam("", currentUserId), DbUtils.MakeDateTimeInParam("", DateTime.Now));
		}
	}
}
