/*
 * Obsolete list of tenant ids for audit collection, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Audit
{
    [Obsolete]
    public class AuditCollectionConfigurationDTO
    {
        public List<string> TenantIds { get; set; } = new List<string>();
    }
}
