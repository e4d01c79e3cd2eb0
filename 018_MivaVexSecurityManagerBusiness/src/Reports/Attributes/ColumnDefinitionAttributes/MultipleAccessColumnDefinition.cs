/*
 * Column definition that presets FormatType to the shared YesNoIcon format rather than a format of
 * its own.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class MultipleAccessColumnDefinition : ColumnDefinition
    {
        public MultipleAccessColumnDefinition()
        {
            FormatType = FormatTypeEnum.YesNoIcon;
        }
    }
}
