/*
 * Report column attribute that keeps every ColumnDefinition default and changes only the format,
 * to ActivityBoolean.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports
{
    /// <summary>
    /// Attribute for formatted activity booleans
    /// </summary>
    public class ActivityBooleanFormatter : ColumnDefinition
    {
        public ActivityBooleanFormatter() : base()
        {
            FormatType = FormatTypeEnum.ActivityBoolean;
        }
    }
}
