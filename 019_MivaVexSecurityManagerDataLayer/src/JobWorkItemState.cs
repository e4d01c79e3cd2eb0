/*
 * Names one state that system job work items can be in and lists the work items in that state.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class JobWorkItemState
    {
        /// <summary>
        /// The set starts empty, so a new state always has a usable collection.
        /// </summary>
        public JobWorkItemState()
        {
            SystemJobWorkItems = new HashSet<SystemJobWorkItem>();
        }

        public int ID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<SystemJobWorkItem> SystemJobWorkItems { get; set; }
    }
}
