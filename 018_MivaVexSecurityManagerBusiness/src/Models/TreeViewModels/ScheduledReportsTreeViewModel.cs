/*
 * Row model for the scheduled reports (subscriptions) grid. Each row names a subscription and
 * carries its report, last run, recurrence, delivery method, recipients, library location and
 * creator. EntityType is fixed, and Actions is worked out on each read by ActionsHelper from this
 * row and the Subscriptions_Report type. LibraryRelativeUrl is derived from LibraryURL, so callers
 * set only the full URL. Column positions 1, 2, 3 and 150 order Name, Report, Created By and URL.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class ScheduledReportsTreeViewModel : FlatTreeListData, IUserIconFormatter
    {
        public Int32 SubscriptionId { get; set; }

        /// <summary>
        /// The column attribute puts the subscription name first, at 400 width with a 350 minimum.
        /// </summary>
        [IconOnlyColumnDefinition(HeaderText = "Subscription", MinWidth = 350, Position = 1, Width = 400)]
        public override String Name { get; set; }

        /// <summary>
        /// Always SCHEDULEDREPORT; the override has no setter, so rows cannot carry another entity
        /// type.
        /// </summary>
        public override EntityTypeEnum EntityType => EntityTypeEnum.SCHEDULEDREPORT;

        [ColumnDefinition(HeaderText = "Report", MinWidth = 150, Position = 2, Width = 170)]
        public string ReportName { get; set; }

        [TypeScriptIsNullable]
        public int? ReportId { get; set; }

        /// <summary>
        /// Nullable, so a subscription that has never run shows no date.
        /// </summary>
        [SubscriptionLastRunColumnDefinition(MinWidth = 170, HeaderText = "Last Run", Width = 170)]
        [TypeScriptIsNullable]
        public DateTime? LastRunOn { get; set; }

        /// <summary>
        /// Kept apart from LastRunOn; LastRunFailReason holds the text and may be null.
        /// </summary>
        public bool LastRunFailed { get; set; }

        [TypeScriptIsNullable]
        public string LastRunFailReason { get; set; }

        [SubscriptionRecurrenceColumnDefinition(Width = 150)]
        public String Recurrence { get; set; }

        public bool IsEnabled { get; set; }

        [ColumnDefinition(Width = 150)]
        public String DeliveryMethod { get; set; }

        /// <summary>
        /// Recipients list column with its own tooltip text.
        /// </summary>
        [EmailColumnDefinition(HasListCustomTooltip = true, MinWidth = 200, Tooltip = "Recipient e-mail")]
        public string Recipients { get; set; }

        /// <summary>
        /// Computed by UrlUtilities.GetRelativeUrl from LibraryURL on each read; the column shows
        /// this text, links to LibraryURL and is hidden by default.
        /// </summary>
        [ExternalLinkColumnDefinition("LibraryURL", HeaderText = "URL", IsPrintable = false, IsVisibleByDefault = false, MinWidth = 400, Position = 150)]
        public string LibraryRelativeUrl => UrlUtilities.GetRelativeUrl(LibraryURL);

        public string LibraryURL { get; set; }

        public SubscriptionsReportNodeTypeEnum NodeTypeEnum { get; set; }
        /// <summary>
        /// Built anew on every read by passing this whole row to ActionsHelper, so any state the
        /// helper checks must be set before the list is read.
        /// </summary>
        public override List<string> Actions => ActionsHelper.GetActions(this, ReportTypeEnum.Subscriptions_Report);

        public bool IsSubscription { get; set; }

        public bool IsSubscriptionPaused { get; set; }

        public string AppPath { get; set; }

        public bool IsCurrentUserOwner { get; set; }

        public int CreatedByUserId { get; set; }

        /// <summary>
        /// Drill column that links through CreatedByUserId to a USER entity with an icon; virtual,
        /// so subclasses may supply the name.
        /// </summary>
        [DrillToLinkedColumnDefinition("CreatedByUserId", EntityTypeEnum.USER, LinkTargetTypeEnum.User, MinWidth = 100, Width = 150, Position = 3, HasIcon = true, HeaderText = "Created By", IsVisibleByDefault = false)]
        public virtual string CreatedByUserDisplayName { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
