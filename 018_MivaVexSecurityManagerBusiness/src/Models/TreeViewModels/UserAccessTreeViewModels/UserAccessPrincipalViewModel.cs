/*
 * Carries one principal as a flat-tree entry, giving its name, roles, type, external and sign-in
 * state, deletion flag and group role for IUserIconFormatter. The access rows point back to it
 * through their Principal property.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    [TypeScript]
    public class UserAccessPrincipalViewModel : FlatTreeListData, IUserIconFormatter
    {
        public string Username { get; set; }
        public string PermissionRoles { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
        /// <summary>
        /// A plain int, so a principal with no parent holds 0 unless another value is assigned.
        /// </summary>
        public int PrincipalParentId { get; set; }
        [TypeScriptIsNullable]
        public UnifiedGroupMemberTypeEnum? RoleType { get; set; }
        public bool IsOnlySiteAdmin { get; set; }
    }
}
