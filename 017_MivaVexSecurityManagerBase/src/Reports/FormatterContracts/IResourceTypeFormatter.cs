/*
 * Report row contract carrying a settable, non-nullable resource type value.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IResourceTypeFormatter
    {
        ResourceTypeEnum ResourceType { get; set; }
    }
}
