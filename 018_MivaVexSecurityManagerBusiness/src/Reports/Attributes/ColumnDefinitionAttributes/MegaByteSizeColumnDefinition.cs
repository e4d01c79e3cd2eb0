/*
 * Column definition whose constructor presets the inherited FormatType to MegaByteSize and adds no
 * other members.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class MegaByteSizeColumnDefinition : ColumnDefinition
    {
        public MegaByteSizeColumnDefinition()
        {
            FormatType = FormatTypeEnum.MegaByteSize;
        }
    }
}
