/*
 * Date column attribute; DateOnly starts false and can be set as a named argument on the
 * attribute.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class DateColumnDefinition : ColumnDefinition
    {
        public DateColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.Date;
            DateOnly = false;
        }

        public bool DateOnly { get; set; }
    }
}
