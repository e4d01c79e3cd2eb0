/*
 * Chart data types exported to TypeScript: dated points, a series with total, current and trend
 * values, and a storage variant that adds warning and critical thresholds.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics
{
    [TypeScript]
    public class ChartPoint
    {
        public DateTime DatePoint { get; set; }

        /// <summary>
        /// Nullable, so a date can carry no value instead of zero; the TypeScript side is marked
        /// nullable to match.
        /// </summary>
        [TypeScriptIsNullable]
        public long? Value { get; set; }
    }

    [TypeScript]
    public class SiteAnalytic
    {
        public IEnumerable<ChartPoint> ChartData { get; set; }

        public long Total { get; set; }

        public long CurrentValue { get; set; }

        public int TrendingValue { get; set; }
    }

    [TypeScript]
    public class SiteStorageAnalytic : SiteAnalytic
    {
        public long WarningThreshold { get; set; }
        public long CriticalThreshold { get; set; }
    }
}
