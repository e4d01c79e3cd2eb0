/*
 * Returns the id of the permissions review created by a manual request.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class CreateManualPermissionsReviewResponseDTO
    {
        public int PermissionsReviewId { get; set; }
    }
}
