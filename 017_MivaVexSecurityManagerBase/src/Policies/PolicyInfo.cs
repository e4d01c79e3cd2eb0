/*
 * A configured policy of a tenant: its type, enabled flag, options object and the site ids it
 * covers.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Policies
{
    [TypeScript]
    public class PolicyInfo
    {
        public PolicyInfo()
        {
            // A new instance starts with an empty SiteIds list, so callers can add to it without a
            // null check.
            SiteIds = new List<int>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int TenantId { get; set; }

        public PolicyTypeEnum Type { get; set; }

        public PolicyOptions Options { get; set; }

        public bool IsEnabled { get; set; }

        public List<int> SiteIds { get; set; }
    }
}
