/*
 * Report column attribute for reviewing status; only FormatType differs from the ColumnDefinition
 * defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class ReviewingStatusColumnDefinition : ColumnDefinition
    {
        public ReviewingStatusColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ReviewingStatus;
        }
    }
}
