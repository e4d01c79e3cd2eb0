/*
 * Data returned by TeamsTenantAdminClient.GetPublicImProvider: a flag, per-domain status entries
 * recording domain, provider, status, detail and time, and an untyped Tenant value whose shape is
 * left open.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    public class DomainPICStatus
    {
        public string Detail { get; set; }

        public string Domain { get; set; }

        public string Provider { get; set; }

        public DomainPICStatusEnum Status { get; set; }

        public DateTime TimeStamp { get; set; }

    }

    public class PublicIMProvider
    {
        public bool PublicProviderSet { get; set; }

        public List<DomainPICStatus> DomainPICStatus { get; set; }

        public dynamic Tenant { get; set; }
    }
}
