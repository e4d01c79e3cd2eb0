/*
 * Report column definition whose cells are formatted as a single drillable chip; only the format
 * type is set here.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class UnresolvedStatusColumnDefinition : ColumnDefinition
    {

        public UnresolvedStatusColumnDefinition()
        {
            FormatType = FormatTypeEnum.DrillableChipSingle;
        }
    }
}
