/*
 * Holds one principal's access as a grid row. It has display name, username, access text, how the
 * access was given, roles, department, an external flag, and hidden-by-default email and last
 * login. EntityType and PrincipalType both start as User, so a row built without setting them is
 * typed as a user. SignInStatus is derived on every read from the nullable SignInEnabled.
 * GivenThrough is virtual, so a derived row can override it with different attributes.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Model.BaseModels.BasePrincipalViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class UserAccessOverviewGridViewModel : GridRowData, IUserIconFormatter
    {
        /// <summary>
        /// Defaults to User for both entity and principal type; a caller must overwrite these for
        /// any other kind of principal.
        /// </summary>
        public override EntityTypeEnum EntityType { get; set; } = EntityTypeEnum.User;
        public PrincipalTypeEnum PrincipalType { get; set; } = PrincipalTypeEnum.User;

        [DrillColumnDefinition(LinkTargetTypeEnum.Blade, HeaderText = "Display Name", HasIcon =  true, MinWidth = 200)]
        public override string Name { get; set; }
        
        [ColumnDefinition(Position = 2, MinWidth = 200)]
        public string Username { get; set; }

        [ColumnDefinition(HeaderText = "Access", MinWidth = 200)]
        public string Permissions { get; set; }

        [ColumnDefinition(MinWidth = 200)]
        public virtual string GivenThrough { get; set; }

        [EmailColumnDefinition(IsVisibleByDefault = false, MinWidth = 200)] 
        public string Email { get; set; }
        [ColumnChooserColumnDefinition(MinWidth = 200)]
        public string Roles { get; set; }
        
        [ColumnChooserColumnDefinition(MinWidth = 200)]
        public string Department { get; set; }
        
        [TypeScriptIsNullable]
        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 200)]
        public DateTime? LastLoggedIn { get; set; }

        [BoolColumnDefinition(HeaderText = "External", IsVisibleByDefault = false, MinWidth = 170)]
        public bool IsExternalUser { get; set; }

        /// <summary>
        /// Three outcomes from SignInEnabled: null gives an empty string, not null; false gives
        /// "Blocked"; true gives "Allowed".
        /// </summary>
        [ColumnDefinition(HeaderText = "Sign-in", Width =120, MinWidth = 120)]
        public string SignInStatus
        {
            get
            {
                if (!SignInEnabled.HasValue)
                {
                    return "";
                }

                if (!SignInEnabled.Value)
                {
                    return "Blocked";
                }
                return "Allowed";
            }
        }
        
        
        /// <summary>
        /// Has no column attribute; it is shown only through SignInStatus above.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Nullable flag with three states: null, false and true.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsConnectedUnifiedGroupMemberOrRootWebMember { get; set; }
    }
}
