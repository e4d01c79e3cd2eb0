/*
 * Holds one grid row for a Teams channel, with the entity type fixed to TeamsChannel. Two columns
 * are computed on read: Privacy is a display string taken from the nullable ChannelPrivacy enum,
 * and RelativeUrl is a shortened form of WebUrl. GroupDbId points to the owning team or group, and
 * the audit members carry audit details with no column attribute.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Utilities.Attributes.ObjectValidationAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    /// <summary>
    /// Teams channel information.
    /// This model represents a customized GridRowData for teams private and public channels
    /// </summary>
    [TypeScriptGenerationAttribute.TypeScript]
    public class TeamChannelGridViewModel : GridRowData, IChannelPrivacyFormatter, IChannelLinkFormatter, IAuditRowInfoData
    {
        /// <summary>
        /// Fixed for every instance, so links and icons built from EntityType always treat the row
        /// as a Teams channel.
        /// </summary>
        public override EntityTypeEnum EntityType => EntityTypeEnum.TeamsChannel;

        [DrillColumnDefinition(LinkTargetTypeEnum.NewPage, HeaderText = "Display Name", MinWidth = 200, HasIcon = true)]
        public override string Name { get; set; }

        /// <summary>
        /// Privacy of the channel
        /// </summary>
        [ColumnDefinition]
        public string Privacy => ChannelPrivacy?.GetDescription() ?? string.Empty;

        /// <summary>
        /// Type of the channel
        /// </summary>
        [TypeScriptIsNullable]
        public ChannelPrivacyEnum? ChannelPrivacy { get; set; }

        /// <summary>
        /// Hidden by default. It is marked nullable because a channel may have no description.
        /// </summary>
        [TypeScriptIsNullable]
        [ColumnDefinition(IsVisibleByDefault = false, MinWidth = 200)]
        public string Description { get; set; }

        /// <summary>
        /// WebUrl of the channel
        /// </summary>
        [ColumnDefinition(IsAvailableOnReport = false, HeaderText = "URL")]
        public string WebUrl { get; set; }

        /// <summary>
        /// The visible link column. It shows the relative form of WebUrl and links to the full
        /// WebUrl through linkedPropertyName. It is not printable, while WebUrl itself is kept off
        /// reports.
        /// </summary>
        [ExternalLinkColumnDefinition(linkedPropertyName: nameof(WebUrl), IsPrintable = false, MinWidth = 200, HeaderText = "URL", IsVisibleByDefault = false)]
        public string RelativeUrl => Base.Utilities.UrlUtilities.GetRelativeUrl(WebUrl);

        /// <summary>
        /// Hidden by default and marked nullable for the client type.
        /// </summary>
        [TypeScriptIsNullable]
        [EmailColumnDefinition(IsVisibleByDefault = false, MinWidth = 200)]
        public string Email { get; set; }

        /// <summary>
        /// Database ID for the Team / Group
        /// </summary>
        public int? GroupDbId { get; set; }

        /// <summary>
        /// Carries no column attribute. AuditItem beside it holds the accompanying strings.
        /// </summary>
        public AuditInfoEnum AuditInfoType { get; set; }

        public List<string> AuditItem { get; set; }
    }
}
