/*
 * Column attribute with the ApplyPolicyOnSite format, also marked as a custom list column; all
 * other settings keep the base defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class ApplyPolicyOnSiteColumnDefinition : ColumnDefinition
    {
        public ApplyPolicyOnSiteColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ApplyPolicyOnSite;
            IsCustomListColumn = true;
        }
    }
}
