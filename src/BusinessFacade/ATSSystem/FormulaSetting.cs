using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.ATSSystem
{
	/// <summary>
	/// Attendance formulas (HR_ATS_Formula). A formula is calculated by its stored procedure (FProcName),
	/// which gets the formula's parameters (HR_ATS_FormulaParameter) in FIndex order.
	/// </summary>
	public class FormulaSetting
	{
		/// <summary>The id of the formula that sums up holiday limits, from the system parameter HolidayLimitFormula; 0 when none is set.</summary>
		public int GetHolidayLimitFormulaAsSysParam()
		{
			object value = DbUtils.RunScalarCommand("SELECT FValue FROM HR_ATS_SysParam WHERE FKey = ?",
				DbUtils.MakeVarCharInParam("FKey", "HolidayLimitFormula", 50));
			int id;
			return value != null && int.TryParse(value.ToString(), out id) ? id : 0;
		}

		/// <summary>
		/// Turns values keyed by the parameters' positions (FIndex) into values keyed by the formula's
		/// parameter ids (a Dictionary&lt;int, object&gt;); positions the formula lacks are dropped.
		/// </summary>
		public object ConvertToParameterIDValues(int holidayLimitSetID, Dictionary<int, object> parmList)
		{
			Dictionary<int, object> values = new Dictionary<int, object>();
			foreach (DataRow row in Parameters(holidayLimitSetID).Rows)
			{
				int index = DbUtils.GetInt32Value(row["FIndex"]);
				if (parmList.ContainsKey(index))
				{
					values[DbUtils.GetInt32Value(row["FID"])] = parmList[index];
				}
			}
			return values;
		}

		/// <summary>Runs the formula's procedure with the values (from ConvertToParameterIDValues); a missing value passes NULL.</summary>
		public void FormulaCalculate(int holidayLimitSetID, object value)
		{
			Dictionary<int, object> values = (Dictionary<int, object>)value;
			object procName = DbUtils.RunScalarCommand("SELECT FProcName FROM HR_ATS_Formula WHERE FID = ?",
				DbUtils.MakeInt32InParam("FID", holidayLimitSetID));
			if (procName == null)
			{
				throw new ArgumentException("No attendance formula " + holidayLimitSetID + ".", "holidayLimitSetID");
			}
			DataTable parameters = Parameters(holidayLimitSetID);
			IDbDataParameter[] args = new IDbDataParameter[parameters.Rows.Count];
			for (int i = 0; i < args.Length; i++)
			{
				object v;
				values.TryGetValue(DbUtils.GetInt32Value(parameters.Rows[i]["FID"]), out v);
				if (v is DateTime) args[i] = DbUtils.MakeDateTimeInParam("p" + i, (DateTime)v);
				else if (v is int) args[i] = DbUtils.MakeInt32InParam("p" + i, (int)v);
				else args[i] = DbUtils.MakeLongVarWCharInParam("p" + i, v == null ? null : v.ToString());
			}
			DbUtils.RunStoredProcedure(procName.ToString(), args);
		}

		private static DataTable Parameters(int formulaId)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT FID, FIndex FROM HR_ATS_FormulaParameter WHERE FFormulaID = ? ORDER BY FIndex", out table,
				DbUtils.MakeInt32InParam("FFormulaID", formulaId));
			return table;
		}
	}
}
