/*
 * Lists the kinds of salary synchronisation; with no explicit values they number from 0 in
 * declaration order, so reordering changes them.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public enum SalarySyncType
    {
        DimissionAffair,
        Withdraw,
        Dimission,
        可维护信息,
        Regular,
        AllSync,
        Discharge,
        PositionChange,
        Retire,
        RankChange,
        BeforeClose,
        ChangeRelation,
        Affair,
        ExecuteAffairAdd
    }
}
