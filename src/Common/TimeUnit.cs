namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// Unit of an activity's duration, stored as an int (Wf_Activities.DurationUnit). The code
	/// names only Hour, the default of a new activity; it fixes no stored value.
	/// </summary>
	public enum TimeUnit
	{
		Hour
	}
}
