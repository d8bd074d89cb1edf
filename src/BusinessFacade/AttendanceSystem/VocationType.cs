using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    /// <summary>Leave types (HRMS_VocationTypes), named by their Name as the leave forms carry them.</summary>
    public class VocationType
    {
        /// <summary>Whether the leave type of that name has a quota (IsLimited = 1); an unknown name has none.</summary>
        public static bool IsLimitedVocationType(string vocationTypeDataStr)
        {
            return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT IsLimited FROM HRMS_VocationTypes WHERE Name = ?",
                DbUtils.MakeNVarCharInParam("Name", vocationTypeDataStr, 50))) == 1;
        }
    }
}
