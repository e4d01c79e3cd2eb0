using System;
using MivaVex.SPCommon.Enums;

namespace MivaVex.SPCommon.Data
{
    /// <summary>
    /// A row of [dbo].[SystemJobs]: a job runs from StartTime every Period hours or days, or at
    /// once when ForceStart is set.
    /// </summary>
    public class SystemJob
    {
        public int ID { get; set; }

        public bool Enabled { get; set; }

        public bool ForceStart { get; set; }

        public DateTime StartTime { get; set; }

        public MaintenancePeriodEnum PeriodType { get; set; }

        public int Period { get; set; }

        public DateTime? LastRun { get; set; }
    }
}
