/*
 * Report column attribute for action errors; only FormatType differs from the ColumnDefinition
 * defaults.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class ActionErrorColumnDefinition : ColumnDefinition
    {
        public ActionErrorColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ActionError;
        }
    }
}
