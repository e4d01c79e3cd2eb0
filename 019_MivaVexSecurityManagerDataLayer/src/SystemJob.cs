/*
 * Entity for a background job. It holds enabled and force-start flags, a current step, a start
 * argument, operation and liveness timestamps, statistics XML, schedule settings and its work
 * items.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SystemJob
    {
        public SystemJob()
        {
            // Starts empty so work items can be added before the job is saved.
            this.SystemJobWorkItems = new HashSet<SystemJobWorkItem>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public Base.Enums.JobStepEnum JobStep { get; set; }
        public bool ForceStart { get; set; }
        public string StartArgument { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so they hold DateTime.MinValue until they are
        /// assigned.
        /// </summary>
        public System.DateTime LastOperationTime { get; set; }
        public string OperationInProgressOn { get; set; }
        public System.DateTime OperationStartedOn { get; set; }
        public System.DateTime LastSeenAlive { get; set; }
        public string StatisticsXml { get; set; }
        public Standard.SystemJobs.MaintenancePeriodEnum ScheduleType { get; set; }
        public int ScheduleRecurrence { get; set; }
        public string ScheduleParameters { get; set; }
        public System.DateTime ScheduleStartTime { get; set; }
    
        public virtual ICollection<SystemJobWorkItem> SystemJobWorkItems { get; set; }
    }
}
