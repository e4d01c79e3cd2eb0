/*
 * Row model for orphaned resources, one row per site showing its blocked admins and user count.
 * SiteType is stored as an enum and surfaced as a text column through GetDescription. The URL is
 * held twice: the raw Url has ExportPosition 1 and IsAvailableOnReport = false, while RelativeUrl,
 * derived through UrlUtilities.GetRelativeUrl, is the hidden, non-printable link column.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class OrphanedResourcesGridViewModel : GridRowData, ISiteIconFormatter
    {
        /// <summary>
        /// Blocked admins render as a list column at position 2 with a custom tooltip.
        /// </summary>
        [UsersListColumnDefinition(MinWidth = 200, Position = 2, HasIcon = false, IsListColumn = true, HasListCustomTooltip = true)]
        public List<UserBasicViewModel> BlockedAdmins { get; set; }

        [ColumnDefinition(MinWidth = 100)]
        public int Users { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        [ColumnDefinition(HeaderText = "Site Type", MinWidth = 200, IsVisibleByDefault = false)]
        public string SiteTypeLabel => SiteType.GetDescription();

        [ColumnDefinition(ExportPosition = 1, IsVisibleByDefault = false, HeaderText = "URL", IsAvailableOnReport = false)]
        public string Url { get; set; }
        [ExternalLinkColumnDefinition(nameof(Url), HeaderText = "URL", IsVisibleByDefault = false, IsPrintable = false, MinWidth = 200)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);
    }
}
