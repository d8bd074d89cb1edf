/*
 * Static helpers read and update HRMS_VocationTypes: they list all rows ordered by Index_, find a
 * type's ID by name, set its IsLimited flag, and fetch the rows where that flag is 1. Each call
 * runs its own query, and no state is shared between them.
 */
using System;
using System.Collections.Generic;
using Kingdee.ERP.HRMS.Data;
using System.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    ///考勤假类工厂 
    /// </summary>
   public class VocationTypeFactory
    {
        public VocationTypeFactory()
        {
        }
       /// <summary>
       /// 查询全部假类列表
       /// </summary>
       public static DataTable List()
       {
           DataTable table;
           string sql = @"	SELECT *  FROM HRMS_VocationTypes order by Index_";
           DbUtils.RunSelectCommand(sql, Isolation.ReadUncommitted, out table);
           return table;
       }
       public static Guid GetVacationId(string name)
       {
           DataTable table;
           string sql = "SELECT VocationTypeID,Name FROM HRMS_VocationTypes where name = ?";
           // The name is bound to the placeholder as an NVarChar parameter of length 50.
           DbUtils.RunSelectCommand(sql, Isolation.ReadUncommitted, out table, DbUtils.MakeNVarCharInParam("name",name,50));
           // If no row matches, Guid.Empty is returned; if several rows share the name, the first
           // one returned wins.
           if (table.Rows.Count > 0)
           {
               return (Guid)table.Rows[0]["VocationTypeID"];
           }
           else
               return Guid.Empty;
       }
       public static void SetTypeQuota(int IsLimited, Guid VocationTypeID)
       {
           DbUpdate du;
           string sql = @"UPDATE HRMS_VocationTypes SET IsLimited = ? WHERE VocationTypeID = ?";
           du = new DbUpdate();
           // The parameters are unnamed and bind by position, so their order must match the SQL:
           // IsLimited first, then VocationTypeID.
           du.RunCommand(sql, DbUtils.MakeInt32InParam("", IsLimited), DbUtils.MakeGuidInParam("", VocationTypeID));
       }
       /// <summary>
       /// 取得所有限制请假假类
       /// </summary>
       public static DataTable LimitedVocationTypes()
       {
           DbInfo info = new DbInfo();
           string sql = "SELECT * FROM HRMS_VocationTypes WHERE IsLimited = 1";
           DataTable dt;
           info.RunSelectCommand(sql, out dt);
           // A null or empty result both come back as null, so callers must check for null rather
           // than for zero rows.
           if (dt != null && dt.Rows.Count>0)
               return dt;
           else
               return null;
       }
    }
}
