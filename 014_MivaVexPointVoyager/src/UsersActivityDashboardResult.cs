/*
 * Holds the weekday and device breakdowns used by the dashboard and single-object results; each
 * row keeps a raw count next to a whole-number percentage, as the response gives them.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class SiteVisitsWeeklyDistribution
    {
        public List<WeekDayVisit> WeekDayVisits { get; set; }
    }

    public class WeekDayVisit
    {
        public DayOfWeek Day { get; set; }
        public int VisitCount { get; set; }
        public int Percentage { get; set; }
    }

    public class DeviceUsage
    {
        public string Os { get; set; }
        public string Platform { get; set; }
        public string Client { get; set; }
        public string Id { get; set; }
        public int UsageCount { get; set; }
        public int UsagePercentage { get; set; }
    }
}
