/*
 * Holds one row of the sites overview grid. Loading code fills the settable properties, and the
 * column attributes on each one set header, width, default visibility, printability and special
 * rendering such as byte sizes or drill links. Computed members are recalculated on every read.
 * ActivityType and LastActivity come from four hidden per-service activity values plus
 * KeepUntilDate. CanBeRestored comes from State, and PoliciesApplied projects the names out of
 * PolicyInfo. Many members are virtual, so a subclass can override them. JsonIgnore and the
 * TypeScript attributes decide what is serialized and what appears in the generated client type.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Resources;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Utilities.Attributes.ObjectValidationAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class SiteOverviewGridViewModel : BaseSiteViewModel
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.NewPage, MinWidth = 200)]
        public override string Name { get; set; }

        /// <summary>
        /// Shown under the header "Primary Admin". The property name and the column header differ,
        /// so search by header when tracing a report column.
        /// </summary>
        [ColumnDefinition(HeaderText = "Primary Admin", MinWidth = 200)]
        public virtual string SiteOwnerName { get; set; }

        /// <summary>
        /// The drill link reads ArchivedByPrincipalId as a Principal id. When that id is null there
        /// is no link target.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(ArchivedByPrincipalId), EntityTypeEnum.Principal, LinkTargetTypeEnum.NewPage, MinWidth = 200, HasIcon = false, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public virtual string ArchivedBy { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public virtual DateTime? ArchivedOn { get; set; }

        [DrillToLinkedColumnDefinition(nameof(DeletedByPrincipalId), EntityTypeEnum.Principal, LinkTargetTypeEnum.NewPage, MinWidth = 200, HasIcon = false, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public virtual string DeletedBy { get; set; }

        /// <summary>
        /// Overrides the base DeletedOn in order to attach the date column settings. It stays
        /// nullable for sites that have not been deleted.
        /// </summary>
        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public override DateTime? DeletedOn { get; set; }

        /// <summary>
        /// True only when State is PendingDeletion. The 93-day window appears in the tooltip only;
        /// this property does not compare dates.
        /// </summary>
        [BoolColumnDefinition(MinWidth = 180, HeaderText = "Can be Restored", IsVisibleByDefault = false, Tooltip = "Restore sites for up to 93 days after the deletion.")]
        public virtual bool CanBeRestored => State == SiteStateEnum.PendingDeletion;

        [ColumnDefinition(Width = 190, MinWidth = 190, IsVisibleByDefault = false)]
        public string Template { get; set; }

        [DateColumnDefinition(MinWidth = 170)]
        [TypeScriptIsNullable]
        public virtual DateTime? LastModified { get; set; }
        
        /// <summary>
        /// The byte-size column type formats the raw double. This column shows by default, while
        /// the limit and warning-level columns are hidden until chosen.
        /// </summary>
        [ByteSizeColumnDefinition(MinWidth = 120, Width = 120)]
        [TypeScriptIsNullable]
        public virtual double? StorageUsed { get; set; }

        [ByteSizeColumnDefinition(MinWidth = 120, Width = 120, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public double? StorageLimit { get; set; }

        [ByteSizeColumnDefinition(MinWidth = 120, Width = 170, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public double? StorageWarningLevel { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? CreatedOn { get; set; }

        /// <summary>
        /// A plain flag set by the loader. GroupDatabaseId, further down, holds the id of the
        /// linked group.
        /// </summary>
        [BoolColumnDefinition(HeaderText = "Microsoft 365 Group", IsVisibleByDefault = false, MinWidth = 150)]
        public bool IsGroupConnected { get; set; }

        /// <summary>
        /// Text column for the sharing setting. The enum form of the same setting sits in
        /// ExternalSharingCapability, which has no column.
        /// </summary>
        [ColumnDefinition(HeaderText = "Sharing Settings", MinWidth = 230, Width = 230)]
        public virtual string ExternalSharingState { get; set; }
        
        /// <summary>
        /// Nullable. EmptyValueText gives "N/A" as the text for a cell with no value, so null and
        /// zero display differently.
        /// </summary>
        [ColumnDefinition(IsVisibleByDefault = false, MinWidth = 170, Width = 170, EmptyValueText = "N/A")]
        [TypeScriptIsNullable]
        public int? ExternalUsers { get; set; }
        
        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 70)]
        [TypeScriptIsNullable]
        public bool? IsHubSite { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false, MinWidth = 230, Width = 230)]
        [TypeScriptIsNullable]
        public string HubTitle { get; set; }

        /// <summary>
        /// Enum companion to ExternalSharingState. It has no column attribute and is marked
        /// nullable for the TypeScript type.
        /// </summary>
        [TypeScriptIsNullable]
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }

        /// <summary>
        /// Used for activities on SharePoint.
        /// </summary>
        [JsonIgnore]
        [TypeScriptGenerationAttribute.TypeScriptIgnore]
        public ActivityDateTime SharePointLastActivity { get; set; }

        /// <summary>
        /// Used for activities on Exchange.
        /// </summary>
        [JsonIgnore]
        [TypeScriptGenerationAttribute.TypeScriptIgnore]
        public ActivityDateTime ExchangeLastActivity { get; set; }

        /// <summary>
        /// Used for activities on Yammer.
        /// </summary>
        [JsonIgnore]
        [TypeScriptGenerationAttribute.TypeScriptIgnore]
        public ActivityDateTime YammerLastActivity { get; set; }

        /// <summary>
        /// Used for activities on Teams.
        /// </summary>
        [JsonIgnore]
        [TypeScriptGenerationAttribute.TypeScriptIgnore]
        public ActivityDateTime TeamsLastActivity { get; set; }

        /// <summary>
        /// Same computation as the groups grid: the four IsActive flags go through BoolUtils.Any
        /// and then, with KeepUntilDate, into ActivityUtils.GetActivityTypeEnumValue. Here the
        /// column is hidden by default.
        /// </summary>
        [ActivityColumnDefinition(HeaderText = "Activity",
                                  Tooltip = "Activity is based on usage of SharePoint, Exchange, Teams and Yammer in the last {0} days.",
                                  Width = 105, MinWidth = 105, IncludeKeptActivityInColumnFilter = true, IsVisibleByDefault = false)]
        public ActivityTypeEnum ActivityType
            => ActivityUtils.GetActivityTypeEnumValue(BoolUtils.Any(new[] { SharePointLastActivity.IsActive,
                                                              ExchangeLastActivity.IsActive,
                                                              YammerLastActivity.IsActive,
                                                              TeamsLastActivity.IsActive,
                                                            }),
                                                      KeepUntilDate);

        /// <summary>
        /// Built by DateTimeUtils.MaxOrNull from the four per-service values. It is marked nullable
        /// for the client.
        /// </summary>
        [DateColumnDefinition(HeaderText = "Last Activity Date", MinWidth = 170, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public DateTime? LastActivity => DateTimeUtils.MaxOrNull(SharePointLastActivity, ExchangeLastActivity, YammerLastActivity, TeamsLastActivity);
        
        /// <summary>
        /// Nullable. A site with no linked group keeps this null.
        /// </summary>
        [TypeScriptIsNullable]
        public int? GroupDatabaseId { get; set; }
        
        /// <summary>
        /// The only input to CanBeRestored.
        /// </summary>
        public SiteStateEnum State { get; set; }

        /// <summary>
        /// Not available on reports, but printable in Word and Excel.
        /// </summary>
        [ColumnDefinition(IsAvailableOnReport = false, HeaderText = "Kept By", PrintableFormatType = ExportFormatTypeEnum.WordAndExcel)]
        [TypeScriptIsNullable]
        public string KeptByDisplayName { get; set; }

        /// <summary>
        /// Also feeds ActivityType. Setting or clearing it can change a site's activity value.
        /// </summary>
        [DateColumnDefinition(IsAvailableOnReport = false, HeaderText = "Kept Until", PrintableFormatType = ExportFormatTypeEnum.WordAndExcel)]
        [TypeScriptIsNullable]
        public DateTime? KeepUntilDate { get; set; }

        /// <summary>
        /// Id behind the DeletedBy drill link.
        /// </summary>
        [TypeScriptIsNullable]
        public int? DeletedByPrincipalId { get; set; }

        [TypeScriptIsNullable]
        public int? ArchivedByPrincipalId { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false, MinWidth = 100, Width = 100)]
        public virtual string Privacy { get; set; }

        /// <summary>
        /// Source list for PoliciesApplied. It has no column of its own.
        /// </summary>
        public List<PolicyInfo> PolicyInfo { get; set; }

        /// <summary>
        /// Select is lazy, so each enumeration reflects the current PolicyInfo contents. PolicyInfo
        /// must not be null when this is read, because Select throws ArgumentNullException on a
        /// null source. For example, two policies named A and B yield A, B.
        /// </summary>
        [ApplyPolicyOnSiteColumnDefinition(IsVisibleByDefault = false, MinWidth = 230, Width = 230)]
        public virtual IEnumerable<string> PoliciesApplied => PolicyInfo.Select(x => x.Name);
    }
}
