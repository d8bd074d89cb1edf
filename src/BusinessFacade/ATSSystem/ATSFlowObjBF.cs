using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.ATSSystem
{
	/// <summary>Attendance bills at the end of their workflow.</summary>
	public class ATSFlowObjBF
	{
		/// <summary>
		/// Posts the agreed lines (FIsAgree = 1) of an approved sub bill to the employees' balances
		/// (HR_ATS_BalanceDetail): type 1 leave lines (HR_ATS_Holiday), type 2 trip lines (HR_ATS_Trip).
		/// Lines posted earlier for the same sub bill and type are replaced. Other types post nothing.
		/// </summary>
		public void UpdateDetailBalance(Guid subBillID, int type)
		{
			string insert;
			switch (type)
			{
				case 1:
					insert = @"INSERT INTO HR_ATS_BalanceDetail (FID, FEmpID, FBillType, FSourceID, FSubBillID, FBeginTime, FEndTime)
						SELECT NEWID(), FEmpID, ?, FHolidayID, FSubBillID, FLeaveDate, FEndTime FROM HR_ATS_Holiday WHERE FSubBillID = ? AND FIsAgree = 1";
					break;
				case 2:
					insert = @"INSERT INTO HR_ATS_BalanceDetail (FID, FEmpID, FBillType, FSourceID, FSubBillID, FBeginTime, FEndTime)
						SELECT NEWID(), FEmpID, ?, FTripID, FSubBillID, FTripDate, FEndTime FROM HR_ATS_Trip WHERE FSubBillID = ? AND FIsAgree = 1";
					break;
				default:
					return;
			}
			DbUtils.RunCommand("DELETE FROM HR_ATS_BalanceDetail WHERE FSubBillID = ? AND FBillType = ?",
				DbUtils.MakeGuidInParam("FSubBillID", subBillID), DbUtils.MakeInt32InParam("FBillType", type));
			DbUtils.RunCommand(insert, DbUtils.MakeInt32InParam("FBillType", type), DbUtils.MakeGuidInParam("FSubBillID", subBillID));
		}
	}
}
