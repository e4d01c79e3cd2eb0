/*
 * User grid row that adds a reviewer role type, and it inherits equality by DatabaseId and exact
 * runtime type.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model
{
    [TypeScript]
    public class PermissionsReviewerUserViewModel : BaseUserViewModel
    {
        public UserReviewerRoleTypeEnum RoleType { get; set; }
    }
}
