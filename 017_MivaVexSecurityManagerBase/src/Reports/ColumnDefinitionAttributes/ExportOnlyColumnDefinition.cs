/*
 * Column attribute shown only in exports. It is hidden on the report page and printable in every
 * format by default, or only in the format passed in.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class ExportOnlyColumnDefinition : ColumnDefinition
    {
        public ExportOnlyColumnDefinition():base()
        {
            IsAvailableOnReport = false;
            IsPrintable = true;
            PrintableFormatType = ExportFormatTypeEnum.All;
        }

        public ExportOnlyColumnDefinition(ExportFormatTypeEnum formatType) : base()
        {
            IsAvailableOnReport = false;
            IsPrintable = true;
            PrintableFormatType = formatType;
        }
    }
}
