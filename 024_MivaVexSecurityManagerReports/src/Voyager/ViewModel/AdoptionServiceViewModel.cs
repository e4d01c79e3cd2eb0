using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel
{
    /// <summary>
    /// One service's adoption in the selected dates: how many licensed users were active, their
    /// share of all licensed users and the most active user.
    /// </summary>
    [TypeScript]
    public class AdoptionServiceViewModel : GridRowData
    {
        [ColumnDefinition(HeaderText = "Service", Position = 1, MinWidth = 200)]
        public override string Name { get; set; }

        [ColumnDefinition(HeaderText = "Active Users", Position = 2, MinWidth = 150)]
        public int ActiveUserCount { get; set; }

        [ProgressBarColumnDefinition(HeaderText = "Active Users %", Position = 3, MinWidth = 150)]
        public int ActiveUserPercentage { get; set; }

        [ColumnDefinition(HeaderText = "Most Active User", Position = 4, MinWidth = 200)]
        public string MostActiveUser { get; set; }
    }
}
