/*
 * Task-status column attribute. The string overload runs the parameterless constructor first, then
 * sets DataField to the given member name.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class TaskStatusColumnDefinition : ColumnDefinition
    {
        public TaskStatusColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.TaskStatus;
        }
        public TaskStatusColumnDefinition(string nameOfDataField) : this()
        {
            DataField = nameOfDataField;
        }
    }
}
