/*
 * Turns workflow participant definitions into concrete positions and users, and builds the option
 * tables a participant editor can bind to. Each participant is handled by its Type. Fixed kinds
 * (position, employee, user, user group, organizational unit, process variable) are looked up
 * directly. Relation participants are resolved in two stages: reference positions or users are
 * found from the participant's description string, then the organization chart is walked up one or
 * two levels, down to subordinates, or kept as self. The description points at another activity,
 * whose participants are resolved recursively, or at a form variable; overloads take a start user,
 * a process instance or an activity instance, and the last one records each step with
 * AddInstanceData.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    using System;
    using System.Data;
    using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
    using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
    using Kingdee.ERP.HRMS.Common;

    public class ParticipantUtils
    {
        /// <summary>
        /// Every member is static and the type has no fields. The private constructor only keeps
        /// callers from creating instances.
        /// </summary>
        private ParticipantUtils()
        {
        }

        /// <summary>
        /// Builds a five-row table of relation choices in a fixed order: Supervisor, Subordinate,
        /// Workmate, UpSupervisor, then Self. The columns are added without a type, so they are
        /// string columns and each Id is stored as its string form. GetParticipantName relies on
        /// this when it filters with a quoted value. The examType argument changes only the labels
        /// of the last row, never its value.
        /// </summary>
        public static DataTable GetRelationList(int examType)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Name_CHT");
            table.Columns.Add("Name_EN");
            table.Columns.Add("Value");
            DataRow row = table.NewRow();
            row[0] = Participant.Relation.Supervisor.Name;
            row[1] = Participant.Relation.Supervisor.Name_CHT;
            row[2] = Participant.Relation.Supervisor.Name_EN;
            row[3] = Participant.Relation.Supervisor.Id;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = Participant.Relation.Subordinate.Name;
            row[1] = Participant.Relation.Subordinate.Name_CHT;
            row[2] = Participant.Relation.Subordinate.Name_EN;
            row[3] = Participant.Relation.Subordinate.Id;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = Participant.Relation.Workmate.Name;
            row[1] = Participant.Relation.Workmate.Name_CHT;
            row[2] = Participant.Relation.Workmate.Name_EN;
            row[3] = Participant.Relation.Workmate.Id;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = Participant.Relation.UpSupervisor.Name;
            row[1] = Participant.Relation.UpSupervisor.Name_CHT;
            row[2] = Participant.Relation.UpSupervisor.Name_EN;
            row[3] = Participant.Relation.UpSupervisor.Id;
            table.Rows.Add(row);
            row = table.NewRow();
            // When examType is 1 the last row shows the SelfOrganization labels, yet its Value is
            // set to Self.Id after the branch. Choosing that label therefore still resolves as the
            // Self relation. Any other examType, including the 0 that GetParticipantName passes,
            // shows the Self labels.
            if (1 == examType)
            {
                row[0] = Participant.Relation.SelfOrganization.Name;
                row[1] = Participant.Relation.SelfOrganization.Name_CHT;
                row[2] = Participant.Relation.SelfOrganization.Name_EN;
            }
            else
            {
                row[0] = Participant.Relation.Self.Name;
                row[1] = Participant.Relation.Self.Name_CHT;
                row[2] = Participant.Relation.Self.Name_EN;
            }
            row[3] = Participant.Relation.Self.Id;
            table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Builds the list of participant kinds for a selection control, with Relation first. Each
        /// Name is fetched through HRResource.GetResource from a text and resource key pair, and
        /// each Value is a fixed integer. The seven values are 5, 0, 2, 3, 4, 6 and 7, so no row
        /// carries 1. The columns are untyped, so the integers end up stored as strings.
        /// </summary>
        public static DataTable GetParticipantTypeList()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            DataRow row = table.NewRow();
            row[0] = HRResource.GetResource("关系", "009004025462");
            row[1] = 5;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("职位", "009004025463");
            row[1] = 0;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("用户", "009004025465");
            row[1] = 2;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("用户组", "009004025466");
            row[1] = 3;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("员工", "009004025467");
            row[1] = 4;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("组织单元", "009004025468");
            row[1] = 6;
            table.Rows.Add(row);
            row = table.NewRow();
            row[0] = HRResource.GetResource("流程变量", "009004025469");
            row[1] = 7;
            table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Returns a display name for a participant by loading the entity its ParticipantId refers
        /// to. Position, Employee and OrganizationalUnit give an empty string when the entity is
        /// missing. A Relation id that has no row in the relation table gives null, so callers must
        /// handle both an empty string and null. Any participant type without a case throws a
        /// generic exception.
        /// </summary>
        public static string GetParticipantName(Participant participant)
        {
            string str = null;
            switch (participant.Type)
            {
            case ParticipantType.Position:
                // Existence is checked before the position is fetched. A position that does not
                // exist and a fetch that returns null both produce an empty string.
                if (Position.IsExist(participant.ParticipantId))
                {
                    Position position = Position.GetPosition(participant.ParticipantId);
                    if (position != null)
                    {
                        str = position.Name;
                    }
                    else
                    {
                        str = "";
                    }
                    break;
                }
                str = "";
                break;

            case ParticipantType.Employee:
                // Every exception from the employee lookup is caught and turned into an empty
                // name, so a dangling employee reference does not propagate out of this method.
                try
                {
                    Employee employee = Employee.GetEmployee(participant.ParticipantId);
                    if (employee != null)
                    {
                        str = employee.Name;
                    }
                    else
                    {
                        str = "";
                    }
                }
                catch
                {
                    str = "";
                }
                break;

            case ParticipantType.User:
                // User and user group names come straight from their factories, and the factory
                // result is returned as is, with no empty-string substitution.
                str = UserFactory.Instance.GetUserAccountName(participant.ParticipantId);
                break;

            case ParticipantType.UserGroup:
                str = UserGroupFactory.Instance.GetUserGroupName(participant.ParticipantId);
                break;

            case ParticipantType.Relation:
            {
                // Relation names come from filtering the examType 0 table on its string Value
                // column. For an id of 1 the filter reads Value = '1', and the first matching
                // row's Name column is returned, not Name_CHT or Name_EN.
                DataTable relationList = GetRelationList(0);
                string filterExpression = "Value = '" + participant.ParticipantId + "'";
                DataRow[] rowArray = relationList.Select(filterExpression);
                if ((rowArray == null) || (rowArray.Length <= 0))
                {
                    str = null;
                }
                else
                {
                    str = (string) rowArray[0]["Name"];
                }
                break;
            }
            case ParticipantType.ProcessVariant:
                str = ProcessVariantFactory.Instance.GetProcessVariant(participant.ParticipantId).Name;
                break;

            case ParticipantType.OrganizationalUnit:
                try
                {
                    // As in the Employee case, a failed lookup and a missing unit both give an
                    // empty name.
                    OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                    if (unit != null)
                    {
                        str = unit.Name;
                    }
                    else
                    {
                        str = "";
                    }
                }
                catch
                {
                    str = "";
                }
                break;

            default:
                throw new Exception("TODO");
            }
            return str;
        }

        /// <summary>
        /// Resolves one participant to positions when only the start user is known and there is no
        /// process instance yet. A Position participant maps to that position, an Employee to the
        /// employee's primary position, and an OrganizationalUnit to all of the unit's positions. A
        /// Relation participant is resolved through its reference activity and the organization
        /// chart. User, UserGroup and ProcessVariant have no position mapping and reach the
        /// exception in the default case.
        /// </summary>
        public static PositionCollection GetPositionList(Participant participant, Activity activity, User startUser, bool useTeamFramework)
        {
            PositionCollection positions;
            // At the start activity the participant definition is ignored, and the result is the
            // start user's owning employee's primary position.
            if (activity.IsStartActivity)
            {
                positions = new PositionCollection();
                positions.Add(startUser.Owner.PrimaryPosition);
                return positions;
            }
            PositionCollection refPositions = new PositionCollection();
            switch (participant.Type)
            {
                case ParticipantType.Position:
                    {
                        Position position = Position.GetPosition(participant.ParticipantId);
                        if (position != null)
                        {
                            refPositions.Add(position);
                        }
                        break;
                    }
                case ParticipantType.Employee:
                    {
                        Employee employee = Employee.GetEmployee(participant.ParticipantId);
                        if (employee != null)
                        {
                            refPositions.Add(employee.PrimaryPosition);
                        }
                        break;
                    }
                case ParticipantType.OrganizationalUnit:
                    {
                        OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                        if (unit != null)
                        {
                            // AddRang appends every position of the unit. The process-instance
                            // path further down uses only the unit's PrincipalPosition.
                            refPositions.AddRang(unit.Positions);
                        }
                        break;
                    }
                case ParticipantType.Relation:
                    {
                        // The relation result replaces the collection built above; it is not
                        // merged into it. useTeamFramework matters only on this branch.
                        refPositions = GetRelationPositionList(participant, activity, startUser, useTeamFramework);
                        break;
                    }
                default:
                    throw new Exception("TODO");
            }
            return refPositions;
        }
        /// <summary>
        /// Resolves a participant relative to a given employee instead of a reference activity. For
        /// Relation ids the anchor is the employee's primary position. Self gives the employee's
        /// own user, Supervisor the owners of the position one level up, UpSupervisor the owners
        /// two levels up, and Subordinate the owners of every NextPositions entry. A missing
        /// position at any level gives an empty result rather than an error; Workmate and unknown
        /// relation ids throw.
        /// </summary>
        public static UserCollection GetUserList(Participant participant, Employee emp)
        {
            UserCollection userList = new UserCollection();
            switch (participant.Type)
            {
                case ParticipantType.Relation:
                    {
                        if (participant.ParticipantId == Participant.Relation.Self.Id)
                        {
                            userList.Add(emp.User);
                        }
                        else if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
                        {
                            Position position = emp.PrimaryPosition;
                            if ((position != null) && (position.HigherUp != null))
                            {
                                // Only the owners of the direct HigherUp are added. If that
                                // position has no owners the result stays empty, and no higher
                                // level is tried.
                                EmployeeCollection employees = position.HigherUp.Owners;
                                if (employees.Count > 0)
                                {
                                    userList.AddRang(employees);
                                }
                            }

                        }
                        else if (participant.ParticipantId == Participant.Relation.UpSupervisor.Id)
                        {
                            Position position = emp.PrimaryPosition;
                            // Each link of the chain is checked. Example: position A reports to B
                            // and B reports to C; UpSupervisor for an employee on A yields C's
                            // owners. If B had no HigherUp, nothing would be added.
                            if ((position != null) && (position.HigherUp != null) && position.HigherUp.HigherUp != null)
                            {
                                EmployeeCollection employees = position.HigherUp.HigherUp.Owners;
                                if (employees.Count > 0)
                                {
                                    userList.AddRang(employees);
                                }
                            }
                        }
                        else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
                        {
                            Position position = emp.PrimaryPosition;
                            if (position != null)
                            {
                                PositionCollection subPositions = position.NextPositions;
                                // The owners of all next positions are appended in the order
                                // NextPositions returns them.
                                foreach (Position pos in subPositions)
                                {
                                    userList.AddRang(pos.Owners);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("TODO : Not support this type");
                        }
                        break;
                    }
                case ParticipantType.Employee:
                    {
                        Employee employee = Employee.GetEmployee(participant.ParticipantId);
                        if (employee != null)
                        {
                            userList.Add(employee.User);
                        }
                        break;
                    }
                case ParticipantType.User:
                    {
                        User user = User.GetUser(participant.ParticipantId);
                        if (user != null)
                        {
                            userList.Add(user);
                        }
                        break;
                    }
                case ParticipantType.OrganizationalUnit:
                    {
                        OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                        if (unit != null)
                        {
                            userList.AddRang(unit.Members);
                        }
                        break;
                    }
                case ParticipantType.Position:
                    {
                        Position position = Position.GetPosition(participant.ParticipantId);
                        if (position != null)
                        {
                            userList.AddRang(position.Owners);
                        }
                        break;
                    }
                case ParticipantType.UserGroup:
                    {
                        UserGroup group = UserGroup.GetUserGroup(participant.ParticipantId);
                        if (group != null)
                        {
                            userList.AddRang(group.Members);
                        }
                        break;
                    }
                // This overload has no process instance to read variables from, so it returns an
                // empty collection for ProcessVariant instead of throwing.
                case ParticipantType.ProcessVariant:
                    break;
                default:
                    throw new Exception("TODO");

            }
            return userList;
        }

        /// <summary>
        /// Resolves one participant to users when only the activity definition and the start user
        /// are known. At the start activity the result is just the start user. Relation Self uses
        /// the reference users directly. The other relations go through reference positions and
        /// then collect the owners of those positions. ProcessVariant has no case here and reaches
        /// the exception.
        /// </summary>
        public static UserCollection GetUserList(Participant participant, Activity activity, User startUser, bool useTeamFramework)
        {
            UserCollection users;
            if (activity.IsStartActivity)
            {
                users = new UserCollection();
                users.Add(startUser);
                return users;
            }
            UserCollection refUsers = new UserCollection();
            switch (participant.Type)
            {
                case ParticipantType.Employee:
                    {
                        Employee employee = Employee.GetEmployee(participant.ParticipantId);
                        if (employee != null)
                        {
                            refUsers.Add(employee.User);
                        }
                        break;
                    }
                case ParticipantType.User:
                    {
                        User user = User.GetUser(participant.ParticipantId);
                        if (user != null)
                        {
                            refUsers.Add(user);
                        }
                        break;
                    }
                case ParticipantType.OrganizationalUnit:
                    {
                        OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                        if (unit != null)
                        {
                            refUsers.AddRang(unit.Members);
                        }
                        break;
                    }
                case ParticipantType.Relation:
                    {
                        // Self keeps the actual reference users, such as the start user, rather
                        // than every owner of their positions. Supervisor, Subordinate and
                        // UpSupervisor walk the chart, so they resolve positions first; the
                        // private GetUserList overload then expands those positions to their
                        // owners.
                        if (participant.ParticipantId == Participant.Relation.Self.Id)
                        {
                            refUsers = GetRelationUserList(participant, activity, startUser, useTeamFramework);
                        }
                        else
                        {
                            refUsers = GetUserList(GetRelationPositionList(participant, activity, startUser, useTeamFramework));
                        }
                        break;
                    }
                case ParticipantType.Position:
                    {
                        Position position = Position.GetPosition(participant.ParticipantId);
                        if (position != null)
                        {
                            refUsers.AddRang(position.Owners);
                        }
                        break;
                    }
                case ParticipantType.UserGroup:
                    {
                        UserGroup group = UserGroup.GetUserGroup(participant.ParticipantId);
                        if (group != null)
                        {
                            refUsers.AddRang(group.Members);
                        }
                        break;
                    }
                default:
                    throw new Exception("TODO");
            }
            return refUsers;
        }

        /// <summary>
        /// Uses the same dispatch as the start-user overload, but against a running process
        /// instance. There is no start-activity shortcut, and relations can read activity instances
        /// and form data. ProcessVariant participants are resolved from the variable's value in
        /// this instance.
        /// </summary>
        public static UserCollection GetUserList(Participant participant, Activity activity, ProcessInstance processIns, bool useTeamFramework)
        {
            UserCollection refUsers = new UserCollection();
            switch (participant.Type)
            {
                case ParticipantType.Employee:
                    {
                        Employee employee = Employee.GetEmployee(participant.ParticipantId);
                        if (employee != null)
                        {
                            refUsers.Add(employee.User);
                        }
                        break;
                    }
                case ParticipantType.User:
                    {
                        User user = User.GetUser(participant.ParticipantId);
                        if (user != null)
                        {
                            refUsers.Add(user);
                        }
                        break;
                    }
                case ParticipantType.OrganizationalUnit:
                    {
                        OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                        if (unit != null)
                        {
                            refUsers.AddRang(unit.Members);
                        }
                        break;
                    }
                case ParticipantType.Relation:
                    {
                        if (participant.ParticipantId == Participant.Relation.Self.Id)
                        {
                            refUsers = GetRelationUserList(participant, activity, processIns, useTeamFramework);
                        }
                        else
                        {
                            refUsers = GetUserList(GetRelationPositionList(participant, activity, processIns, useTeamFramework));
                        }
                        break;
                    }
                case ParticipantType.Position:
                    {
                        Position position = Position.GetPosition(participant.ParticipantId);
                        if (position != null)
                        {
                            refUsers.AddRang(position.Owners);
                        }
                        break;
                    }
                case ParticipantType.UserGroup:
                    {
                        UserGroup group = UserGroup.GetUserGroup(participant.ParticipantId);
                        if (group != null)
                        {
                            refUsers.AddRang(group.Members);
                        }
                        break;
                    }
                case ParticipantType.ProcessVariant:
                    {
                        ProcessVariant processVariant = ProcessVariantFactory.Instance.GetProcessVariant(participant.ParticipantId);
                        // The variant is fetched from the factory by id and its value is read from
                        // processIns. The variant overload throws a WorkflowException if the
                        // instance has no value record for that variant.
                        refUsers.AddRang(GetUserList(processVariant, processIns, useTeamFramework));
                        break;
                    }
                default:
                    throw new Exception("TODO");
            }
            return refUsers;
        }

        /// <summary>
        /// Expands positions to their owners in collection order. A null input returns null rather
        /// than an empty collection. The relation position resolvers that feed this method return a
        /// collection or throw, so their results are never null here.
        /// </summary>
        private static UserCollection GetUserList(PositionCollection positions)
        {
            if (positions == null)
            {
                return null;
            }
            UserCollection refUsers = new UserCollection();
            for (int i = 0; i < positions.Count; i++)
            {
                refUsers.AddRang(positions[i].Owners);
            }
            return refUsers;
        }

        /// <summary>
        /// Resolves a participant in the same way as the process-instance overload, but for a
        /// running activity instance. For the direct kinds it writes an instance-data entry for
        /// each success or failure, which leaves a trace of how the handlers were chosen. A success
        /// entry appends the resolved name, account or unit name to a localized message. Relation
        /// entries are written by the relation helpers, and ProcessVariant resolution writes no
        /// entry.
        /// </summary>
        public static UserCollection GetUserList(Participant participant, ActivityInstance activityInst, bool useTeamFramework)
        {
            UserCollection refUsers = new UserCollection();
            switch (participant.Type)
            {
                case ParticipantType.Employee:
                    {
                        Employee employee = Employee.GetEmployee(participant.ParticipantId);
                        if (employee != null)
                        {
                            // Every entry passes the same title resource and DateTime.Now, and
                            // only the message differs. The message names the participant type and
                            // the resolved value, so a failed lookup can be told apart from an
                            // entity that resolved to no users.
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Employee，解释成功，解释结果为：", "009004025470") + employee.Name);
                            refUsers.Add(employee.User);
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Employee，解释失败", "009004025471"));
                        }
                        break;
                    }
                case ParticipantType.User:
                    {
                        User user = User.GetUser(participant.ParticipantId);
                        if (user != null)
                        {
                            // For users the logged value is the Account, not a display name.
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为User，解释成功，解释结果为：", "009004025472") + user.Account);
                            refUsers.Add(user);
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为User，解释失败", "009004025473"));
                        }
                        break;
                    }
                case ParticipantType.OrganizationalUnit:
                    {
                        OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                        if (unit != null)
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为OrganizationalUnit，解释成功，解释结果为：", "009004025474") + unit.Name);
                            refUsers.AddRang(unit.Members);
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为OrganizationalUnit，解释失败", "009004025475"));
                        }
                        break;
                    }
                case ParticipantType.Relation:
                    {
                        if (participant.ParticipantId == Participant.Relation.Self.Id)
                        {
                            refUsers = GetRelationUserList(participant, activityInst, useTeamFramework);
                        }
                        else
                        {
                            refUsers = GetUserList(GetRelationPositionList(participant, activityInst, useTeamFramework));
                        }
                        break;
                    }
                case ParticipantType.Position:
                    {
                        Position position = Position.GetPosition(participant.ParticipantId);
                        if (position != null)
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Position，解释成功，解释结果为：", "009004025476") + position.Name);
                            refUsers.AddRang(position.Owners);
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Position，解释失败", "009004025477"));
                        }
                        break;
                    }
                case ParticipantType.UserGroup:
                    {
                        UserGroup group = UserGroup.GetUserGroup(participant.ParticipantId);
                        if (group != null)
                        {
                            // For user groups the group name is placed between two resource
                            // strings in the entry, and then every member is added.
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为UserGroup，解释成功，解释结果为：用户组", "009004025478") + group.Name + HRResource.GetResource("的成员列表", "009004025479"));
                            refUsers.AddRang(group.Members);
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为UserGroup，解释失败", "009004025480"));
                        }
                        break;
                    }
                case ParticipantType.ProcessVariant:
                    {
                        ProcessVariant processVariant = ProcessVariantFactory.Instance.GetProcessVariant(participant.ParticipantId);
                        // The variable is read from the activity's own process instance, through
                        // the same path as the process-instance overload.
                        refUsers.AddRang(GetUserList(processVariant, activityInst.ProcessInstance, useTeamFramework));
                        break;
                    }
                default:
                    throw new Exception("TODO");
            }
            return refUsers;
        }

        /// <summary>
        /// Reads the current value of a process variable in this instance and turns it into users
        /// according to the variable's declared DataType. A missing variable instance is an error,
        /// while a null Value gives an empty collection. OrganizationalUnit, Position and Employee
        /// read the list in Values, so a variable holding several units contributes the members of
        /// each. User and UserGroup read the single Value.
        /// </summary>
        public static UserCollection GetUserList(ProcessVariant variant, ProcessInstance processInst, bool useTeamFramework)
        {
            UserCollection refUser = new UserCollection();
            ProcessVariantInstance instance = processInst.GetProcessVariantInstance(variant);
            if (instance == null)
            {
                throw new WorkflowException(HRResource.GetResource("无法获取流程变量的实例", "009004025481"));
            }
            switch (variant.DataType)
            {
                case DataType.User:
                    // Value is tested in the list-based cases too. There it serves as the check
                    // for an unset variable before Values is enumerated.
                    if (instance.Value != null)
                    {
                        refUser.Add((User)instance.Value);
                    }
                    break;

                case DataType.UserGroup:
                    if (instance.Value != null)
                    {
                        refUser.AddRang(((UserGroup)instance.Value).Members);
                    }
                    break;

                case DataType.OrganizationalUnit:
                    if (instance.Value != null)
                    {
                        System.Collections.ArrayList values = instance.Values;
                        // The foreach casts each element to OrganizationalUnit, so an entry of
                        // another type raises an InvalidCastException.
                        foreach (OrganizationalUnit unit in values)
                        {
                            refUser.AddRang(unit.Members);
                        }
                    }
                    break;

                case DataType.Position:
                    if (instance.Value != null)
                    {
                        System.Collections.ArrayList list2 = instance.Values;
                        foreach (Position position in list2)
                        {
                            refUser.AddRang(position.Owners);
                        }
                    }
                    break;

                case DataType.Employee:
                    if (instance.Value != null)
                    {
                        System.Collections.ArrayList list3 = instance.Values;
                        foreach (Employee employee in list3)
                        {
                            refUser.Add(employee);
                        }
                    }
                    break;

                default:
                    // Any DataType other than the five handled cases stops resolution with a
                    // WorkflowException that names the type.
                    throw new WorkflowException("Not support dataType. dataType is " + variant.DataType);
            }
            return refUser;
        }

        /// <summary>
        /// Maps each position to its direct HigherUp and skips null entries and positions with no
        /// HigherUp, so the result can be shorter than the input or empty. In team mode it throws
        /// NotImplementedException, but only for a non-empty input, because the check sits inside
        /// the loop. An empty input returns an empty collection whatever the flag.
        /// </summary>
        private static PositionCollection GetHighUpPosition(PositionCollection refPositions, bool useTeamFramework)
        {
            PositionCollection positionCollection = new PositionCollection();
            foreach (Position position in refPositions)
            {                
                if (!useTeamFramework)
                {                    
                    if (position != null)
                    {                        
                        Position higherUp = position.HigherUp;
                        if (higherUp != null)
                        {
                            positionCollection.Add(higherUp);
                        }
                    }
                }
				else
				{
					throw new NotImplementedException();
				}
            }
            return positionCollection;
        }

        /// <summary>
        /// Checks, step by step, that each activity returned by GetActivityList for this activity
        /// resolves to at least one user, relative to refUsers. Only the first participant of each
        /// activity is evaluated, and team mode is off. It returns false at the first empty
        /// resolution, and true when every step yields users or the list is empty. Relation ids
        /// other than Self, Supervisor, Subordinate and UpSupervisor make the resolver throw
        /// instead of returning false.
        /// </summary>
        public static bool HasRelationPositionList(UserCollection refUsers, Activity activity)
        {
            ActivityCollection list = ActivityFactory.Instance.GetActivityList(activity);
            for (int i = 0; i < list.Count; i++)
            {
                UserCollection users = GetRelationUserList(list[i].Participants[0], refUsers, false);
                if ((users == null) || (users.Count == 0))
                {
                    return false;
                }
                // The users just found become the reference users for the next level. Each step is
                // therefore checked against the previous step's result, not against the original
                // refUsers.
                if (!HasRelationPositionList(users, list[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies a relation to a set of reference positions. Self returns them unchanged,
        /// Supervisor lifts them one level, UpSupervisor two levels, and Subordinate collects each
        /// position's SubPositions. Workmate and any other id throw a generic exception. In team
        /// mode, Supervisor, UpSupervisor and Subordinate throw NotImplementedException as soon as
        /// a position is processed.
        /// </summary>
        private static PositionCollection GetRelationPositionList(Participant participant, PositionCollection refPositions, bool useTeamFramework)
        {
            PositionCollection positionCollection = new PositionCollection();
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                positionCollection.AddRang(GetHighUpPosition(refPositions, useTeamFramework));
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                positionCollection.AddRang(refPositions);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                foreach (Position position in refPositions)
                {					
                    if (!useTeamFramework)
                    {
                        if (position != null)
                        {
                            positionCollection.AddRang(position.SubPositions);
                        }
                    }
					else
					{
						throw new NotImplementedException();
					}
                }

            }
            else if (participant.ParticipantId == Participant.Relation.UpSupervisor.Id)
            {
                // GetHighUpPosition runs twice. With A under B under C, the first pass turns {A}
                // into {B} and the second into {C}. A position whose chain ends after one level
                // drops out in the second pass; the result does not fall back to the first level.
                PositionCollection highUpPosition = GetHighUpPosition(refPositions, useTeamFramework);
                highUpPosition = GetHighUpPosition(highUpPosition, useTeamFramework);
                positionCollection.AddRang(highUpPosition);
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return positionCollection;
        }

        /// <summary>
        /// Start-user path for position-based relations: find the reference positions named by the
        /// participant's description, then apply the relation to them.
        /// </summary>
        private static PositionCollection GetRelationPositionList(Participant participant, Activity activity, User startUser, bool useTeamFramework)
        {
            PositionCollection refPositions = GetRefPositions(participant, activity, startUser);
            return GetRelationPositionList(participant, refPositions, useTeamFramework);
        }

        /// <summary>
        /// Start-user path for user-based relations: GetRefActors supplies the reference users, and
        /// the relation is applied through their owning employees. It is called only from the Self
        /// branch, where it returns those users unchanged.
        /// </summary>
        private static UserCollection GetRelationUserList(Participant participant, Activity activity, User startUser, bool useTeamFramework)
        {
            UserCollection __refUsers = GetRefActors(participant, activity, startUser);
            return GetRelationUserList(participant, __refUsers, useTeamFramework);
        }

        /// <summary>
        /// Applies a relation to reference users through each user's owning Employee. Without team
        /// mode it walks positions: the HigherUp owners, the owners two levels up, or the owners of
        /// NextPositions. With team mode, Supervisor becomes the principal of the owner's Team and
        /// Subordinate becomes the members of every team the owner manages. A reference user with
        /// no Owner stops the whole resolution with a WorkflowException, and the results for
        /// several reference users are appended one after another.
        /// </summary>
        private static UserCollection GetRelationUserList(Participant participant, UserCollection __refUsers, bool useTeamFramework)
        {
            UserCollection users = new UserCollection();
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                foreach (User user in __refUsers)
                {
                    Employee owner = user.Owner;
                    if (owner == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
                        Position primaryPosition = owner.PrimaryPosition;
                        if (primaryPosition != null)
                        {
                            Position higherUp = primaryPosition.HigherUp;
                            if (higherUp != null)
                            {
                                EmployeeCollection employees = higherUp.Owners;
                                if (employees.Count > 0)
                                {
                                    users.AddRang(employees);
                                }
                            }
                        }
                    }
					else
					{
						// In team mode, an owner without a team, or a team without a principal,
						// adds nothing for that user and logs nothing.
						Team team = owner.Team;
						if (team != null)
						{
							Employee principal = team.Principal;
							if (principal != null)
							{                                
								users.Add(team.Principal);
							}
						}
					}
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                users.AddRang(__refUsers);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                foreach (User user2 in __refUsers)
                {
                    Employee employee2 = user2.Owner;
                    if (employee2 == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
                        Position position2 = employee2.PrimaryPosition;
                        if (position2 != null)
                        {
                            PositionCollection nextPositions = position2.NextPositions;
                            foreach (Position position3 in nextPositions)
                            {
                                users.AddRang(position3.Owners);
                            }
                        }
                    }
					else
					{
						// Each managed team is cast to OrganizationalUnit to reach its members, so
						// an entry of another type raises an InvalidCastException.
						for (int i = 0; i < employee2.ManageTeams.Count; i++)
						{
                            users.AddRang(((OrganizationalUnit)employee2.ManageTeams[i]).Members);
						}
					}
                }
            }
            else if (participant.ParticipantId == Participant.Relation.UpSupervisor.Id)
            {
                foreach (User user3 in __refUsers)
                {
                    Employee employee3 = user3.Owner;
                    if (employee3 == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
                        Position position4 = employee3.PrimaryPosition;
                        if (position4 != null)
                        {
                            Position higherUp = position4.HigherUp;
                            // The conditional avoids reading HigherUp of a null position. A user
                            // whose position is one level below the top therefore gives nothing
                            // rather than an exception.
                            Position position5 = higherUp == null ? null : higherUp.HigherUp;
                            if (position5 != null)
                            {
                                EmployeeCollection owners = position5.Owners;
                                if (owners.Count > 0)
                                {
                                    users.AddRang(owners);
                                }
                            }
                        }
                    }
					else
					{
						// UpSupervisor has no team-mode resolution. With team mode on, this
						// relation throws a generic exception at the first reference user.
						throw new Exception("TODO");
					}
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Resolves a description that points at a form variable to the Employee stored in this
        /// instance. The first comma-separated segment is tried as a Guid variant id. If parsing
        /// fails, or no variant has that id, the same segment is used as a key field name within
        /// the process definition. An empty stored id gives null, and a key whose DataType is not
        /// Employee throws NotSupportedException.
        /// </summary>
        private static Employee GetRelationToVariantEmployee(Participant participant, Activity activity, ProcessInstance processIns, string descrptionInfo)
        {
            ProcessServiceVariant variant = null;
            Guid id = new Guid();
            string keyFieldName = "";
            try
            {
                id = new Guid(descrptionInfo.Split(new char[] { ',' })[0]);
                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(id);
                if (variant == null)
                {
                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + id);
                }
            }
            catch
            {
                // The bare catch also traps the exception thrown above for an unknown id. A
                // well-formed Guid that matches no variant therefore still falls back to the name
                // lookup, and only a failed name lookup reaches the caller. Example: for
                // "Applicant,process.variant" the Guid parse fails and the variant keyed Applicant
                // in the process definition is used.
                keyFieldName = descrptionInfo.Split(new char[] { ',' })[0];
                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(processIns.Definition, keyFieldName);
                if (variant == null)
                {
                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                }
            }
            // The variant id and the process definition id select the form key data. GetID reads
            // the Guid this instance stored for that key, and Guid.Empty means nothing was stored.
            ProcessFormKeyData instance = ProcessFormKeyData.GetInstance(variant.Id, processIns.Definition.Id);
            Guid formData = processIns.ProcessData.GetID(instance);
            if (formData == Guid.Empty)
            {
                return null;
            }
            if (instance.DataType == DataType.Employee)
            {
                return Employee.GetEmployee(formData);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the same lookup as GetRelationToVariantEmployee, but returns a position. An
        /// Employee value gives that employee's primary position and a Position value gives the
        /// position itself. Any other DataType throws NotSupportedException, and an empty stored id
        /// returns null.
        /// </summary>
        private static Position GetRelationToVariantPosition(Participant participant, Activity activity, ProcessInstance processIns, string descrptionInfo)
        {
            ProcessServiceVariant variant = null;
            Guid id = new Guid();
            string keyFieldName = "";
            try
            {
                id = new Guid(descrptionInfo.Split(new char[] { ',' })[0]);
                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(id);
                if (variant == null)
                {
                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + id);
                }
            }
            catch
            {
                // Same fallback as above: an unparsable segment, or an id with no matching
                // variant, switches to a lookup by key field name in the instance's definition.
                keyFieldName = descrptionInfo.Split(new char[] { ',' })[0];
                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(processIns.Definition, keyFieldName);
                if (variant == null)
                {
                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                }
            }
            ProcessFormKeyData instance = ProcessFormKeyData.GetInstance(variant.Id, processIns.Definition.Id);
            Guid formData = processIns.ProcessData.GetID(instance);
            if (formData == Guid.Empty)
            {
                return null;
            }
            if (instance.DataType == DataType.Employee)
            {
                return Employee.GetEmployee(formData).PrimaryPosition;
            }
            if (instance.DataType == DataType.Position)
            {
                return Position.GetPosition(formData);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Applies a relation whose reference is a form variable. Self returns the stored
        /// employee's user. Supervisor and Subordinate first reduce the variable to a position,
        /// then take the HigherUp owners or the owners of each NextPositions entry. An empty
        /// variable returns an empty collection before the relation id is examined, so any relation
        /// yields nothing in that case. When a value is present, UpSupervisor, Workmate and other
        /// ids throw.
        /// </summary>
        private static UserCollection GetRelationToVariantUserList(Participant participant, Activity activity, ProcessInstance processIns, string desc)
        {
            UserCollection users = new UserCollection();
            if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                Employee employee = GetRelationToVariantEmployee(participant, activity, processIns, desc);
                if (employee == null)
                {
                    return users;
                }
                users.Add(employee.User);
                return users;
            }
            Position __position = GetRelationToVariantPosition(participant, activity, processIns, desc);
            if (__position == null)
            {
                return users;
            }
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                if (__position != null)
                {
                    Position higherUp = __position.HigherUp;
                    if (higherUp != null)
                    {
                        EmployeeCollection owners = higherUp.Owners;
                        if (owners.Count > 0)
                        {
                            users.AddRang(owners);
                        }
                    }
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                if (__position != null)
                {
                    PositionCollection nextPositions = __position.NextPositions;
                    foreach (Position position2 in nextPositions)
                    {
                        users.AddRang(position2.Owners);
                    }
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Finds positions against a running process instance. Position, Employee and
        /// OrganizationalUnit participants give the position, the employee's primary position or
        /// the unit's principal position, with no relation applied. A Relation participant finds
        /// its reference positions from the description, then the relation is applied; other types
        /// throw NotImplementedException. Together with GetRefPositions this recursion follows a
        /// chain of relation participants back through earlier activities until it reaches a
        /// concrete participant, a start activity instance or a variable.
        /// </summary>
        private static PositionCollection GetRelationPositionList(Participant participant, Activity activity, ProcessInstance processIns, bool useTeamFramework)
        {
            if (participant.Type == ParticipantType.Position)
            {
                PositionCollection positions = new PositionCollection();
                positions.Add(Position.GetPosition(participant.ParticipantId));
                return positions;
            }
            if (participant.Type == ParticipantType.Employee)
            {
                PositionCollection positions2 = new PositionCollection();
                Employee employee = Employee.GetEmployee(participant.ParticipantId);
                positions2.Add(employee.PrimaryPosition);
                return positions2;
            }
            if (participant.Type == ParticipantType.OrganizationalUnit)
            {
                PositionCollection positions3 = new PositionCollection();
                OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                positions3.Add(unit.PrincipalPosition);
                return positions3;
            }
            if (participant.Type == ParticipantType.Relation)
            {
                PositionCollection refPositions;
                string descriptionInfo = participant.GetDescriptionInfo(activity);
                // A description containing the process.variant marker after its first character,
                // as in "<id>,process.variant", reads the stored employee or position directly as
                // the single reference position.
                if (descriptionInfo.IndexOf("process.variant") > 0)
                {
                    refPositions = new PositionCollection();
                    Position relationToVariantPosition = GetRelationToVariantPosition(participant, activity, processIns, descriptionInfo);
                    refPositions.Add(relationToVariantPosition);
                }
                else
                {
                    refPositions = new PositionCollection();
                    // Otherwise GetRefPositions interprets the description against the instance,
                    // following an activity reference or a variable.
                    refPositions = GetRefPositions(participant, processIns, activity);
                }
                return GetRelationPositionList(participant, refPositions, useTeamFramework);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves a user-based relation against a process instance. It is called only from the
        /// Self branch of the process-instance GetUserList. Variable descriptions go to
        /// GetRelationToVariantUserList. Otherwise GetRefActors supplies the reference actors,
        /// which are mapped as in the list-based overload, except that UpSupervisor has no case
        /// here and throws.
        /// </summary>
        private static UserCollection GetRelationUserList(Participant participant, Activity activity, ProcessInstance processIns, bool useTeamFramework)
        {
            string descriptionInfo = participant.GetDescriptionInfo(activity);
            if (descriptionInfo.IndexOf("process.variant") > 0)
            {
                return GetRelationToVariantUserList(participant, activity, processIns, descriptionInfo);
            }
            UserCollection users = new UserCollection();
            // For an activity reference with an existing instance, the reference actors are the
            // participants of that activity's work items. Self therefore returns the users who
            // handled the items, not everyone eligible.
            UserCollection refActors = GetRefActors(participant, processIns, activity);
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                foreach (User user in refActors)
                {
                    Employee owner = user.Owner;
                    if (owner == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
						Position primaryPosition = owner.PrimaryPosition;
						if (primaryPosition != null)
						{
							Position higherUp = primaryPosition.HigherUp;
							if (higherUp != null)
							{
								EmployeeCollection employees = higherUp.Owners;
								if (employees.Count > 0)
								{
									users.AddRang(employees);
								}
							}
						}
                    }
					else
					{
						Team team = owner.Team;
						if (team != null)
						{
							Employee principal = team.Principal;
							if (principal != null)
							{                                
                                users.Add(team.Principal);
							}
						}
					}
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                users.AddRang(refActors);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                foreach (User user in refActors)
                {
                    Employee owner = user.Owner;
                    if (owner == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
						Position primaryPosition = owner.PrimaryPosition;
						if (primaryPosition != null)
						{
							PositionCollection nextPositions = primaryPosition.NextPositions;
							foreach (Position position3 in nextPositions)
							{
								users.AddRang(position3.Owners);
							}
						}
                    }
					else
					{
						for (int i = 0; i < owner.ManageTeams.Count; i++)
						{                            
                            users.AddRang(((OrganizationalUnit)owner.ManageTeams[i]).Members);
						}
					}
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Activity-instance path for position-based relations. GetRefPositions finds the reference
        /// positions and logs how it found them, then the relation is applied.
        /// </summary>
        private static PositionCollection GetRelationPositionList(Participant participant, ActivityInstance activityInst, bool useTeamFramework)
        {
            PositionCollection refPositions = GetRefPositions(participant, activityInst);
            return GetRelationPositionList(participant, refPositions, useTeamFramework);
        }

        /// <summary>
        /// Activity-instance form of the user-based relation resolver, called only from the Self
        /// branch of the activity-instance GetUserList. Unlike the other overloads, it logs an
        /// instance-data entry for each reference user that yields no supervisor, naming that
        /// user's owning employee. An empty result can therefore be traced. A reference user
        /// without an Owner still throws.
        /// </summary>
        private static UserCollection GetRelationUserList(Participant participant, ActivityInstance activityInst, bool useTeamFramework)
        {
            UserCollection users = new UserCollection();
            UserCollection refActors = GetRefActors(participant, activityInst);
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                foreach (User user in refActors)
                {
                    Employee owner = user.Owner;
                    if (owner == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
                        // In non-team mode three different messages separate the causes of
                        // failure: the supervisor position has no owners, there is no supervisor
                        // position, or the reference employee has no primary position.
                        Position primaryPosition = owner.PrimaryPosition;
                        if (primaryPosition != null)
                        {
                            Position higherUp = primaryPosition.HigherUp;
                            if (higherUp != null)
                            {
                                EmployeeCollection employees = higherUp.Owners;
                                if (employees.Count > 0)
                                {
                                    users.AddRang(employees);
                                }
                                else
                                {
                                    activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Relation，解释失败，上级职位没有拥有者。参照物是员工：", "009004025449") + owner.Name);
                                }
                            }
                            else
                            {
                                activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Relation，解释失败，没有上级职位。参照物是员工：", "009004025450") + owner.Name);
                            }
                        }
                        else
                        {
                            activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Relation，解释失败，参照用户没有职位。参照物是员工：", "009004025451") + owner.Name);
                        }
                    }
					else
					{
						// Team mode logs separately when the owner belongs to no team and when the
						// team has no principal.
						Team team = owner.Team;
						if (team != null)
						{
							Employee principal = team.Principal;
							if (principal != null)
							{
                                users.Add(team.Principal);
							}
							else
							{
								activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Relation，解释失败，参照员工所属团队中没有负责人。参照物是员工：", "009004025452") + owner.Name);
							}
						}
						else
						{
							activityInst.AddInstanceData(HRResource.GetResource("解释处理者", "009004025448"), DateTime.Now, HRResource.GetResource("ParticipantType为Relation，解释失败，参照员工不在任何团队中。参照物是员工：", "009004025453") + owner.Name);
						}
					}
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                users.AddRang(refActors);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                foreach (User user in refActors)
                {
                    Employee owner = user.Owner;
                    if (owner == null)
                    {
                        throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                    }
                    if (!useTeamFramework)
                    {
                        Position primaryPosition = owner.PrimaryPosition;
                        if (primaryPosition != null)
                        {
                            PositionCollection nextPositions = primaryPosition.NextPositions;
                            foreach (Position position3 in nextPositions)
                            {
                                users.AddRang(position3.Owners);
                            }
                        }
                    }
					else
					{
						for (int i = 0; i < owner.ManageTeams.Count; i++)
						{                            
                            users.AddRang(((OrganizationalUnit)owner.ManageTeams[i]).Members);
						}
					}
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Finds the reference positions for a participant when only the start user is known. An
        /// empty description falls back to the participant itself. Relation Self gives the start
        /// user's primary position; Position, Employee and OrganizationalUnit give the position,
        /// the primary position or the principal position; other types give nothing. A non-empty
        /// description has the form "&lt;activity id or name&gt;,&lt;kind&gt;", and only the
        /// activity kind is accepted. The target's participants go through GetPositionList, which
        /// recurses back here for relation chains.
        /// </summary>
        private static PositionCollection GetRefPositions(Participant participant, Activity activity, User startUser)
        {
            string activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (startUser == null)
            {
                throw new ArgumentNullException("startUser");
            }
            string des = participant.GetDescriptionInfo(activity);
            // In this start-user path, a description mentioning process.variant gives an empty
            // collection, and the relation applied afterwards then produces nothing.
            if (des.IndexOf("process.variant") >= 0)
            {
                return new PositionCollection();
            }
            if ((des == null) || (des.Length == 0))
            {
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(startUser.Owner.PrimaryPosition);
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.Position)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Position.GetPosition(participant.ParticipantId));
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.Employee)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Employee.GetEmployee(participant.ParticipantId).PrimaryPosition);
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.OrganizationalUnit)
                {
                    PositionCollection refPositions = new PositionCollection();
                    OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                    refPositions.Add(unit.PrincipalPosition);
                    return refPositions;
                }
                else
                {
                    return new PositionCollection();
                }
            }
            else
            {
                try
                {
                    // The first segment is tried as a Guid. If that fails it is taken as an
                    // activity name in the same process; for example "Approve,activity" looks up
                    // the activity named Approve. An unknown name throws.
                    activityId = new Guid(des.Split(new char[] { ',' })[0]);
                }
                catch
                {
                    activityName = des.Split(new char[] { ',' })[0];
                    Activity orginalActi = activity.Process.GetActivity(activityName);
                    if (orginalActi == null)
                    {
                        throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                    }
                    activityId = orginalActi.Id;
                }
                // The kind is lower-cased, so Activity and ACTIVITY both match. It is read after
                // the id is resolved, so a bad name throws even when the kind is unsupported. A
                // description without a comma raises IndexOutOfRangeException here.
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                Activity targetActivity = null;
                switch (activityName)
                {
                    case "activity":
                        {
                            targetActivity = ActivityFactory.Instance.GetActivity(activity.Process.Id, activityId);
                            if (targetActivity != null)
                            {
                                // The reference activity is resolved with team mode off, whatever
                                // the caller's flag. If that activity is the start activity,
                                // GetPositionList returns the start user's primary position.
                                return GetPositionList(targetActivity.Participants, targetActivity, startUser, false);
                            }
                            return new PositionCollection();
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// User counterpart of the start-user GetRefPositions. An empty description gives the start
        /// user for Relation Self and an empty collection for everything else. An activity
        /// reference resolves the target activity's participants to users with team mode off. A
        /// process.variant description always throws here: either the activity name lookup fails or
        /// the kind check rejects it.
        /// </summary>
        private static UserCollection GetRefActors(Participant participant, Activity activity, User startUser)
        {
            string activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (startUser == null)
            {
                throw new ArgumentNullException("startUser");
            }
            string des = participant.GetDescriptionInfo(activity);
            if ((des == null) || (des.Length == 0))
            {
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    UserCollection refActors = new UserCollection();
                    refActors.Add(startUser);
                    return refActors;
                }
                else
                {
                    return new UserCollection();
                }
            }
            else
            {
                try
                {
                    activityId = new Guid(des.Split(new char[] { ',' })[0]);
                }
                catch
                {
                    activityName = des.Split(new char[] { ',' })[0];
                    Activity orginalActi = activity.Process.GetActivity(activityName);
                    if (orginalActi == null)
                    {
                        throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                    }
                    activityId = orginalActi.Id;
                }
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                Activity targetActivity = null;
                switch (activityName)
                {
                    case "activity":
                        {
                            targetActivity = ActivityFactory.Instance.GetActivity(activity.Process.Id, activityId);
                            if (targetActivity != null)
                            {
                                return GetUserList(targetActivity.Participants, targetActivity, startUser, false);
                            }
                            return new UserCollection();
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// Finds reference positions in a running process instance. With an empty description,
        /// Relation Self uses the first actor of the start activity instance, and the concrete
        /// types fall back to themselves. Otherwise the kind segment is parsed first, so the id
        /// segment is resolved only once the kind is known. The activity kind resolves the target
        /// activity, and process.variant reads the stored employee or position.
        /// </summary>
        private static PositionCollection GetRefPositions(Participant participant, ProcessInstance processIns, Activity activity)
        {
            string keyFieldName = "", activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (processIns == null)
            {
                throw new ArgumentNullException("processIns");
            }
            string des = participant.GetDescriptionInfo(activity);
            if ((des == null) || (des.Length == 0))
            {
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    // Calling the start-user overload with the first start actor re-enters its
                    // empty-description branch for the same participant, which returns that
                    // actor's primary position.
                    return GetRefPositions(participant, activity, processIns.StartActivityInstance.Actors[0]);
                }
                else if (participant.Type == ParticipantType.Position)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Position.GetPosition(participant.ParticipantId));
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.Employee)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Employee.GetEmployee(participant.ParticipantId).PrimaryPosition);
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.OrganizationalUnit)
                {
                    PositionCollection refPositions = new PositionCollection();
                    OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                    refPositions.Add(unit.PrincipalPosition);
                    return refPositions;
                }
                else
                {
                    return new PositionCollection();
                }
            }
            else
            {
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                switch (activityName)
                {
                    case "activity":
                        {
                            try
                            {
                                activityId = new Guid(des.Split(new char[] { ',' })[0]);
                            }
                            catch
                            {
                                activityName = des.Split(new char[] { ',' })[0];
                                Activity orginalActi = activity.Process.GetActivity(activityName);
                                if (orginalActi == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                                }
                                activityId = orginalActi.Id;
                            }
                            Activity targetActivity = ActivityFactory.Instance.GetActivity(activity.Process.Id, activityId);
                            if (targetActivity != null)
                            {
                                // Only a target whose instance is the start activity uses recorded
                                // data, through GetPositionsFromStarter. Any other target, with or
                                // without an instance, is computed from its definition's first
                                // participant, not from who handled it.
                                ActivityInstance inst = processIns.GetActivityInstance(targetActivity);
                                if (inst != null)
                                {
                                    if (inst.Definition.IsStartActivity)
                                    {
                                        return GetPositionsFromStarter(processIns);
                                    }
                                }
                                return GetRelationPositionList(targetActivity.Participants[0], targetActivity, processIns, false);
                            }
                            return new PositionCollection();
                        }
                    case "process.variant":
                        {
                            ProcessServiceVariant variant = null;
                            Guid variantId = new Guid();
                            try
                            {
                                // Same fallback from id to key field name as in the variant
                                // helpers. The exception for an unknown id is caught by the catch,
                                // so only a failed name lookup propagates.
                                variantId = new Guid(des.Split(new char[] { ',' })[0]);
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(variantId);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + variantId);
                                }
                            }
                            catch
                            {
                                keyFieldName = des.Split(new char[] { ',' })[0];
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(processIns.Definition, keyFieldName);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                                }
                            }
                            return GetProcessVariantPosition(variant, processIns, participant);                            
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// Finds reference users in a running process instance. Relation Self with an empty
        /// description returns the start activity instance's Actors collection itself, not a new
        /// collection; other types return an empty one. An activity reference returns the start
        /// instance's Actors, or the participants of all work items of any other instance, and
        /// resolves the target's definition when there is no instance. A variable reference gives
        /// the stored employee or the owners of the stored position.
        /// </summary>
        private static UserCollection GetRefActors(Participant participant, ProcessInstance processIns, Activity activity)
        {
            string keyFieldName = "", activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (processIns == null)
            {
                throw new ArgumentNullException("processIns");
            }
            string des = participant.GetDescriptionInfo(activity);
            if ((des == null) || (des.Length == 0))
            {
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    return processIns.StartActivityInstance.Actors;
                }
                else
                {
                    return new UserCollection();
                }
            }
            else
            {
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                switch (activityName)
                {
                    case "activity":
                        {
                            try
                            {
                                activityId = new Guid(des.Split(new char[] { ',' })[0]);
                            }
                            catch
                            {
                                activityName = des.Split(new char[] { ',' })[0];
                                Activity orginalActi = activity.Process.GetActivity(activityName);
                                if (orginalActi == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                                }
                                activityId = orginalActi.Id;
                            }
                            Activity targetActivity = ActivityFactory.Instance.GetActivity(activity.Process.Id, activityId);
                            if (targetActivity != null)
                            {
                                ActivityInstance inst = processIns.GetActivityInstance(targetActivity);
                                if (inst != null)
                                {
                                    if (inst.Definition.IsStartActivity)
                                    {
                                        return inst.Actors;
                                    }
                                    UserCollection refActors = new UserCollection();
                                    // The participants of every work item are appended in
                                    // work-item order.
                                    foreach (WorkItem item in inst.WorkItems)
                                    {
                                        refActors.AddRang(item.Participants);
                                    }
                                    return refActors;
                                }
                                // The target has no instance yet, so its definition's participants
                                // are resolved against this instance with team mode off, which may
                                // recurse further back.
                                return GetUserList(targetActivity.Participants, targetActivity, processIns, false);
                            }
                            return new UserCollection();
                        }
                    case "process.variant":
                        {
                            ProcessServiceVariant variant = null;
                            Guid variantId = new Guid();
                            try
                            {
                                variantId = new Guid(des.Split(new char[] { ',' })[0]);
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(variantId);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + variantId);
                                }
                            }
                            catch
                            {
                                keyFieldName = des.Split(new char[] { ',' })[0];
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(processIns.Definition, keyFieldName);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                                }
                            }
                            return GetProcessVariantUser(variant, processIns, participant);
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// Activity-instance form of GetRefPositions, which leaves a trace in instance data. An
        /// empty description logs a fallback entry and falls back as in the process-instance
        /// overload. An activity reference with an existing instance is logged and resolved:
        /// starter positions for the start activity, otherwise the target's first participant. A
        /// target with no instance is logged and gives an empty collection, not a definition-based
        /// result; an unknown target is logged and then throws a WorkflowException naming the
        /// current activity.
        /// </summary>
        private static PositionCollection GetRefPositions(Participant participant, ActivityInstance activityInst)
        {
            string keyFieldName = "", activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activityInst == null)
            {
                throw new ArgumentNullException("activityInst");
            }
            string des = participant.GetDescriptionInfo(activityInst.Definition);
            if ((des == null) || (des.Length == 0))
            {
                // The fallback entry is written before the type is inspected, so it appears for
                // every participant type with an empty description, including the types that then
                // return nothing.
                activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("参照物描述信息为空，用第一节点的处理人取代之。", "009004025457"));
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    return GetRefPositions(participant, activityInst.Definition, activityInst.ProcessInstance.StartActivityInstance.Actors[0]);
                }
                else if (participant.Type == ParticipantType.Position)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Position.GetPosition(participant.ParticipantId));
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.Employee)
                {
                    PositionCollection refPositions = new PositionCollection();
                    refPositions.Add(Employee.GetEmployee(participant.ParticipantId).PrimaryPosition);
                    return refPositions;
                }
                else if (participant.Type == ParticipantType.OrganizationalUnit)
                {
                    PositionCollection refPositions = new PositionCollection();
                    OrganizationalUnit unit = OrganizationalUnit.GetOrganizationalUnit(participant.ParticipantId);
                    refPositions.Add(unit.PrincipalPosition);
                    return refPositions;
                }
                else
                {
                    return new PositionCollection();
                }
            }
            else
            {
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                switch (activityName)
                {
                    case "activity":
                        {
                            try
                            {
                                activityId = new Guid(des.Split(new char[] { ',' })[0]);
                            }
                            catch
                            {
                                activityName = des.Split(new char[] { ',' })[0];
                                Activity orginalActi = activityInst.Definition.Process.GetActivity(activityName);
                                if (orginalActi == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                                }
                                activityId = orginalActi.Id;
                            }
                            // The target is fetched by the instance's ProcessId and the resolved
                            // activity id. The id itself may have come from a name lookup in the
                            // definition's Process.
                            Activity targetActivity = ActivityFactory.Instance.GetActivity(activityInst.ProcessInstance.ProcessId, activityId);
                            if (targetActivity != null)
                            {
                                ActivityInstance inst = activityInst.ProcessInstance.GetActivityInstance(targetActivity);
                                if (inst != null)
                                {
                                    activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释结果为：", "009004025458") + targetActivity.Name + HRResource.GetResource("，该活动在流程实例中已经创建了活动实例。", "009004025459"));
                                    if (inst.Definition.IsStartActivity)
                                    {
                                        return GetPositionsFromStarter(inst.ProcessInstance);
                                    }
                                    return GetRelationPositionList(targetActivity.Participants[0], targetActivity, activityInst.ProcessInstance, false);
                                }
                                activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释结果为：", "009004025458") + targetActivity.Name + HRResource.GetResource("，该活动在流程实例中还没有创建实例", "009004025460"));
                                return new PositionCollection();
                            }
                            activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释失败。", "009004025461"));
                            throw new WorkflowException(HRResource.GetResource("节点 \"", "009004025393") + activityInst.Definition.Name + "的处理者描述信息不合法！");
                        }
                    case "process.variant":
                        {
                            ProcessServiceVariant variant = null;
                            Guid variantId = new Guid();
                            try
                            {
                                variantId = new Guid(des.Split(new char[] { ',' })[0]);
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(variantId);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + variantId);
                                }
                            }
                            catch
                            {
                                keyFieldName = des.Split(new char[] { ',' })[0];
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(activityInst.ProcessInstance.Definition, keyFieldName);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                                }
                            }
                            return GetProcessVariantPosition(variant, activityInst.ProcessInstance, participant);
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// Finds the starter's position. If a process variable with the fixed name exists and this
        /// instance has a value record for it, that value is cast to Position. Otherwise the
        /// primary position of the first start actor's owning employee is used. Add is called once
        /// on every path, so the result always holds exactly one entry.
        /// </summary>
        private static PositionCollection GetPositionsFromStarter(ProcessInstance processIns)
        {
            PositionCollection position = new PositionCollection();
            ProcessVariant variant = ProcessVariantFactory.Instance.GetProcessVariant("@@流程发起人职位");
            if (variant != null)
            {
                ProcessVariantInstance inst = ProcessVariantInstanceFactory.Instance.GetProcessVariantInstance(processIns, variant);
                if (inst != null)
                {
                    position.Add((Position)inst.Value);
                }
                else
                {
                    position.Add(processIns.StartActivityInstance.Actors[0].Owner.PrimaryPosition);
                }
            }
            else
            {
                position.Add(processIns.StartActivityInstance.Actors[0].Owner.PrimaryPosition);
            }
            return position;
        }

        /// <summary>
        /// Activity-instance form of GetRefActors. An empty description logs the fallback entry,
        /// then returns the start instance's Actors for Relation Self and this instance's
        /// PreActivityActors for every other type; the other overloads do not use
        /// PreActivityActors. An activity reference returns the Actors of the target's instance
        /// even when it is not the start activity, and reads no work items. A target with no
        /// instance gives an empty collection, and an unknown target is logged and throws a
        /// WorkflowException.
        /// </summary>
        private static UserCollection GetRefActors(Participant participant, ActivityInstance activityInst)
        {
            string keyFieldName = "", activityName = "";
            Guid activityId = new Guid();
            if (participant == null)
            {
                throw new ArgumentNullException("participant");
            }
            if (activityInst == null)
            {
                throw new ArgumentNullException("activityInst");
            }
            string des = participant.GetDescriptionInfo(activityInst.Definition);
            if ((des == null) || (des.Length == 0))
            {
                activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("参照物描述信息为空，用第一节点的处理人取代之。", "009004025457"));
                if ((participant.Type == ParticipantType.Relation) && (participant.ParticipantId == Participant.Relation.Self.Id))
                {
                    return activityInst.ProcessInstance.StartActivityInstance.Actors;
                }
                else
                {
                    return activityInst.PreActivityActors;
                }
            }
            else
            {
                activityName = des.Split(new char[] { ',' })[1].ToLower();
                switch (activityName)
                {
                    case "activity":
                        {
                            try
                            {
                                activityId = new Guid(des.Split(new char[] { ',' })[0]);
                            }
                            catch
                            {
                                activityName = des.Split(new char[] { ',' })[0];
                                Activity orginalActi = activityInst.Definition.Process.GetActivity(activityName);
                                if (orginalActi == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + activityName.Trim());
                                }
                                activityId = orginalActi.Id;
                            }
                            Activity targetActivity = ActivityFactory.Instance.GetActivity(activityInst.ProcessInstance.ProcessId, activityId);
                            if (targetActivity != null)
                            {
                                ActivityInstance inst = activityInst.ProcessInstance.GetActivityInstance(targetActivity);
                                if (inst != null)
                                {
                                    activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释结果为：", "009004025458") + targetActivity.Name + HRResource.GetResource("，该活动在流程实例中已经创建了活动实例。", "009004025459"));
                                    if (inst.Definition.IsStartActivity)
                                    {
                                        return inst.Actors;
                                    }
                                    return inst.Actors;
                                }
                                activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释结果为：", "009004025458") + targetActivity.Name + HRResource.GetResource("，该活动在流程实例中还没有创建实例", "009004025460"));
                                return new UserCollection();
                            }
                            activityInst.AddInstanceData(HRResource.GetResource("解释Relation类型处理者参照物", "009004025456"), DateTime.Now, HRResource.GetResource("从参照物描述信息中求得，参照物类型为Activity，解释失败。", "009004025461"));
                            throw new WorkflowException(HRResource.GetResource("节点 \"", "009004025393") + activityInst.Definition.Name + "的处理者描述信息不合法！");
                        }
                    case "process.variant":
                        {
                            ProcessServiceVariant variant = null;
                            Guid variantId = new Guid();
                            try
                            {
                                variantId = new Guid(des.Split(new char[] { ',' })[0]);
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(variantId);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + variantId);
                                }
                            }
                            catch
                            {
                                keyFieldName = des.Split(new char[] { ',' })[0];
                                variant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(activityInst.ProcessInstance.Definition, keyFieldName);
                                if (variant == null)
                                {
                                    throw new Exception(HRResource.GetResource("无法解释参与人的描述信息, 参照物的名称为", "009004025455") + keyFieldName.Trim());
                                }
                            }
                            return GetProcessVariantUser(variant, activityInst.ProcessInstance, participant);                            
                        }
                    default:
                        throw new WorkflowException("TODO." + activityName);
                }
            }
        }

        /// <summary>
        /// Resolves each participant against the activity instance and appends the results in
        /// participant order. An empty participant collection gives an empty result.
        /// </summary>
        public static UserCollection GetUserList(ParticipantCollection participants, ActivityInstance activityInst, bool useTeamFramework)
        {
            UserCollection refUsers = new UserCollection();
            foreach (Participant participant in participants)
            {
                refUsers.AddRang(GetUserList(participant, activityInst, useTeamFramework));
            }
            return refUsers;
        }

        /// <summary>
        /// Process-instance form of the loop above. Every participant shares the same activity,
        /// instance and team flag.
        /// </summary>
        public static UserCollection GetUserList(ParticipantCollection participants, Activity activity, ProcessInstance processIns, bool useTeamFramework)
        {
            UserCollection refUsers = new UserCollection();
            foreach (Participant participant in participants)
            {
                refUsers.AddRang(GetUserList(participant, activity, processIns, useTeamFramework));
            }
            return refUsers;
        }

        /// <summary>
        /// Start-user form of the loop, used by GetRefActors to resolve a reference activity's
        /// participants with team mode off.
        /// </summary>
        public static UserCollection GetUserList(ParticipantCollection participants, Activity activity, User startUser ,bool useTeamFramework)
        {
            UserCollection refUsers = new UserCollection();
            foreach (Participant participant in participants)
            {
                refUsers.AddRang(GetUserList(participant, activity, startUser, useTeamFramework));
            }
            return refUsers;
        }
        /// <summary>
        /// Position form of the loop, used by the start-user GetRefPositions. At the start activity
        /// each participant contributes the start user's primary position, so several participants
        /// add it several times.
        /// </summary>
        public static PositionCollection GetPositionList(ParticipantCollection participants, Activity activity, User startUser, bool useTeamFramework)
        {
            PositionCollection p3 = new PositionCollection();
            foreach (Participant participant in participants)
            {
                p3.AddRang(GetPositionList(participant, activity, startUser, useTeamFramework));
            }
            return p3;
        }

        /// <summary>
        /// Applies a relation to one position, such as a position read from form data. A null
        /// position throws a WorkflowException before the relation id is checked. Self gives the
        /// position's own owners, Supervisor the HigherUp owners, Subordinate the owners of
        /// NextPositions, and UpSupervisor the owners two levels up. Workmate and other ids throw.
        /// </summary>
        private static UserCollection GetUserFromPosition(Position __position, Participant participant)
        {
            UserCollection users = new UserCollection();
            if (__position == null)
            {
                throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
            }
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                if (__position != null)
                {
                    Position higherUp = __position.HigherUp;
                    if (higherUp != null)
                    {
                        EmployeeCollection owners = higherUp.Owners;
                        if (owners.Count > 0)
                        {
                            users.AddRang(owners);
                        }
                    }
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                users.AddRang(__position.Owners);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                if (__position != null)
                {
                    PositionCollection nextPositions = __position.NextPositions;
                    foreach (Position position in nextPositions)
                    {
                        users.AddRang(position.Owners);
                    }
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.UpSupervisor.Id)
                {
                    PositionCollection refPositions2 = new PositionCollection();
                    refPositions2.Add(__position);
                    // UpSupervisor calls GetHighUpPosition twice with team mode off. If either
                    // level is missing the collection becomes empty, and no users are added.
                    PositionCollection positions3 = GetHighUpPosition(refPositions2, false);
                    positions3 = GetHighUpPosition(positions3, false);
                    UserCollection c3 = new UserCollection();
                    for (int i = 0; i < positions3.Count; i++)
                    {
                        c3.AddRang(positions3[i].Owners);
                    }
                    return c3;
                }
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Employee counterpart of GetUserFromPosition, anchored on the employee's primary
        /// position. Self returns the employee's User. Supervisor and Subordinate throw a
        /// WorkflowException for a null employee, and otherwise take the HigherUp owners or the
        /// owners of NextPositions. UpSupervisor goes two levels up from the primary position;
        /// Workmate and other ids throw.
        /// </summary>
        private static UserCollection GetUserFromEmployee(Employee __employee, Participant participant)
        {
            UserCollection users = new UserCollection();
            if (participant.ParticipantId == Participant.Relation.Supervisor.Id)
            {
                if (__employee == null)
                {
                    throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                }
                Position primaryPosition = __employee.PrimaryPosition;
                if (primaryPosition != null)
                {
                    Position higherUp = primaryPosition.HigherUp;
                    if (higherUp != null)
                    {
                        EmployeeCollection owners = higherUp.Owners;
                        if (owners.Count > 0)
                        {
                            users.AddRang(owners);
                        }
                    }
                }
            }
            else if (participant.ParticipantId == Participant.Relation.Self.Id)
            {
                users.Add(__employee.User);
            }
            else if (participant.ParticipantId == Participant.Relation.Subordinate.Id)
            {
                if (__employee == null)
                {
                    throw new WorkflowException(HRResource.GetResource("解析前趋活动处理者的关系人出错！", "009004025454"));
                }
                Position position = __employee.PrimaryPosition;
                if (position != null)
                {
                    PositionCollection nextPositions = position.NextPositions;
                    foreach (Position position3 in nextPositions)
                    {
                        users.AddRang(position3.Owners);
                    }
                }
            }
            else
            {
                if (participant.ParticipantId == Participant.Relation.UpSupervisor.Id)
                {
                    PositionCollection refPositions = new PositionCollection();
                    // A null primary position is added as an entry here. GetHighUpPosition skips
                    // null entries, so the result is then empty.
                    refPositions.Add(__employee.PrimaryPosition);
                    PositionCollection positions = GetHighUpPosition(refPositions, false);
                    positions = GetHighUpPosition(positions, false);
                    UserCollection userCollection = new UserCollection();
                    for (int i = 0; i < positions.Count; i++)
                    {
                        userCollection.AddRang(positions[i].Owners);
                    }
                    return userCollection;
                }
                if (participant.ParticipantId == Participant.Relation.Workmate.Id)
                {
                    throw new Exception("TODO");
                }
                throw new Exception("TODO");
            }
            return users;
        }

        /// <summary>
        /// Turns a stored form id into users with no relation applied. An Employee key gives that
        /// employee, a Position key gives the position's owners, and any other DataType gives an
        /// empty collection.
        /// </summary>
        public static UserCollection GetUserList(Guid formData, ProcessFormKeyData keyData)
        {
            UserCollection users = new UserCollection();
            if (keyData.DataType == DataType.Employee)
            {
                Employee emp = Employee.GetEmployee(formData);
                users.Add(emp);
            }
            else if (keyData.DataType == DataType.Position)
            {
                Position position = Position.GetPosition(formData);
                users.AddRang(position.Owners);
            }
            return users;
        }

        /// <summary>
        /// Turns a stored form id into users through the participant's relation, passing Employee
        /// keys to GetUserFromEmployee and Position keys to GetUserFromPosition. Any other DataType
        /// returns null instead of an empty collection, so callers must allow for a null result.
        /// </summary>
        public static UserCollection GetUserList(Participant participant, Guid formData, ProcessFormKeyData keyData)
        {
            UserCollection users = new UserCollection();
            if (keyData.DataType == DataType.Employee)
            {
                Employee employee = Employee.GetEmployee(formData);
                return GetUserFromEmployee(employee, participant);
            }
            if (keyData.DataType == DataType.Position)
            {
                Position position = Position.GetPosition(formData);
                return GetUserFromPosition(position, participant);
            }
            return null;
        }

        public static UserCollection GetUserList(ProcessInstance processIns, Participant participant, ProcessFormKeyData keyData)
        {
            // Reads the Guid stored in this instance's process data for keyData, then resolves it
            // through the participant's relation.
            Guid processId = processIns.ProcessData.GetID(keyData);
            return GetUserList(participant, processId, keyData);
        }

        public static UserCollection GetUserList(ProcessInstance processIns, ParticipantCollection participants, ProcessFormKeyData keyData)
        {
            // Appends the result for each participant in order, and reads every one of them from
            // the same key data.
            UserCollection users = new UserCollection();
            foreach (Participant participant in participants)
            {
                users.AddRang(GetUserList(processIns, participant, keyData));
            }
            return users;
        }

        /// <summary>
        /// Reads the stored employee or position id for a variant in this instance and returns it
        /// as the single reference position: an employee's primary position, or the position
        /// itself. Any other DataType returns null.
        /// </summary>
        private static PositionCollection GetProcessVariantPosition(ProcessServiceVariant variant, ProcessInstance processIns, Participant participant)
        {
            ProcessFormKeyData instance = ProcessFormKeyData.GetInstance(variant.Id, processIns.Definition.Id);
            Guid processId = processIns.ProcessData.GetID(instance);
            PositionCollection positions = new PositionCollection();
            if (instance.DataType == DataType.Employee)
            {
                Employee emp = Employee.GetEmployee(processId);
                positions.Add(emp.PrimaryPosition);
                return positions;
            }
            if (instance.DataType==DataType.Position)
            {
                Position position = Position.GetPosition(processId);
                positions.Add(position);
                return positions;
            }
            return null;
        }
        /// <summary>
        /// User counterpart of GetProcessVariantPosition. An employee variable gives that employee,
        /// a position variable gives the position's owners, and any other DataType returns null.
        /// </summary>
        private static UserCollection GetProcessVariantUser(ProcessServiceVariant variant, ProcessInstance processIns, Participant participant)
        {
            ProcessFormKeyData instance = ProcessFormKeyData.GetInstance(variant.Id, processIns.Definition.Id);
            Guid processId = processIns.ProcessData.GetID(instance);
            UserCollection users = new UserCollection();
            if (instance.DataType == DataType.Employee)
            {
                Employee emp = Employee.GetEmployee(processId);
                users.Add(emp);
                return users;
            }
            if (instance.DataType == DataType.Position)
            {
                Position position = Position.GetPosition(processId);
                users.AddRang(position.Owners);
                return users;
            }
            return null;
        }
    }
}
