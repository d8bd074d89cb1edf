using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class UserCollection : System.Collections.IEnumerable
    {
        public User this[int index] { get { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public void AddRang(UserCollection actors) { throw new NotImplementedException(); }
        public UserCollection(DataTable dt) { throw new NotImplementedException(); }
        public void Add(Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee user) { throw new NotImplementedException(); }
        public void AddRang(EmployeeCollection employees) { throw new NotImplementedException(); }
        public void Add(User user) { throw new NotImplementedException(); }
        public bool Contains(User startActor) { throw new NotImplementedException(); }
        public UserCollection() { throw new NotImplementedException(); }
    }
}
