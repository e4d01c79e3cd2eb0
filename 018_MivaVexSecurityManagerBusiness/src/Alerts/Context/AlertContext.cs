using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Context
{
    /// <summary>
    /// Alert Context is a set of shared information from alert settings that each alert might need to use. 
    /// We use this context to load the data once from the database and be able to use it in several Alert Processors.
    /// </summary>
    public class AlertContext : IAlertContext
    {
        /// <summary>
        /// Preloaded per tenant so several alert processors can share one lookup.
        /// </summary>
        private readonly Dictionary<int, PrincipalInfo> _principalInfos;
        private readonly Dictionary<EveryoneGroupsTypeFilterEnum, GroupInfo> _everyoneGroupsInfos;

        public Guid TenantGuid { get; }

        public AlertContext(Guid tenantGuid, Dictionary<int, PrincipalInfo> principalInfos,
            Dictionary<EveryoneGroupsTypeFilterEnum, GroupInfo> everyoneGroupsInfos)
        {
            _principalInfos = principalInfos;
            _everyoneGroupsInfos = everyoneGroupsInfos;
            TenantGuid = tenantGuid;
        }

        /// <summary>
        /// Lazy; unknown ids are skipped, so the result may be shorter than the input and holds one
        /// entry per duplicate id.
        /// </summary>
        public IEnumerable<PrincipalInfo> GetPrincipalInfos(IEnumerable<int> principalIds)
        {
            foreach (var id in principalIds)
            {
                if (_principalInfos.ContainsKey(id))
                {
                    yield return _principalInfos[id];
                }
            }
        }

        /// <summary>
        /// Each flag adds its group only if that group was loaded; a result can hold zero, one or
        /// two groups, Everyone first.
        /// </summary>
        public List<GroupInfo> GetEveryoneGroupsInfos(EveryoneGroupsTypeFilterEnum selectedGroups)
        {
            var groups = new List<GroupInfo>();

            if (selectedGroups.HasFlag(EveryoneGroupsTypeFilterEnum.Everyone) &&
                _everyoneGroupsInfos.TryGetValue(EveryoneGroupsTypeFilterEnum.Everyone, out var everyone))
            {
                groups.Add(everyone);
            }

            if (selectedGroups.HasFlag(EveryoneGroupsTypeFilterEnum.EveryoneExceptGuests) &&
                _everyoneGroupsInfos.TryGetValue(EveryoneGroupsTypeFilterEnum.EveryoneExceptGuests,
                    out var everyoneExceptGuests))
            {
                groups.Add(everyoneExceptGuests);
            }

            return groups;
        }
    }
}
