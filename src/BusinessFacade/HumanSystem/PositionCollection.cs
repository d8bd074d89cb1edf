using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class PositionCollection : System.Collections.IEnumerable
    {
        public Position this[int index] { get { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public void Add(Position position) { throw new NotImplementedException(); }
        public void AddRang(PositionCollection positionCollection) { throw new NotImplementedException(); }
    }
}
