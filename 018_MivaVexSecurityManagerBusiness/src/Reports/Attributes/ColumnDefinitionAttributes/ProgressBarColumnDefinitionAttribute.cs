/*
 * Column definition whose constructor presets the inherited FormatType to ProgressBar and adds no
 * other members.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class ProgressBarColumnDefinitionAttribute : ColumnDefinition
    {
        public ProgressBarColumnDefinitionAttribute()
        {
            FormatType = FormatTypeEnum.ProgressBar;
        }
    }
}
