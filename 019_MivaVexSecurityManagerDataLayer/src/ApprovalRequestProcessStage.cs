/*
 * Tracks one stage of an approval request, keyed by RequestId and StageId, with its status, its
 * name and the responses given in that stage.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalRequestProcessStage
    {
        /// <summary>
        /// Responses start as an empty set, so they can be added to a new stage.
        /// </summary>
        public ApprovalRequestProcessStage()
        {
            ApprovalRequestResponses = new HashSet<ApprovalRequestRespons>();
        }

        public int RequestId { get; set; }
        public int StageId { get; set; }
        public int Status { get; set; }
        public string Name { get; set; }

        public virtual ApprovalRequest ApprovalRequest { get; set; }
        public virtual ICollection<ApprovalRequestRespons> ApprovalRequestResponses { get; set; }
    }
}
