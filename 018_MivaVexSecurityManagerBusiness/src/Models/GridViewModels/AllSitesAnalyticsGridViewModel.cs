/*
 * Describes one row of an all-sites analytics grid. Each displayed property carries a column
 * attribute giving its header, position and width, while the companion fields (ids, trending
 * values, site type) feed those columns without a column of their own. Hits, visitors and size
 * each name their trending partner through nameof, so the pairing survives renames.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class AllSitesAnalyticsGridViewModel
    {
        public int DatabaseId { get; set; }
        public int TenantId { get; set; }

        [DrillToLinkedColumnDefinition(nameof(DatabaseId), EntityTypeEnum.Site, LinkTargetTypeEnum.Internal, HeaderText = "Site Name", Position = 1, HasIcon = true, MinWidth = 200)]
        public string Name { get; set; }

        [ColumnDefinition(Position = 2, IsAvailableOnReport = false, HeaderText = "URL")]
        public string Url { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Url and this derived relative form both claim position 2 under the header URL. Url is
        /// marked IsAvailableOnReport = false and this one IsPrintable = false, and the link target
        /// is named by nameof(Url).
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(Url), Position = 2, IsPrintable = false, HeaderText = "URL", MinWidth = 300)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [TrendingColumnDefinition(nameof(TotalHitsTrending), MinWidth = 150, Width = 150)]
        public int TotalHits { get; set; }
        public int TotalHitsTrending { get; set; }

        [TrendingColumnDefinition(nameof(VisitorsTrending), MinWidth = 150, Width = 150)]
        public int Visitors { get; set; }
        public int VisitorsTrending { get; set; }
        [MbDataSizeTrendingColumnDefinition(nameof(SizeTrending), MinWidth = 150, Width = 150)]
        public long Size { get; set; }
        public long SizeTrending { get; set; }

        [DateColumnDefinition(MinWidth = 170, Width = 170)]
        [TypeScriptIsNullable]
        public DateTime? LastContentModified { get; set; }
    }
}
