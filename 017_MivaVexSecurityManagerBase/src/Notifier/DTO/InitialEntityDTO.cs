/*
 * Wraps one total count, fixed at construction and exposed to generated TypeScript.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO
{
    [TypeScript]
    public class InitialEntityDTO
    {
        public int TotalNumber { get; set; }

        public InitialEntityDTO(int totalNumber)
        {
            TotalNumber = totalNumber;
        }
    }
}
