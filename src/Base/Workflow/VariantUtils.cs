/*
 * Supplies a fixed list of workflow variable types as a two-column table for binding. Each row
 * pairs a localized label from HRResource with a numeric code.
 */
using System.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class VariantUtils
    {
        /// <summary>
        /// The constructor is private, so the class is used only through its static method.
        /// </summary>
        private VariantUtils()
        { 
        
        }

        /// <summary>
        /// 获取流程属性类型
        /// </summary>
        /// <returns></returns>
        public static DataTable GetVariantTypeList()
        {
            // Columns added by name alone have type string, so a code such as 13 is stored as the
            // text "13", and Value must be read as text.
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
             
            // Rows appear in this order rather than sorted by code: 0, 1, 3, 2, 5, 4, then 10
            // through 15. A list bound to the table shows them in that order.
            DataRow dr = dt.NewRow();
            dr[0] = HRResource.GetResource("唯一标识", "009004025539");
            dr[1] = 0;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("整数", "009004025418");
            dr[1] = 1;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("文本", "009004025421");
            dr[1] = 3;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("数字", "009004025540");
            dr[1] = 2;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] =HRResource.GetResource("时间", "009004025541");
            dr[1] = 5;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("文件", "009004025542");
            dr[1] = 4;
            dt.Rows.Add(dr);
            
            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("参与者", "009004025543");
            dr[1] = 10;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("用户", "009004025465");
            dr[1] = 11;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("用户组", "009004025466");
            dr[1] = 12;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] = HRResource.GetResource("员工", "009004025467");
            dr[1] = 13;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] =HRResource.GetResource("职位", "009004025544");
            dr[1] = 14;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr[0] =HRResource.GetResource("组织单元", "009004025468");
            dr[1] = 15;
            dt.Rows.Add(dr);

            // A new table is built on every call, so changes a caller makes affect only its own
            // copy.
            return dt;
             
        }

    }
}
