/*
 * Report column attribute that sets the AlertHistoryViewDetails format and otherwise keeps all
 * ColumnDefinition defaults.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class AlertViewHistoryDetailsColumnDefinition : ColumnDefinition
    {
        public AlertViewHistoryDetailsColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.AlertHistoryViewDetails;
        }
    }
}
