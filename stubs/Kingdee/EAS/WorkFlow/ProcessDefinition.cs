// Stand-in for Kingdee.EAS.WorkFlow.ProcessDefinition of another product's workflow API, which is not part of this repository.
using System;

namespace Kingdee.EAS.WorkFlow
{
    public class ProcessDefinition
    {

    }
}
