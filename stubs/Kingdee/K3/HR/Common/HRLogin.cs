// Stand-in for Kingdee.K3.HR.Common.HRLogin of another product's HR common layer, which is not part of this repository.
using System;

namespace Kingdee.K3.HR.Common
{
    public class HRLogin
    {
    }
}
