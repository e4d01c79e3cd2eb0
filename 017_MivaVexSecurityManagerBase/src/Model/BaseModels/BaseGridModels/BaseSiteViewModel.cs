/*
 * Abstract grid row for a site, with its URL, site type and nullable deletion date.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels
{
    [TypeScript]
    public abstract class BaseSiteViewModel : GridRowData, ISiteIconFormatter
    {
        [ColumnDefinition(HeaderText = "URL", Position = 9, IsAvailableOnReport = false, MinWidth = 250)]
        public string Url { get; set; }

        /// <summary>
        /// This is a stored, settable value, not computed from Url, so whoever fills the row must
        /// set both. Url is the link target and stays off reports.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(Url), HeaderText = "URL", IsPrintable = false, Position = 9, MinWidth = 250)]
        public virtual string RelativeUrl { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        [TypeScriptIsNullable]
        public virtual DateTime? DeletedOn { get; set; }
    }
}
