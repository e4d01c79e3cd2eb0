using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Information from the alert settings that several alerts of one tenant share.
    /// </summary>
    public interface IAlertContext
    {
        Guid TenantGuid { get; }

        IEnumerable<PrincipalInfo> GetPrincipalInfos(IEnumerable<int> principalIds);

        List<GroupInfo> GetEveryoneGroupsInfos(EveryoneGroupsTypeFilterEnum selectedGroups);
    }
}
