// Stand-in for Kingdee.Erp.Base.Workflow.Model.Participant of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Participant
    {
        public ParticipantType ParticipantType { get; set; }
        public RelationType RelationType { get; set; }
    }
}
