/*
 * Holds a tree row for a user's membership in a group. It has the display name as a drill link, a
 * role derived from RoleType, last login, department and location columns. GroupName is marked
 * export-only for Excel, while GroupId and SiteType carry no column attributes. Role gives an
 * empty string when RoleType is Unknown and the enum's description otherwise.
 */
using System;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    [TypeScript]
    public class GroupMembershipsTreeViewModel : BaseUserTreeViewModel, ISiteIconFormatter
    {
        
        [DrillColumnDefinition(LinkTargetTypeEnum.Blade, HeaderText = "Display Name", Position = 1, MinWidth = 200)]
        public override string Name { get; set; }

        /// <summary>
        /// Blanks the Unknown case only: RoleType Unknown gives "", and any other value gives its
        /// GetDescription text.
        /// </summary>
        [ColumnDefinition(Position = 4, MinWidth = 150)]
        public string Role => RoleType != UnifiedGroupMemberTypeEnum.Unknown ? RoleType.GetDescription() : "";

        public UnifiedGroupMemberTypeEnum RoleType { get; set; }

        /// <summary>
        /// Export-only for Excel, with Position -1, which is lower than every other Position in
        /// this class.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = -1)]
        public string GroupName { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// A plain int, so an unset GroupId reads as 0, not null.
        /// </summary>
        public int GroupId { get; set; }
        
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
    }
}
