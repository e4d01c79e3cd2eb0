/*
 * Column definition presetting FormatType to NotificationActionIconOnly in its constructor and
 * otherwise identical to the base ColumnDefinition.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class NotificationActionColumnDefinition : ColumnDefinition
    {
        public NotificationActionColumnDefinition()
        {
            FormatType = FormatTypeEnum.NotificationActionIconOnly;
        }
    }
}
