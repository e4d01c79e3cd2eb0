/*
 * States one requirement of an approval stage: an integer Type plus an optional principal id and
 * an optional role id, with the role reachable through Role.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalStageRequirement
    {
        public int Id { get; set; }
        public int StageId { get; set; }
        public int Type { get; set; }
        public int? PrincipalId { get; set; }
        public int? RoleId { get; set; }

        public virtual ApprovalStageDefinition ApprovalStageDefinition { get; set; }
        public virtual Roles Role { get; set; }
    }
}
