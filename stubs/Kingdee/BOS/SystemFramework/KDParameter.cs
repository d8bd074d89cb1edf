// Stand-in for Kingdee.BOS.SystemFramework.KDParameter of the platform framework, which is not part of this repository.
using System;

namespace Kingdee.BOS.SystemFramework
{
    public class KDParameter
    {
        public KDParameter(string v, string receiverId) { throw new NotImplementedException(); }
    }
}
