/*
 * Report column attribute for action details; only FormatType differs from the ColumnDefinition
 * defaults.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class ActionDetailsColumnDefinition : ColumnDefinition
    {
        public ActionDetailsColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ActionDetails;
        }
    }
}
