/*
 * Report row contract holding only the security group type. IGroupTypeFormatter adds a site type
 * to it.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface ISecurityGroupTypeFormatter
    {
        SecurityGroupTypeEnum GroupType { get; set; }
    }
}
