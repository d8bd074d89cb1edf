/*
 * Marker attribute with no members; it carries no data of its own.
 */
using System;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class PrimaryKeyAttribute : System.Attribute
    {
    }
}
