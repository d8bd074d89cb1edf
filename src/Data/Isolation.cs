using System;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Isolation level of a single query run outside a surrounding transaction.
	/// READ_UNCOMMITTED is the name WithdrawBase uses for ReadUncommitted.
	/// </summary>
	public enum Isolation
	{
		None,
		DefaultLocalTransaction,
		ReadUncommitted,
		ReadCommitted,
		Serializable,
		READ_UNCOMMITTED = ReadUncommitted
	}
}
