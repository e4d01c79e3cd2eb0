/*
 * Holds one member row for a permissions review of group membership. The row has display name,
 * email, role, last login, department, location text, and nullable flags that mark a member as new
 * or removed. Role is worked out from RoleType each time it is read. AuditInfoType picks an audit
 * category from the inherited IsExternalUser flag, so neither value needs its own setter or can
 * fall out of step with its source. AuditItem starts as an empty list, so callers can append to it
 * without first checking for null.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Model.BaseModels.BasePrincipalViewModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks
{
    [TypeScript]
    public class PermissionsReviewGroupMembershipViewModel : BaseUserViewModel, IAuditRowInfoData
    {
        [NewMemberColumnDefinition(HeaderText = "Display Name", Position = 1, MinWidth = 250)]
        public override string Name { get; set; }
        
        [EmailColumnDefinition(Position = 3, IsVisibleByDefault = false, MinWidth = 350)]
        public override string Email { get; set; }

        /// <summary>
        /// Read-only text recomputed from RoleType on each read through GetDescription. Every
        /// RoleType value, Unknown included, goes through GetDescription, so changing the shown
        /// role means setting RoleType.
        /// </summary>
        [ColumnDefinition(Position = 4, MinWidth = 150, Width = 150)]
        public string Role => RoleType.GetDescription();
        
        
        public Base.Enums.UnifiedGroupMemberTypeEnum RoleType { get; set; }
        
        [TypeScriptIsNullable]
        [DateColumnDefinition(Position = 5, HeaderText = "Last Logged In", Width = 170, MinWidth = 170)]
        public DateTime? LastLoggedIn { get; set; }
        
        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(Width = 200)]
        public string Department { get; set; }
        
        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(HeaderText = "State or Province", MinWidth = 170)]
        public string State { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(MinWidth = 170)]
        public string City { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(HeaderText = "Country or Region", MinWidth = 170)]
        public string Country { get; set; }

        /// <summary>
        /// Derived on every read with no setter: a row whose IsExternalUser is true reports
        /// GroupExternalUser, and any other row reports GroupInternalUser.
        /// </summary>
        public AuditInfoEnum AuditInfoType
        {
            get
            {
                if (IsExternalUser)
                {
                    return AuditInfoEnum.GroupExternalUser;
                }

                return AuditInfoEnum.GroupInternalUser;
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null, so appending right after construction works.
        /// </summary>
        public List<string> AuditItem { get; set; } = new List<string>();

        /// <summary>
        /// Nullable, so null, false and true are three distinct states; nothing in this class sets
        /// it or IsNewMember.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsRemovedMember { get; set; }

        [TypeScriptIsNullable]
        public bool? IsNewMember { get; set; }
    }
}
