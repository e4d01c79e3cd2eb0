/*
 * Meeting data for a Teams dashboard: average and longest duration, meeting and participant
 * totals, three breakdowns as labelled values, and several chart series. CallSizesSeriesData keeps
 * one series per integer key.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsDashboardCallsViewModel
    {
        public double AverageMeetingDuration { get; set; }
        public double LongestMeetingDuration { get; set; }
        public int TotalMeetings { get; set; }
        public int UniqueParticipants { get; set; }
        public List<SimpleChartData> CallsPrivacy { get; set; }
        public List<SimpleChartData> Platforms { get; set; }
        public List<SimpleChartData> CallModalities { get; set; }
        public ChartSeriesData DatesSeriesData { get; set; }
        public ChartSeriesData UniqueMeetingsSeriesData { get; set; }
        public ChartSeriesData AverageDurationSeriesData { get; set; }
        public Dictionary<int, ChartSeriesData> CallSizesSeriesData { get; set; }
    }
}
