/*
 * Row model for members of a private channel, each row a user shown with a user icon. EntityType
 * is fixed to User, and Role is derived from IsOwner.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using ColumnDefinitionAttributes = MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    public class PrivateChannelMembershipsGridViewModel : GridRowData, IUserIconFormatter
    {
        [ColumnDefinition]
        public string Role
        {
            // Maps the nullable IsOwner to the Role text: null gives null, true gives Owner and
            // false gives Member. Unknown ownership therefore yields no role instead of a guessed
            // one.
            get
            {
                if (!IsOwner.HasValue) return null;
                return IsOwner.Value ? "Owner" : "Member";
            }
        }

        [ColumnDefinitionAttributes.EmailColumnDefinition(IsVisibleByDefault = false)]
        public string Email { get; set; }

        public bool? IsOwner { get; set; }

        public override EntityTypeEnum EntityType => EntityTypeEnum.User;
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
