/*
 * Holds a job grade's ID and name, as filled by JobLevel's constructor.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Grade
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
