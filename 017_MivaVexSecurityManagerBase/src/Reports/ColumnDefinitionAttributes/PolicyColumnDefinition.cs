/*
 * Policy column attribute that also turns on WithExtras; all other settings keep the
 * ColumnDefinition defaults.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class PolicyColumnDefinition : ColumnDefinition
    {
        public PolicyColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.Policy;
            WithExtras = true;
        }
    }
}
