/*
 * External-link column attribute. The string overload first runs the parameterless constructor,
 * then names the member that holds the link in DataField.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class ExternalLinkColumnDefinition : ColumnDefinition
    {
        public ExternalLinkColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.ExternalLink;
        }

        public ExternalLinkColumnDefinition(string linkedPropertyName) : this()
        {
            this.DataField = linkedPropertyName;
        }
    }
}
