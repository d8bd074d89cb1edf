using System;

namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// An entity kept as a row of an <see cref="EntryCollection"/>; its ID is how the collection
	/// finds it again.
	/// </summary>
	public interface IEntry
	{
		Guid ID { get; }
	}
}
