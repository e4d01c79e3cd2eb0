/*
 * Describes one security group as a row in a user-access tree. It extends the principal row model,
 * sets the principal type to Group in the constructor, defaults the entity type to SecurityGroup,
 * and adds a display column derived from the group type.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Generators;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels {
    [TypeScript]
    public class GroupAccessGroupsView: UserAccessPrincipalViewModel, ISecurityGroupTypeFormatter {
        /// <summary>
        /// This defaults to SecurityGroup but stays settable, so a caller can overwrite it after
        /// construction.
        /// </summary>
        public override EntityTypeEnum EntityType { get; set; } = EntityTypeEnum.SecurityGroup;
        public GroupAccessGroupsView() {
            this.PrincipalType = PrincipalTypeEnum.Group;
        }
        [ColumnDefinition(Position = 5, MinWidth = 200, Width = 200)]
        public virtual string GivenThrough { get; set; }

        [IconOnlyColumnDefinition(Position = 1, MinWidth = 220)]
        public override string Name { get => base.Name; set => base.Name = value; }

        [ColumnDefinition(HeaderText = "Group Type", Position = 2, MinWidth = 200, Width = 200)]
        public string GroupTypeDisplayName => GroupType.GetDescription();

        public SecurityGroupTypeEnum GroupType { get; set; }
    }
}
