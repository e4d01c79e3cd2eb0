/*
 * Entity for one unit of work in a system job. It holds a work description string, a state id
 * resolved through JobWorkItemState, and a last-seen-alive time.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SystemJobWorkItem
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public string WorkToDo { get; set; }
        public int StateID { get; set; }
        public System.DateTime LastSeenAlive { get; set; }
    
        public virtual JobWorkItemState JobWorkItemState { get; set; }
        public virtual SystemJob SystemJob { get; set; }
    }
}
