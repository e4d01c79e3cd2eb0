/*
 * Holds one row of the groups overview grid. Loading code fills the settable properties, and the
 * column attributes on each one set its header, width, position, default visibility and whether it
 * can be printed or exported. Several columns are computed each time they are read. ActivityType
 * and LastActivity come from the four hidden per-service activity values, with KeepUntilDate also
 * feeding ActivityType. CanBeRestored comes from State, IsTeam from SiteType, and
 * ConnectedSiteRelativeUrl from ConnectedSite. The TypeScript attributes decide which members
 * appear in the generated client type and which are marked nullable.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels;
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

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class GroupOverviewGridViewModel : BaseGroupViewModel, ISiteIconFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.NewPage, MinWidth = 220)]
        public override string Name { get; set; }

        [EmailColumnDefinition(MinWidth = 300, Position = 2)]
        public string Email { get; set; }

        [ColumnDefinition(Position = 4, MinWidth = 100, Width = 100)]
        public string Privacy { get; set; }

        /// <summary>
        /// Export-only half of a pair: this column and ConnectedSiteRelativeUrl share the header
        /// "Connected Site" and Position 3. Exports show the full ConnectedSite value from this
        /// column. The grid shows the shortened link from the other column, which is marked not
        /// printable.
        /// </summary>
        [ExportOnlyColumnDefinition(HasIcon = false, IsVisibleByDefault = false, HeaderText = "Connected Site", Position = 3)]
        public string ConnectedSite { get; set; }

        /// <summary>
        /// Recomputed from ConnectedSite on every read, so only ConnectedSite needs to be set. The
        /// drill link uses ConnectedSiteDatabaseId as the Site id, so that id must match the site
        /// named in ConnectedSite.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(ConnectedSiteDatabaseId), EntityTypeEnum.Site, LinkTargetTypeEnum.NewPage, 
            HasIcon = false, IsPrintable = false, IsVisibleByDefault = false, HeaderText = "Connected Site", MinWidth = 250, Position = 3)]
        public string ConnectedSiteRelativeUrl => UrlUtilities.GetRelativeUrl(ConnectedSite);

        /// <summary>
        /// Positions run from Email at 2 to CreatedOn at 8. The hidden export column and the grid
        /// link both take 3, and Privacy takes 4. A new positioned column must fit into this
        /// sequence.
        /// </summary>
        [ColumnDefinition(HeaderText = "Members", MinWidth = 110, Position = 5, Width = 110)]
        public int? NumberOfUsers { get; set; }

        [ColumnDefinition(HeaderText = "Owners", MinWidth = 110, Position = 6, Width = 110)]
        public int? NumberOfOwners { get; set; }

        [ColumnDefinition(HeaderText = "Guests", MinWidth = 110, Position = 7, Width = 110)]
        public int? NumberOfGuests { get; set; }
        
        /// <summary>
        /// Unlike the deletion and archive dates, this is a non-nullable DateTime. An unset value
        /// is DateTime.MinValue rather than null.
        /// </summary>
        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170, Position = 8)]
        public DateTime CreatedOn { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false, Width = 150, MinWidth = 150)]
        [TypeScriptIsNullable]
        public int? PrivateChannels { get; set; }

        [ColumnDefinition(IsVisibleByDefault = false, Width = 150, MinWidth = 150)]
        [TypeScriptIsNullable]
        public int? StandardChannels { get; set; }

        /// <summary>
        /// Carries no column attribute. It only provides the Site id for the
        /// ConnectedSiteRelativeUrl drill link.
        /// </summary>
        public int ConnectedSiteDatabaseId { get; set; }

        /// <summary>
        /// The drill link reads DeletedByPrincipalId as a Principal id. That id is nullable, so a
        /// row with no deleter has both values empty.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(DeletedByPrincipalId), EntityTypeEnum.Principal, LinkTargetTypeEnum.NewPage, MinWidth = 200, HasIcon = false, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public string DeletedBy { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? DeletedOn { get; set; }

        [DrillToLinkedColumnDefinition(nameof(ArchivedByPrincipalId), EntityTypeEnum.Principal, LinkTargetTypeEnum.NewPage, MinWidth = 200, HasIcon = false, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public string ArchivedBy { get; set; }

        [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? ArchivedOn { get; set; }
        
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
        /// Computed on read. The IsActive flags of the four per-service values go through
        /// BoolUtils.Any, and that result goes to ActivityUtils.GetActivityTypeEnumValue together
        /// with KeepUntilDate. IncludeKeptActivityInColumnFilter ties the kept date to this
        /// column's filter. The tooltip's {0} stands for the day window.
        /// </summary>
        [ActivityColumnDefinition(HeaderText = "Activity",
                                  Tooltip = "Activity is based on usage of SharePoint, Exchange, Teams and Yammer in the last {0} days.",
                                  Width = 105, MinWidth = 105, IncludeKeptActivityInColumnFilter = true)]
        public ActivityTypeEnum ActivityType
            => ActivityUtils.GetActivityTypeEnumValue(BoolUtils.Any(new[] { SharePointLastActivity.IsActive,
                                                              ExchangeLastActivity.IsActive,
                                                              YammerLastActivity.IsActive,
                                                              TeamsLastActivity.IsActive,
                                                            }),
                                                      KeepUntilDate);
        /// <summary>
        /// Built by DateTimeUtils.MaxOrNull from the same four values as ActivityType. The two
        /// columns therefore stay consistent when those four values are set together. The
        /// TypeScript attribute marks the result nullable.
        /// </summary>
        [DateColumnDefinition(HeaderText = "Last Activity Date", MinWidth = 170, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public DateTime? LastActivity => DateTimeUtils.MaxOrNull(SharePointLastActivity, ExchangeLastActivity, YammerLastActivity, TeamsLastActivity);

        /// <summary>
        /// Derived from SiteType through the IsTeam extension, so setting SiteType is enough. It is
        /// left out of the generated TypeScript type but stays a report column, printable in Word
        /// and Excel.
        /// </summary>
        [TypeScriptIgnore]
        [BoolColumnDefinition(IsVisibleByDefault = false, Width = 120, HeaderText = "Is Team", PrintableFormatType = ExportFormatTypeEnum.WordAndExcel)]
        public bool IsTeam => SiteType.IsTeam();

        public SiteTypeEnum SiteType { get; set; }
        
        public SiteStateEnum State { get; set; }

        /// <summary>
        /// True only when State is PendingDeletion. The 30-day limit appears in the tooltip alone;
        /// this property does not look at DeletedOn.
        /// </summary>
        [BoolColumnDefinition(MinWidth = 180, HeaderText = "Can be Restored", IsVisibleByDefault = false, Tooltip = "Restore groups for up to 30 days after the deletion.")]
        public bool CanBeRestored => State == SiteStateEnum.PendingDeletion;

        /// <summary>
        /// IsAvailableOnReport is false, but PrintableFormatType still allows it in Word and Excel
        /// output. It is filled alongside KeepUntilDate.
        /// </summary>
        [ColumnDefinition(IsAvailableOnReport = false, HeaderText = "Kept By", PrintableFormatType = ExportFormatTypeEnum.WordAndExcel)]
        [TypeScriptIsNullable]
        public string KeptByDisplayName { get; set; }

        /// <summary>
        /// Besides being its own column, this date is the second input to ActivityType. Changing it
        /// can change the activity value shown for the group.
        /// </summary>
        [DateColumnDefinition(IsAvailableOnReport = false, HeaderText = "Kept Until", PrintableFormatType = ExportFormatTypeEnum.WordAndExcel)]
        [TypeScriptIsNullable]
        public DateTime? KeepUntilDate { get; set; }

        /// <summary>
        /// Id behind the DeletedBy drill link. It stays null when no principal is recorded.
        /// </summary>
        [TypeScriptIsNullable]
        public int? DeletedByPrincipalId { get; set; }

        /// <summary>
        /// Id behind the ArchivedBy drill link.
        /// </summary>
        [TypeScriptIsNullable]
        public int? ArchivedByPrincipalId { get; set; }
    }
}
