/*
 * Report column definition that formats its cells as a submenu list, setting only the format type.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class UserAccessDetailsColumnDefinition: ColumnDefinition
    {
        public UserAccessDetailsColumnDefinition()
        {
            FormatType = FormatTypeEnum.SubmenuList;
        }
    }
}
