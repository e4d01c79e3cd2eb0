/*
 * Vote report column attribute; only FormatType differs from the ColumnDefinition defaults.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class VoteColumnDefinition : ColumnDefinition
    {
        public VoteColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.Vote;
        }
    }
}
