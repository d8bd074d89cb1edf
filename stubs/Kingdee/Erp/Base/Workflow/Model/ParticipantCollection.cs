// Stand-in for Kingdee.Erp.Base.Workflow.Model.ParticipantCollection of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class ParticipantCollection
    {
        public Participant this[int index] { get { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
    }
}
