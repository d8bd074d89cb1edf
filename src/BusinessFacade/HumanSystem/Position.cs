using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Position
    {
        public Guid ID { get; set; }
        public bool HasJob { get; set; }
        public Job Job { get; set; }
        public string Name { get; set; }
        public static Position GetPosition(Guid guid) { throw new NotImplementedException(); }
        public static DataTable GetPositionPlanInfo(string strOrgUnitCode) { throw new NotImplementedException(); }
        public static void SetHrPlanCheckStatus(Guid positionID, int status) { throw new NotImplementedException(); }
        public static bool IsExist(Guid participantId) { throw new NotImplementedException(); }
        public EmployeeCollection Owners { get; set; }
        public Position(Guid receiverID) { throw new NotImplementedException(); }
        public Position HigherUp { get; set; }
        public PositionCollection NextPositions { get; set; }
        public static string IsEnableToChangeEmpTypeToInPosNumType(System.Guid iD, string value1, string value2) { throw new NotImplementedException(); }
        public Guid OrgUnitID { get; set; }
        public static string GetJobSystemName(Guid positionIDAfter) { throw new NotImplementedException(); }
        public static Guid GetCompanyID(Guid b_PositionID) { throw new NotImplementedException(); }
        public PositionCollection SubPositions { get; set; }
        public string PositionTypeID { get; set; }
        public string PositionTypeName { get; set; }
        public string FullName { get; set; }
        public OrganizationalUnit OrganizationalUnit { get; set; }
        public static string IsEnableToAddEmp(Guid guid, string v1, string v2, string v3) { throw new NotImplementedException(); }
    }
}
