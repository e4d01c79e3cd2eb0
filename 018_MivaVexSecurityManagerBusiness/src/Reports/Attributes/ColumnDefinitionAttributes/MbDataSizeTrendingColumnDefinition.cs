/*
 * Column definition preset to the MbDataSizeTrending format type; the second constructor chains to
 * the first and then sets DataField to the given field name.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class MbDataSizeTrendingColumnDefinition : ColumnDefinition
    {
        public MbDataSizeTrendingColumnDefinition()
        {
            FormatType = FormatTypeEnum.MbDataSizeTrending;
        }

        public MbDataSizeTrendingColumnDefinition(string nameOfDataField) : this()
        {
            DataField = nameOfDataField;
        }
    }
}
