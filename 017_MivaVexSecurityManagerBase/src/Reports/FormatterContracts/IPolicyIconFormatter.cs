/*
 * Report row contract carrying a settable, non-nullable policy type for icon formatting.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IPolicyIconFormatter
    {
        PolicyTypeEnum PolicyType { get; set; }
    }
}
