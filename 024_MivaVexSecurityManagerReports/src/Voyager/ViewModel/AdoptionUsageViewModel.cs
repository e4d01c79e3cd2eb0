using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel
{
    /// <summary>
    /// Active licensed users of each service on one day.
    /// </summary>
    [TypeScript]
    public class AdoptionUsageViewModel
    {
        /// <summary>
        /// Position sets the column order: the date first, then one count per service.
        /// </summary>
        [DateColumnDefinition(HeaderText = "Date", Position = 1)]
        public DateTime Date { get; set; }

        [ColumnDefinition(HeaderText = "SharePoint", Position = 2)]
        public int SharePoint { get; set; }

        [ColumnDefinition(HeaderText = "Microsoft Teams Chat", Position = 3)]
        public int TeamsChat { get; set; }

        /// <summary>
        /// This property is shown under the meeting header; the header text, not the property name,
        /// labels the column.
        /// </summary>
        [ColumnDefinition(HeaderText = "Microsoft Teams Meeting", Position = 4)]
        public int TeamsCalls { get; set; }
    }
}
