/*
 * Column definition preset to the Trending format type; the overload taking a field name chains to
 * the default constructor and then assigns DataField.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class TrendingColumnDefinition : ColumnDefinition
    {
        public TrendingColumnDefinition()
        {
            FormatType = FormatTypeEnum.Trending;
        }

        public TrendingColumnDefinition(string nameOfDataField) : this()
        {
            DataField = nameOfDataField;
        }
    }
}
