/*
 * Record of one policy violation: the policy type and options behind it, the resource it concerns,
 * its task status and current step, and its completion details.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using System;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class PolicyViolationInfo
    {
        public int Id { get; set; }

        public PolicyTypeEnum Type { get; set; }

        public TaskStatusEnum Status { get; set; }

        public DateTime CreatedOn { get; set; }

        public short CurrentStep { get; set; }

        public PolicyOptions PolicyOptions { get; set; }

        public int ResourceId { get; set; }

        public PolicyResourceTypeEnum ResourceType { get; set; }

        /// <summary>
        /// These completion fields are nullable, so they can stay unset while nothing has been
        /// completed.
        /// </summary>
        public DateTime? CompletedOn { get; set; }

        public int? CompletedBy { get; set; }

        public string CompletedByDisplayName { get; set; }

        public string Comment { get; set; }
    }
}
