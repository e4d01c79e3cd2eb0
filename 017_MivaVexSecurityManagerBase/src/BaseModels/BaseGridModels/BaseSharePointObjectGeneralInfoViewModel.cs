/*
 * Abstract grid row with general data about a SharePoint object. Its attributes decide which
 * properties become grid or report columns and which are nullable in the generated TypeScript
 * model. Name is overridden with ExcludedColumnDefinition, which removes the drill column that
 * GridRowData puts on Name.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseGridModels
{
    [TypeScript]
    public abstract class BaseSharePointObjectGeneralInfoViewModel : GridRowData
    {
        [ExcludedColumnDefinition]
        public override string Name { get; set; }

        [TypeScriptIsNullable]
        [DateColumnDefinition(Position = 7)]
        public DateTime? CreatedOn { get; set; }

        [ColumnDefinition(HeaderText = "URL", IsAvailableOnReport = false)]
        public string Url { get; set; }

        /// <summary>
        /// Computed from Url on every read, so it always follows Url. This is the clickable URL
        /// column and links to Url, while Url itself stays off reports.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(Url), IsPrintable = false, HeaderText = "URL")]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        public bool IsRootWeb { get; set; }

        public bool HasUniqueRoleAssignments { get; set; }

        public string UrlToParentWithUniqueRoleAssignments { get; set; }

        [TypeScriptIsNullable]
        [DateColumnDefinition]
        public DateTime? LastModified { get; set; }

        public SiteStateEnum State { get; set; }
    }
}
