/*
 * Azure Active Directory audit record that classifies the actor by comparing context ids and picks
 * which IP to use for range filtering.
 */
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class AzureActiveDirectoryAuditData : AuditData, IIpRangeFilterable
    {
        public string ActorIpAddress { get; set; }

        public string ActorContextId { get; set; }
        public string TargetContextId { get; set; }

        /// <summary>
        /// Returns Unknown if either context id is null or empty, Internal if they match ignoring
        /// case, and Guest otherwise. For example, actor "A1" and target "a1" give Internal.
        /// </summary>
        public override AuditEventUserTypeEnum ActorUserType
        {
            get
            {
                if (string.IsNullOrEmpty(ActorContextId) || string.IsNullOrEmpty(TargetContextId))
                {
                    return AuditEventUserTypeEnum.Unknown;
                }
                else if (ActorContextId.Equals(TargetContextId, StringComparison.OrdinalIgnoreCase))
                {
                    return AuditEventUserTypeEnum.Internal;
                }

                return AuditEventUserTypeEnum.Guest;
            }
        }

        /// <summary>
        /// Prefers ActorIpAddress and falls back to the inherited ClientIp when it is null or
        /// empty.
        /// </summary>
        public string IpAddress => !string.IsNullOrEmpty(ActorIpAddress) ? ActorIpAddress : ClientIp;
    }
}
