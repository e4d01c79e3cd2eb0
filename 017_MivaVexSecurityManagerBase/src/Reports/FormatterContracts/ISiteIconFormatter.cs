/*
 * Report row contract carrying a non-nullable site type, which ISpObjectIconFormatter extends.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface ISiteIconFormatter
    {
        SiteTypeEnum SiteType { get; set; }
    }
}
