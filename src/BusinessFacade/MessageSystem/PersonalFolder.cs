/*
 * A folder whose Drafts property holds another folder, null until set.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    public class PersonalFolder
    {
        public PersonalFolder Drafts { get; set; }
    }
}
