/*
 * Column definition that only presets the inherited FormatType to AlertHistoryStatus in its
 * constructor; everything else comes from ColumnDefinition.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class AlertHistoryStatusColumnDefinition : ColumnDefinition
    {
        public AlertHistoryStatusColumnDefinition()
        {
            FormatType = FormatTypeEnum.AlertHistoryStatus;
        }
    }
}
