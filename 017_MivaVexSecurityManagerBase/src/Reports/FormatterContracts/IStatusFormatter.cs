/*
 * Report row contract carrying a status and an error message, both as plain strings.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IStatusFormatter
    {
        string Status { get; set; }

        string ErrorMessage { get; set; }
    }
}
