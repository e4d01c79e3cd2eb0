/*
 * Contract for resolving the principals behind alert instances. It ensures principals for changed
 * alerts while transforming their filter values, and reads principals from alerts and their
 * filters. It also works out who receives alert mail, from specific mailing lists, admin mailing
 * lists or site owners.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Services.Models;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IAlertPrincipalService
    {
        Task<EnsuredPrincipalsResult> EnsureAlertPrincipalsAndTransformFilterValues(int tenantId, List<ManageAlertInstanceDTO> changedAlertInstances);
        Task<AlertPrincipalsDTO> GetPrincipalsFromAlerts(int tenantId, IEnumerable<AlertInstanceDTO> alertInstances);
        /// <summary>
        /// Values are HashSets, so a repeated string under one int key is kept only once.
        /// </summary>
        Task<Dictionary<int, HashSet<string>>> GetUsersToSendAlertMail(IEnumerable<AlertInstanceDTO> alertInstances);
        Task<Dictionary<int, PrincipalInfo>> GetPrincipalsFromAlertFilters(int tenantId, List<AlertInstanceDTO> alertInstances);
        Task<List<AlertPrincipalInfo>> GetSpecificMailingListPrincipals(IEnumerable<AlertInstanceDTO> alertInstances);
        Task<List<AlertPrincipalInfo>> GetPointAdminMailingListPrincipals(List<AlertInstanceDTO> alertInstances);
        /// <summary>
        /// Keys are ints with a string set per key, so each key's entries carry no duplicates.
        /// </summary>
        Task<Dictionary<int, HashSet<string>>> GetSiteOwnerEmailsPerAlertInstance(List<AlertInstanceDTO> alertInstances);
        /// <summary>
        /// Keyed by the everyone-groups filter kind, so the result holds at most one group per
        /// kind.
        /// </summary>
        Task<Dictionary<EveryoneGroupsTypeFilterEnum, GroupInfo>> GetEveryoneGroupsFromAlertFilters(int tenantId);
    }
}
