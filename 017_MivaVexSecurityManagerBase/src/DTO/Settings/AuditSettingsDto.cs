/*
 * Groups audit index statistics, a data retention policy, a name-to-flag configuration map and a
 * list of index data points; only IndexStats carries TypeScriptIsNullable.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class AuditSettingsDto
    {
        [TypeScriptIsNullable]
        public IndexStatsDto IndexStats { get; set; }

        public AlertableDataRetentionPolicy DataRetentionPolicy { get; set; }
        public Dictionary<string, bool> CurrentConfiguration { get; set; }
        /// <summary>
        /// Each point is an IndexStatsDto, so every entry has an id, an event count and a creation
        /// date.
        /// </summary>
        public List<IndexStatsDto> IndexChartPoints { get; set; }
    }
}
