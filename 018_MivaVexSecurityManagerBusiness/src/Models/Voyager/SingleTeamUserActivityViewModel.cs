/*
 * Extends the base user row with one extra column, the user's message total.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleTeamUserActivityViewModel : BaseUserViewModel
    {
        [ColumnDefinition(HeaderText = "Messages")]
        public int TotalMessages { get; set; }
    }
}
