/*
 * Row model for security groups that presents each group as a principal with fixed traits: type
 * SecurityGroup, not external, sign-in enabled, not deleted and no artificial group type. These
 * properties are get-only, so outside callers cannot change them. The Group Type column text comes
 * from GroupType.GetDescription, and EntityType defaults to User but stays settable.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    public class SecurityGroupGridViewModel : GridRowData, IUserIconFormatter, ISecurityGroupTypeFormatter
    {
        /// <summary>
        /// The visible name column is this icon-only DisplayName headed Name; the overridden Name
        /// property has no column attribute.
        /// </summary>
        [IconOnlyColumnDefinition(HeaderText = "Name", MinWidth = 220)]
        public string DisplayName { get; set; }

        public override string Name { get; set; }

        public int PrincipalID { get; set; }

        public PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.SecurityGroup;

        public bool IsExternalUser => false;

        public bool? SignInEnabled => true;

        public bool? IsDeleted => false;

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; } = null;

        [ColumnDefinition(HeaderText = "Group Type", MinWidth = 220)]
        public string GroupTypeDisplayName { get => GroupType.GetDescription(); }
        public SecurityGroupTypeEnum GroupType { get; set; }

        public override EntityTypeEnum EntityType { get; set; } = EntityTypeEnum.User;
    }
}
