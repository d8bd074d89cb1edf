/*
 * Declares an empty transition restriction type with only a default constructor.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class TransitionRestriction 
    {
        public TransitionRestriction()
        {            
        }
    }
}
