/*
 * One progress event: a step is reported again under the same Id as its status changes, and
 * ParentId nests it under another step.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public class ProgressStepInformation : IProgressStepInformation
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public ProgressStatusEnum Status { get; set; }

        public string Description { get; set; }
        public string HelpLink { get; set; }
        public int? PercentFinished { get; set; }
        public List<string> ExceptionMessages { get; set; }
    }
}
