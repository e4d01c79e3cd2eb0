/*
 * One step of tracked progress. The string Id and ParentId let a step name its parent, and each
 * step carries a status, a description, a help link, an optional percent and exception messages.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public interface IProgressStepInformation
    {
        string Id { get; set; }
        string ParentId { get; set; }

        ProgressStatusEnum Status { get; set; }

        string Description { get; set; }

        string HelpLink { get; set; }

        int? PercentFinished { get; set; }

        List<string> ExceptionMessages { get; set; }
    }
}
