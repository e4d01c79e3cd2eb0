/*
 * Column definition preset to the ByteSize format type that appends a megabyte unit to its export
 * header text.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class ByteSizeColumnDefinition : ColumnDefinition
    {
        public ByteSizeColumnDefinition()
        {
            FormatType = FormatTypeEnum.ByteSize;
        }

        [TypeScriptIgnore]
        [JsonIgnore]
        public override string ExportHeaderText
        {
            // Trailing whitespace is trimmed first, so a base header of "Size " exports as "Size
            // [MB]".
            get => base.ExportHeaderText.TrimEnd() + " [MB]";
            set => base.ExportHeaderText = value;
        }
    }
}
