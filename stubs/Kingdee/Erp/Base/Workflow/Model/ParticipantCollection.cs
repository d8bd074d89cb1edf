// Stand-in for Kingdee.Erp.Base.Workflow.Model.ParticipantCollection of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections.Generic;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>The performers of an activity, in the order the activity lists them.</summary>
	public class ParticipantCollection
	{
		private readonly List<Participant> _items = new List<Participant>();

		public Participant this[int index] { get { return _items[index]; } }
		public int Count { get { return _items.Count; } }

		internal void Add(Participant participant)
		{
			_items.Add(participant);
		}
	}
}
