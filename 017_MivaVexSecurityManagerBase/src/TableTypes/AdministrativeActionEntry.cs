/*
 * Row for an administrative action log: timestamp, acting login and machine, action and target
 * names, free-text details and a correlation guid.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class AdministrativeActionEntry
    {
        public DateTime Timestamp { get; set; }
        public string UserLogin { get; set; }
        public string MachineName { get; set; }
        public string AdministrativeActionName { get; set; }
        public string TargetName { get; set; }
        public string Details { get; set; }
        public Guid CorrelationID { get; set; }
    }
}
