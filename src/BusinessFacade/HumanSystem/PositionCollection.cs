using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A list of positions in the order added; it keeps what it is given, null included.</summary>
	public class PositionCollection : System.Collections.IEnumerable
	{
		private readonly ArrayList _positions = new ArrayList();

		public Position this[int index]
		{
			get { return (Position)_positions[index]; }
		}

		public int Count
		{
			get { return _positions.Count; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _positions.GetEnumerator();
		}

		public void Add(Position position)
		{
			_positions.Add(position);
		}

		public void AddRang(PositionCollection positionCollection)
		{
			_positions.AddRange(positionCollection._positions);
		}
	}
}
