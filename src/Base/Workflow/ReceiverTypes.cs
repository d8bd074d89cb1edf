/*
 * Receiver kinds: node, position and employee take values 0 to 2, and none is -1.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 适用于工具栏
    /// </summary>
    public enum ReceiverTypes
    {
        node,
        position,
        employee,
        none =-1
    }

}
