/*
 * Row model for the permissions review reviewers grid, covering sites, groups and users with their
 * role, reviewing status, policy and sharing settings. ReviewingStatus and SharingSettings are
 * read-only texts built from the Reviewing and SharingCapability enums through GetDescription.
 * Callers set only the enums, and the grid shows their descriptions. Column attributes fix minimum
 * widths and how the URL column links.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class PermissionsReviewReviewersTreeViewModel : FlatTreeListData, ISiteIconFormatter, IUserIconFormatter
    {
        /// <summary>
        /// LinkTargetTypeEnum.None gives the drill column no link target here.
        /// </summary>
        [DrillColumnDefinition(LinkTargetTypeEnum.None, MinWidth = 250)]
        public override string Name { get; set; }

        public override EntityTypeEnum EntityType { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Displays this text and links to the value of the Url property, named in the attribute;
        /// not printable.
        /// </summary>
        [ExternalLinkColumnDefinition("Url", HeaderText = "URL", IsPrintable = false, MinWidth = 220)]
        public string RelativeUrl { get; set; }

        public ExternalSharingCapabilityEnum? SharingCapability { get; set; }

        [ColumnDefinition(MinWidth = 100)]
        public string Role { get; set; }

        /// <summary>
        /// Re-evaluated on each read from Reviewing, so changing Reviewing changes the shown status
        /// at once.
        /// </summary>
        [ReviewingStatusColumnDefinition(MinWidth = 140)]
        public string ReviewingStatus => Reviewing.GetDescription();
        public ReviewingStatusEnum Reviewing { get; set; }

        /// <summary>
        /// Nullable, so "no count" stays distinct from zero; HasActiveReviewers is set on its own
        /// and is not computed from this.
        /// </summary>
        [ActiveReviewersColumnDefinition(MinWidth = 140)][TypeScriptIsNullable]
        public int? ActiveReviewers { get; set; }

        [ColumnDefinition(MinWidth = 200)]
        public string PolicyApplied { get; set; }

        /// <summary>
        /// Empty string when SharingCapability is null, otherwise the enum's description.
        /// </summary>
        [ColumnDefinition(MinWidth = 230)]
        public string SharingSettings => !SharingCapability.HasValue
            ? string.Empty
            : SharingCapability.GetDescription();

        /// <summary>
        /// Site Type.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Ignored both by Newtonsoft serialization and by the TypeScript attribute, so it stays
        /// server-side only.
        /// </summary>
        [TypeScriptIgnore][JsonIgnore]
        public int? GroupId { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        public int ParentId { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<int> SiteIds { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        public bool HasActiveReviewers { get; set; }

    }
}
