/*
 * Log entry that stores the job name as text rather than as a foreign key, along with a status, a
 * message, a creation time and optional memory usage.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SystemJobsLog
    {
        public int LogID { get; set; }
        public string SystemJob { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public Nullable<double> MemoryUsage { get; set; }
    }
}
