/*
 * Counts the review groups that still need attention, judged by the first item in each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class LifecycleManagementRequiresAttentionResult
    {
        public int Count { get; }
        public LifecycleManagementRequiresAttentionResult(IEnumerable<IGrouping<object, InactiveSiteContentGovernanceInfo>> inactiveContentSiteReviews)
        {
            // A group counts when its first item is not Completed and either is Failed or no item
            // in the group has a TaskId; an empty group makes First throw.
            Count = inactiveContentSiteReviews.Count(s =>
                s.First().Status != Base.Enums.Tasks.TaskStatusEnum.Completed &&
                (s.First().Status == Base.Enums.Tasks.TaskStatusEnum.Failed || !s.Any(g => g.TaskId != null)));
        }
    }
}
