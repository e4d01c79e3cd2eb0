/*
 * Row models for the adoption and engagement report at department level and at user level. Both
 * show SharePoint, Teams chat and Teams meeting indexes as progress-bar columns in positions 3 to
 * 5. The user row also has a plain Department column in position 2, which the department row does
 * not.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel
{
    [TypeScript]
    public class AdoptionEngagementDepartmentViewModel : TreeListData
    {
        [ProgressBarColumnDefinition(HeaderText = "SharePoint", Position = 3, MinWidth = 150)]
        public int SharePointIndex { get; set; }

        [ProgressBarColumnDefinition(HeaderText = "Microsoft Teams Chat", Position = 4, MinWidth = 150)]
        public int TeamsChatIndex { get; set; }

        /// <summary>
        /// The property is named TeamsCallsIndex, but its column header reads "Microsoft Teams
        /// Meeting".
        /// </summary>
        [ProgressBarColumnDefinition(HeaderText = "Microsoft Teams Meeting", Position = 5, MinWidth = 150)]
        public int TeamsCallsIndex { get; set; }
    }

    [TypeScript]
    public class AdoptionEngagementUserReportViewModel : TreeListData
    {
        /// <summary>
        /// The attribute is fully qualified because the imported attribute namespace is a different
        /// one from where this ColumnDefinition is defined.
        /// </summary>
        [SecurityManager.Base.Reports.ColumnDefinition(HeaderText = "Department", Position = 2, MinWidth = 150)]
        public string Department { get; set; }

        [ProgressBarColumnDefinition(HeaderText = "SharePoint", Position = 3, MinWidth = 150)]
        public int SharePointIndex { get; set; }

        [ProgressBarColumnDefinition(HeaderText = "Microsoft Teams Chat", Position = 4, MinWidth = 150)]
        public int TeamsChatIndex { get; set; }

        [ProgressBarColumnDefinition(HeaderText = "Microsoft Teams Meeting", Position = 5, MinWidth = 150)]
        public int TeamsCallsIndex { get; set; }
    }
}
