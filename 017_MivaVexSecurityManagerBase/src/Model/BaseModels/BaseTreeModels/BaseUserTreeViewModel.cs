/*
 * Tree row for a user that carries the same user fields as BaseUserViewModel but derives from
 * TreeListData, so it can hold child rows. EntityType and PrincipalType start as User, and
 * EntityType stays settable here. It has no equality override, so rows compare by reference.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels
{
    [TypeScript]
    public class BaseUserTreeViewModel : TreeListData, IUserIconFormatter
    {
        public override EntityTypeEnum EntityType { get; set; } = EntityTypeEnum.User;
        public PrincipalTypeEnum PrincipalType { get; set; } = PrincipalTypeEnum.User;

        [ColumnDefinition(Position = 2, MinWidth = 300)]
        public virtual string Username { get; set; }

        /// <summary>
        /// Unlike in the grid user row, the Email column is hidden by default here.
        /// </summary>
        [EmailColumnDefinition(Position = 3, IsVisibleByDefault = false, MinWidth = 300)]
        public virtual string Email { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
