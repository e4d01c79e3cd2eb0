/*
 * Column definition whose constructor presets the inherited FormatType to SignInStatusIconOnly and
 * adds no other members.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    public class SignInStatusColumnDefinition : ColumnDefinition
    {
        public SignInStatusColumnDefinition()
        {
            FormatType = FormatTypeEnum.SignInStatusIconOnly;
        }
    }
}
