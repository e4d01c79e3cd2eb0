/*
 * Report row contract pairing a nullable site type with a security group type that always holds a
 * value.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IGroupTypeFormatter
    {
        SiteTypeEnum? SiteType { get; set; }
        SecurityGroupTypeEnum GroupType { get; set; }
    }
}
