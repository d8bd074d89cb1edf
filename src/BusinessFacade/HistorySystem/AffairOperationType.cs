/*
 * Fourteen operation kinds with implicit values counted from 0 in declaration order: Withdraw is 0
 * and InActiveService is 13.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public enum AffairOperationType
    {
        Withdraw,
        OpWorkFlowFire,
        Fire,
        Confirm,
        InDue,
        Redepl,
        SalaryDimission,
        AffairOperationTypeEmployeeReEngage,
        Retire,
        Synchronization,
        OperationType_BackTransIn,
        Redeploy,
        TransferOut,
        InActiveService
    }
}
