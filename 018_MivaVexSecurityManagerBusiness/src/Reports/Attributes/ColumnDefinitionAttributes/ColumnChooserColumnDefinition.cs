/*
 * Column definition that starts hidden by default and prints as Csv; it does not set FormatType,
 * so that keeps the base class value.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class ColumnChooserColumnDefinition : ColumnDefinition
    {
        public ColumnChooserColumnDefinition()
        {
            IsVisibleByDefault = false;
            PrintableFormatType = ExportFormatTypeEnum.Csv;
        }
    }
}
