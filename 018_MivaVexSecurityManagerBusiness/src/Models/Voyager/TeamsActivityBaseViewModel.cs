/*
 * Base grid row for Teams activity, adding columns for message and active-user counts. The team
 * and channel activity rows derive from it.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsActivityBaseViewModel : GridRowData
    {
        [ColumnDefinition]
        public int Messages { get; set; }
        [ColumnDefinition(HeaderText = "Active Users")]
        public int ActiveUsers { get; set; }
    }
}
