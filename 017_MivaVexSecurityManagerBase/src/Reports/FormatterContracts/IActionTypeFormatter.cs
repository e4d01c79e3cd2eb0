/*
 * Report row contract carrying a settable ProgressJobTypeEnum for action type formatting.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IActionTypeFormatter
    {
        ProgressJobTypeEnum Type { get; set; }
    }
}
