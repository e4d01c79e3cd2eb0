/*
 * Column attribute for policy violation details that reads its id from the DatabaseId data field,
 * as the drill column does.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class PolicyViolationDetailsColumnDefinition : ColumnDefinition
    {
        public PolicyViolationDetailsColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.PolicyViolationDetails;
            DataField = "DatabaseId";
        }
    }
}
