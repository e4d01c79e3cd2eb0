/*
 * Report column attribute for active reviewers; only FormatType differs from the ColumnDefinition
 * defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class ActiveReviewersColumnDefinition : ColumnDefinition
    {
        public ActiveReviewersColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ActiveReviewers;
        }
    }
}
