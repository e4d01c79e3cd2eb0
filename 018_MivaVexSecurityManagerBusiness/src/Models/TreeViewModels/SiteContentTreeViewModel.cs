/*
 * Defines the row models for the site-content tree and its variants, each built on
 * BaseSpObjectTreeNode and marked with [TypeScript]. The column attributes on each property set
 * its header, position, width and visibility. SiteContentTreeViewModel derives ObjectType and
 * RelativeUrl from stored values, so they have no setters. SiteContentExtendedTreeViewModel adds a
 * GUID and traffic counts. UniquePermissionsTreeViewModel adds audit data and a site name that is
 * kept out of JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class SiteContentTreeViewModel : BaseSpObjectTreeNode
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.BlankPage, MinWidth = 200)]
        public override string Name { get; set; }
        /// <summary>
        /// Computed on every read from IsRootWeb, SharePointObjectType and ListTemplateType, so it
        /// always matches those inherited values.
        /// </summary>
        [ColumnChooserColumnDefinition(IsPrintable = true, Position = 2)]
        public string ObjectType => SharePointObjectUtilities.GetObjectTypeDescription(IsRootWeb,
            SharePointObjectType, ListTemplateType);

        [ColumnDefinition(Position = 3, HeaderText = "URL", IsAvailableOnReport = false)]
        public override string Url { get; set; }

        /// <summary>
        /// The "Url" argument names the property by string, so renaming Url would break this link.
        /// Url has IsAvailableOnReport = false, which leaves this derived column as the visible
        /// "URL" column at position 3.
        /// </summary>
        [ExternalLinkColumnDefinition("Url",
            IsPrintable = false, HeaderText = "URL", Position = 3, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [TypeScriptIsNullable]
        [DateColumnDefinition(Position = 10, Width = 180, MinWidth = 180)]
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Unlike LastModified, CreatedOn is a non-nullable DateTime, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        [TypeScriptIsNullable]
        [DateColumnDefinition(Position = 11, Width = 180, MinWidth = 180)]
        public DateTime CreatedOn { get; set; }

        [BoolColumnDefinition(HeaderText = "Unique Permissions", IsVisibleByDefault = false)]
        public override bool IsUnique { get; set; }
    }

    /// <summary>
    /// Adds the object's GUID, which is hidden from reports, and two integer counts shown at
    /// positions 4 and 5.
    /// </summary>
    [TypeScript]
    public class SiteContentExtendedTreeViewModel : SiteContentTreeViewModel
    {
        [ColumnDefinition(IsAvailableOnReport = false)]
        public Guid SPGuid { get; set; }

        [ColumnDefinition(Position = 4, HeaderText = "Hits", MinWidth = 50)]
        public int Hits { get; set; }

        [ColumnDefinition(Position = 5, HeaderText = "Unique Visitors", MinWidth = 110)]
        public int UniqueVisitors { get; set; }
    }

    [TypeScript]
    public class UniquePermissionsTreeViewModel : SiteContentTreeViewModel, IAuditRowInfoData
    {
        public bool ShouldItemBeTransparent { get; set; }

        /// <summary>
        /// JsonIgnore keeps SiteName out of Newtonsoft JSON output, so it reaches only the
        /// printable export column.
        /// </summary>
        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = 5)]
        public string SiteName { get; set; }
        
        public AuditInfoEnum AuditInfoType { get; set; }
        /// <summary>
        /// The list starts empty, so a newly built row can be appended to without a null check.
        /// </summary>
        public List<string> AuditItem { get; set; } = new List<string>();
    }
}
