/*
 * Stores one value of a workflow variable as text and converts between that text and typed
 * objects. The abstract Definition supplies the variable's DataType, and every switch below
 * branches on it. Value parses a single stored value. Values splits a comma-separated list of
 * employee, position or unit IDs into loaded objects. Validate checks an object against the data
 * type, and ToString turns it back into the stored text, saving entity objects by their ID.
 * GetSpecs builds a display string from a type label and the value.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade;
using System.Collections;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Subclasses supply Definition and SetValue; the rest of the class uses the DataType from that
    /// definition to read and write InstanceValue.
    /// </summary>
    public abstract class VariantInstance
    {
        public Guid Id;

        public Guid DefinitionId;

        /// <summary>
        /// Serialised value: plain text for scalar types, an ID in text form for entity types, and
        /// a comma-separated list of IDs for multi-valued employee, position or unit variables.
        /// </summary>
        public string InstanceValue;

        public DateTime CreationTime;

        public VariantInstance()
        {
        }

        /// <summary>
        /// Fills the fields from a row whose columns are named Id, DefinitionId, InstanceValue and
        /// CreationTime.
        /// </summary>
        public VariantInstance(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out Id);
            DbUtils.GetValue(dataRow, "DefinitionId", out DefinitionId);
            DbUtils.GetValue(dataRow, "InstanceValue", out InstanceValue);
            DbUtils.GetValue(dataRow, "CreationTime", out CreationTime);
        }
        #region 所有值
        /// <summary>
        /// Returns null, not an empty list, when there is no stored value. Each comma-separated
        /// part must be a valid Guid, or the Guid constructor throws. For example, the value
        /// "a-guid,b-guid" on an Employee variable yields two Employee objects in stored order.
        /// Data types other than employee, position and unit reach the default branch and throw.
        /// </summary>
        public ArrayList Values
        {
            get
            {
                if (InstanceValue == null || InstanceValue.Length == 0) return null;
                ArrayList result= new ArrayList();
                
                string[] values;
                switch (this.Definition.DataType)
                {
                    case DataType.Employee:
                        values = InstanceValue.Split(',');
                        for (int i = 0; i < values.Length; i++)
                        {          
                            result.Add(BusinessFacade.HumanSystem.Employee.GetEmployee(new Guid(values[i])));
                        }
                        break;
                    case DataType.Position:
                        values = InstanceValue.Split(',');
                        for (int i = 0; i < values.Length; i++)
                        {
                            result.Add(BusinessFacade.HumanSystem.Position.GetPosition(new Guid(values[i])));
                        }
                        break;
                    case DataType.OrganizationalUnit:
                        values = InstanceValue.Split(',');
                        for (int i = 0; i < values.Length; i++)
                        {
                            result.Add(BusinessFacade.HumanSystem.OrganizationalUnit.GetOrganizationalUnit(new Guid(values[i])));
                        }
                        break;
                    default:
                        throw new WorkflowException("TODO");
                }
                return result;

            }
        }

        #endregion

        /// <summary>
        /// Parses InstanceValue as a single value. For example, an Integer variable holding "42"
        /// returns the int 42, and an Employee variable holding one ID returns that employee. A
        /// comma-separated list of IDs fails here because the whole text goes to one Guid
        /// constructor. A null or empty value returns null before any parsing.
        /// </summary>
        public object Value
        {
            get
            {
                if (InstanceValue == null || InstanceValue.Length == 0) return null;
                object result;
                Guid id;
                switch (this.Definition.DataType)
                {
                    case DataType.Integer:
                        result = int.Parse(InstanceValue);
                        break;
                    case DataType.DateTime:
                        result = DateTime.Parse(InstanceValue);
                        break;
                    case DataType.Decimal:
                        result = decimal.Parse(InstanceValue);
                        break;
                    case DataType.Guid:
                        result = new Guid(InstanceValue);
                        break;
                    case DataType.String:
                        result = InstanceValue;
                        break;
                    case DataType.Participant:
                        id = new Guid(InstanceValue);
                        result = ParticipantFactory.Instance.GetParticipant(id);
                        break;
                    case DataType.User:
                        id = new Guid(InstanceValue);
                        result = BusinessFacade.UserSystem.UserFactory.Instance.GetUser(id);
                        break;
                    case DataType.UserGroup:
                        id = new Guid(InstanceValue);
                        result = BusinessFacade.UserSystem.UserGroupFactory.Instance.GetUserGroup(id);
                        break;
                    case DataType.Employee:
                        id = new Guid(InstanceValue);
                        result = BusinessFacade.HumanSystem.Employee.GetEmployee(id);
                        break;
                    case DataType.Position:
                        id = new Guid(InstanceValue);
                        result = BusinessFacade.HumanSystem.Position.GetPosition(id);
                        break;
                    case DataType.OrganizationalUnit:
                        id = new Guid(InstanceValue);
                        result = BusinessFacade.HumanSystem.OrganizationalUnit.GetOrganizationalUnit(id);
                        break;
                    default:
                        throw new WorkflowException("TODO");
                }
                return result;
            }
        }

        /// <summary>
        /// Variable definition whose DataType decides how InstanceValue is parsed, validated and
        /// formatted.
        /// </summary>
        public abstract Variant Definition
        {
            get;
        }

        #region 根据不同类型的参与者，保存不同的Id串
        /// <summary>
        /// 根据不同类型的参与者，保存不同的Id串
        /// </summary>
        /// <param name="value"></param>
        public abstract void SetValue(object value);

      #endregion 根据不同类型的参与者，保存不同的Id串

        #region 验证各种类型的数
        /// <summary>
        /// 验证各种类型的数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Validate(object value)
        {
            // The "is" tests return false for a null value, so null never validates for any type
            // listed here. File and unknown types throw instead of returning false.
            switch (Definition.DataType)
            {
                case DataType.DateTime:
                    return value is DateTime;

                case DataType.Employee:
                    return value is BusinessFacade.HumanSystem.Employee;

                case DataType.File:
                    throw new WorkflowException("TODO");

                case DataType.Guid:
                    return value is Guid;

                case DataType.Integer:
                    return value is int;

                case DataType.OrganizationalUnit:
                    return value is BusinessFacade.HumanSystem.OrganizationalUnit;

                case DataType.Participant:
                    return value is Participant;

                case DataType.Position:
                    return value is BusinessFacade.HumanSystem.Position;

                case DataType.String:
                    return value is string;

                case DataType.User:
                    return value is BusinessFacade.UserSystem.User;

                case DataType.UserGroup:
                    return value is BusinessFacade.UserSystem.UserGroup;

                default:
                    throw new WorkflowException("TODO");

            }
        }
        #endregion

        /// <summary>
        /// Produces the text that Value parses back. Entity types are reduced to their ID, and
        /// DateTime uses its default ToString, so the round trip relies on DateTime.Parse reading
        /// that same format. The casts throw if value does not match the data type, which is why
        /// Validate is meant to pass first.
        /// </summary>
        internal string ToString(object value)
        {
            switch (Definition.DataType)
            {
                case DataType.DateTime:
                    return ((DateTime)value).ToString();

                case DataType.Employee:
                    return ((BusinessFacade.HumanSystem.Employee)value).ID.ToString();

                case DataType.File:
                    throw new WorkflowException("TODO");

                case DataType.Guid:
                    return ((Guid)value).ToString();

                case DataType.Integer:
                    return ((int)value).ToString();

                case DataType.OrganizationalUnit:
                    return ((BusinessFacade.HumanSystem.OrganizationalUnit)value).ID.ToString();

                case DataType.Participant:
                    return ((Participant)value).Id.ToString();

                case DataType.Position:
                    return ((BusinessFacade.HumanSystem.Position)value).ID.ToString();

                case DataType.String:
                    return (string)value;

                case DataType.User:
                    return ((BusinessFacade.UserSystem.User)value).ID.ToString();

                case DataType.UserGroup:
                    return ((BusinessFacade.UserSystem.UserGroup)value).ID.ToString();

                default:
                    throw new WorkflowException("TODO");

            }

        }

        #region 返回当前变量控件的类型及其value
        /// <summary>
        /// 返回当前变量控件的类型及其value
        /// </summary>
        /// <param name="value">当前变量的value</param>
        /// <returns></returns>
        public string GetSpecs(object value)
        {
            // The localised "type" and "value" labels are fetched before the null check, so they
            // are loaded even when null is returned.
            string type = HRResource.GetResource("类型 :", "009004025537");
            string valueaa = HRResource.GetResource("值 :", "009004025538");
            if (value==null)
                return null;
            // Each case joins type label, type name, value label and the value's text or Name,
            // with no separators added between them.
            switch (Definition.DataType)
            {
                case DataType.DateTime:
                    return type+"DateTime" + valueaa +( (DateTime)value).ToString();

                case DataType.Employee:
                    string emp = value != null ? ((BusinessFacade.HumanSystem.Employee)value).Name : string.Empty;
                    return type+"Employee" + valueaa+ emp;
                    

                case DataType.File:
                    throw new WorkflowException("TODO");

                case DataType.Guid:
                    return type+"" + valueaa+ ((Guid)value).ToString();

                case DataType.Integer:
                    return type+"Integer" + valueaa+((int)value).ToString();

                case DataType.OrganizationalUnit:
                    return type+"OrganizationalUnit" + valueaa + ((BusinessFacade.HumanSystem.OrganizationalUnit)value).Name;

                case DataType.Participant:
                    return type+"Participant" + valueaa+((Participant)value).Name;

                case DataType.Position:
                    return type+"Position" + valueaa  + ((BusinessFacade.HumanSystem.Position)value).Name;

                case DataType.String:
                    return type+"String" + valueaa+ (string)value;

                case DataType.User:
                    return type+"User" + valueaa+((BusinessFacade.UserSystem.User)value).Name;

                case DataType.UserGroup:
                    return type + "UserGroup" + valueaa + ((BusinessFacade.UserSystem.UserGroup)value).Name;

                default:
                    throw new WorkflowException("TODO");

            }
        }
        #endregion
    }
}
