namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	///循环的模式， While(条件为真即重复)，DoUntil(条件为假即重复)
	/// </summary>
	public enum LoopKind
	{
		While,
		RepeatUtil,
		
	}
}
