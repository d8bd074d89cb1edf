/*
 * Delegate that takes a UserCollection and returns nothing.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

    public delegate void RelationParser(UserCollection parsedusers);
}
