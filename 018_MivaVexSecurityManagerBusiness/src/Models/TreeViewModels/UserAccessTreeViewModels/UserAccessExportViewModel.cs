/*
 * Extends the user-access row with two columns that are used only in printable exports: the user's
 * display name, and a plain-string details value for spreadsheet output.
 */
using MivaVex.SecurityManager.Business.Utilities;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    public class UserAccessExportViewModel : UserAccessSharePointObjectViewModel
    {
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = -10, HeaderText = "Name")]
        public string UserDisplayName { get; set; }

        /// <summary>
        /// A settable string, separate from the inherited DetailsText, that holds the details value
        /// for export. JsonIgnore keeps it out of the serialized row.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = 10, HeaderText = "Details")]
        [JsonIgnore]
        public string DetailsXLSX { get; set; }
    }
}
