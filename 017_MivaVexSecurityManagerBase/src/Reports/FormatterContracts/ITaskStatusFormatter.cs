/*
 * Read-only task status contract. Unlike the review status contract, it has no setter.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface ITaskStatusFormatter
    {
        TaskStatusEnum Status { get; }
    }
}
