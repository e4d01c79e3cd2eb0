/*
 * Three small chart models: a weekly distribution held as a list of weekday entries, a weekday
 * entry with its visit count and percentage, and a device usage row with OS, platform, client,
 * count and percentage.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SiteVisitsWeeklyDistributionViewModel
    {
        public List<WeekDayVisitViewModel> WeekDayVisits { get; set; }
    }

    [TypeScript]
    public class WeekDayVisitViewModel
    {
        public int Day { get; set; } // 0-based counting => 0=Sun
        public int VisitCount { get; set; }
        /// <summary>
        /// Stored as an int, so the percentage is always a whole number.
        /// </summary>
        public int Percentage { get; set; }
    }

    [TypeScript]
    public class DeviceUsageViewModel
    {
        public string Os { get; set; }
        public string Platform { get; set; }
        public string Client { get; set; }
        public string Id { get; set; }
        public int UsageCount { get; set; }
        public int UsagePercentage { get; set; }
    }

}
