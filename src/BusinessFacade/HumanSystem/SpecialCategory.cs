/*
 * Holds a title category's ID and name, which Speciality fills from HM_EM_Speciality_Category.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class SpecialCategory
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
