/*
 * Column definition preset to the Activity format type, with a tooltip formatted from the
 * InactiveContentDays option and a public flag about including kept activity in the column filter.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.Standard.Extensions;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class ActivityColumnDefinition: ColumnDefinition
    {
        private string _tooltip = string.Empty;

        public bool IncludeKeptActivityInColumnFilter;

        public string Tooltip
        {
            // GetOption is called on every read of the tooltip, while the setter stores the
            // unformatted text as given.
            get => _tooltip.FormatWith(OptionsRepositoryObsolete.GetOption(OptionIDEnum.InactiveContentDays));
            set => _tooltip = value;
        }

        public ActivityColumnDefinition()
        {
            FormatType = FormatTypeEnum.Activity;
        }
    }
}
