// Stand-in for Kingdee.Erp.Base.Workflow.Model.Activity of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Activity
    {
        public string Id { get; set; }
        public ParticipantCollection Performers { get; set; }
    }
}
