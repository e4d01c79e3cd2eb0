/*
 * Report column attribute for who completed inactive content; only FormatType differs from the
 * ColumnDefinition defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class InactiveContentCompletedByColumnDefinition : ColumnDefinition
    {
        public InactiveContentCompletedByColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.InactiveContentCompletedBy;
        }
    }
}
