/*
 * Inline-action column attribute that appears on the report page but is left out of exports.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class InlineActionColumnDefinition : ColumnDefinition
    {
        public InlineActionColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.InlineAction;
            IsPrintable = false;
        }
    }
}
