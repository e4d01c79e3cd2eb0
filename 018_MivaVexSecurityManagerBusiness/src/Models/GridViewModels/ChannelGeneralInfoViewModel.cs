/*
 * Models general info for a channel row. An abstract base holds the fields common to all channels
 * and fixes EntityType to Channel, and two subclasses add standard-only or private-only fields and
 * pin Privacy to a constant. The creator's name and id are paired through nameof for a drill link,
 * and the creator fields are nullable so an unknown creator can stay empty.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using System;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript.TypeScript]
    public abstract class BaseChannelGeneralInfoViewModel : GridRowData
    {
        public override EntityTypeEnum EntityType => EntityTypeEnum.Channel;

        [ColumnDefinition(Position = -1)]
        public override string Name { get; set; }

        public int GroupDbId { get; set; }

        /// <summary>
        /// Virtual so each subclass can replace it; in the base it is an ordinary nullable
        /// auto-property.
        /// </summary>
        public virtual ChannelPrivacyEnum? Privacy { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? ConnectedSiteId { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? FolderDbId { get; set; }

        [TypeScript.TypeScriptIsNullable]
        [DrillToLinkedColumnDefinition(nameof(CreatedById), EntityTypeEnum.User, LinkTargetTypeEnum.DetailsView, HasIcon = false)]
        public string CreatedBy { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? CreatedById { get; set; }

        [TypeScript.TypeScriptIsNullable]
        [DateColumnDefinition()]
        public DateTime? CreatedOn { get; set; }
    }

    [TypeScript.TypeScript]
    public class StandardChannelGeneralInfoViewModel : BaseChannelGeneralInfoViewModel
    {
        /// <summary>
        /// Only the getter is overridden, so reads always return Public. A value assigned through
        /// the inherited setter is not returned by this property.
        /// </summary>
        public override ChannelPrivacyEnum? Privacy => ChannelPrivacyEnum.Public;

        public string ChannelObjectId { get; set; }

        [ColumnDefinition()]
        public string Description { get; set; }

        [EmailColumnDefinition()]
        public string Email { get; set; }

        public string WebUrl { get; set; }
    }

    [TypeScript.TypeScript]
    public class PrivateChannelGeneralInfoViewModel : BaseChannelGeneralInfoViewModel
    {
        public override ChannelPrivacyEnum? Privacy => ChannelPrivacyEnum.Private;

        /// <summary>
        /// The drill link reads its id from the nullable ConnectedSiteId in the base class.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(ConnectedSiteId), EntityTypeEnum.Site, LinkTargetTypeEnum.DetailsView, HasIcon = false)]
        public string ConnectedSiteName { get; set; }
    }
}
