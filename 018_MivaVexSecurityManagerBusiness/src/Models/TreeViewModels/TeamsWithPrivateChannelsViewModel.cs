/*
 * Row model for the teams with private channels tree, covering teams, channels and members. Role
 * is derived from the nullable IsOwner, and the channel privacy, link, site and user icon
 * formatter contracts use the privacy, principal and site fields. GroupName and ChannelName appear
 * only in CSV export, where the tree nesting is not available. IAuditRowInfoData is met by the two
 * audit fields at the end.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Enums.Audit;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    public class TeamsWithPrivateChannelsViewModel : TreeListData,
        IUserIconFormatter,
        IChannelPrivacyFormatter,
        IChannelLinkFormatter,
        ISiteIconFormatter,
        IAuditRowInfoData
    {
        /// <summary>
        /// Returns null when IsOwner has no value, "Member" when false and "Owner" when true; for
        /// example a channel row with IsOwner unset shows an empty cell.
        /// </summary>
        [ColumnDefinition]
        public string Role
        {
            get
            {
                if (!IsOwner.HasValue)
                    return null;
                else if (!IsOwner.Value)
                    return "Member";
                else
                    return "Owner";
            }
        }

        [EmailColumnDefinition(IsVisibleByDefault = false)]
        public String Email { get; set; }

        /// <summary>
        /// Hidden by default and not printable.
        /// </summary>
        [ExternalLinkColumnDefinition(IsVisibleByDefault = false, IsPrintable = false)]
        public String Url { get; set; }

        /// <summary>
        /// Settable here, unlike models that pin one entity type, because this tree mixes several
        /// entity kinds.
        /// </summary>
        public override EntityTypeEnum EntityType { get; set; }

        /// <summary>
        /// Site Type.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Channel's privacy
        /// </summary>
        public ChannelPrivacyEnum? ChannelPrivacy { get; set; }

        /// <summary>
        /// Principal type.
        /// </summary>
        public PrincipalTypeEnum PrincipalType { get; set; }

        [BoolColumnDefinition(IsVisibleByDefault = false)]
        public Boolean IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public Boolean? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public Boolean? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Is Channel's owner.
        /// </summary>
        public Boolean? IsOwner { get; set; }

        /// <summary>
        /// Group's ID in the database (used for link).
        /// </summary>
        public int? GroupDbId { get; set; }

        /// <summary>
        /// CSV-only column at position -1; the attribute stands before the doc comment and still
        /// applies to the property.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Csv, Position = -1)]
        /// <summary>
        /// Group's name.
        /// </summary>
        public string GroupName { get; set; }

        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Csv, Position = -1)]
        /// <summary>
        /// Channel's name
        /// </summary>
        public string ChannelName { get; set; }

        public AuditInfoEnum AuditInfoType { get; set; }
        /// <summary>
        /// No initializer, so it is null until assigned.
        /// </summary>
        public List<string> AuditItem { get; set; }
    }
}
