/*
 * Report column definition for a list of users shown inline, with a custom list tooltip and its
 * data read from the DatabaseId field.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class UsersListColumnDefinition: ColumnDefinition
    {
        /// <summary>
        /// The constructor does not set this, so it starts as false.
        /// </summary>
        public bool IsDrillable { get; set; }

        public UsersListColumnDefinition()
        {
            FormatType = FormatTypeEnum.InlineUserList;
            HasListCustomTooltip = true;
            IsListColumn = true;
            DataField = "DatabaseId";
        }
    }
}
