using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.FeatureUsage.Helpers
{
    /// <summary>
    /// Sums up the inactive content reviews of the sites added: how many there are, how many are
    /// still open and which actions the completed ones ended in.
    /// </summary>
    public class InactiveContentSummaryCalculator
    {
        private readonly List<InactiveSiteContentGovernanceInfo> _sites = new List<InactiveSiteContentGovernanceInfo>();

        public void AddSites(IEnumerable<InactiveSiteContentGovernanceInfo> sites)
        {
            _sites.AddRange(sites);
        }

        public int TotalCount => _sites.Count;

        public int OpenCount => _sites.Count(s => s.Status == TaskStatusEnum.NotViewed || s.Status == TaskStatusEnum.Viewed);

        public int CompletedCount => _sites.Count(s => s.CompletedAction.HasValue);

        public Dictionary<InactiveContentActionsEnum, int> CompletedActions =>
            _sites.Where(s => s.CompletedAction.HasValue).GroupBy(s => s.CompletedAction.Value).ToDictionary(g => g.Key, g => g.Count());
    }
}
