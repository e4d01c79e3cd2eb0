/*
 * Defines one stage of an approval policy, linked by PolicyId, with a status, a name, a
 * description and its requirements, each naming a principal or a role.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalStageDefinition
    {
        /// <summary>
        /// Requirements start as an empty set, so a new stage can be filled in before it is saved.
        /// </summary>
        public ApprovalStageDefinition()
        {
            ApprovalStageRequirements = new HashSet<ApprovalStageRequirement>();
        }

        public int Id { get; set; }
        public int PolicyId { get; set; }
        public int Status { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public virtual ICollection<ApprovalStageRequirement> ApprovalStageRequirements { get; set; }
        public virtual ApprovalPolicy ApprovalPolicy { get; set; }
    }
}
