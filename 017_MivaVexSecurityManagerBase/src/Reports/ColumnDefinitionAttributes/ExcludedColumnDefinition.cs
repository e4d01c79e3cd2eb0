/*
 * Column attribute that hides the column both on the report page and in every export.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class ExcludedColumnDefinition : ColumnDefinition
    {
        public ExcludedColumnDefinition() : base()
        {
            this.IsAvailableOnReport = false;
            this.IsPrintable = false;
        }
    }
}
