/*
 * Wraps a review policy together with its tenant and the id of whoever created or edited it.
 */
namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    public class CreateEditPolicyActionDto
    {
        public int CreatedOrEditedById { get; set; }
        public int TenantId { get; set; }
        public PermissionsReviewPolicyDto Data { get; set; }
    }
}
