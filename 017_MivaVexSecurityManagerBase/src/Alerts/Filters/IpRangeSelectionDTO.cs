/*
 * Carries an IP range filter choice for alerts: a selection mode from IpRangeSelectionFilterEnum
 * plus a list of range strings, which is marked nullable.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts.Filters
{
    [TypeScript]
    public class IpRangeSelectionDTO
    {
        public IpRangeSelectionFilterEnum Selection { get; set; }

        [TypeScriptIsNullable]
        public List<string> IpRanges { get; set; }
    }
}
