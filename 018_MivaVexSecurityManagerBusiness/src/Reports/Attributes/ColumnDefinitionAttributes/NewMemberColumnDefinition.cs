/*
 * Column definition whose constructor presets the inherited FormatType to NewMember and adds no
 * other members.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;


namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class NewMemberColumnDefinition : ColumnDefinition
    {
        public NewMemberColumnDefinition()
        {
            FormatType = FormatTypeEnum.NewMember;
        }
    }
}
