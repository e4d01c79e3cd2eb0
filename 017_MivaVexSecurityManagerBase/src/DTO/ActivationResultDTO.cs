/*
 * Carries the outcome of an activation attempt: whether it succeeded, plus a message.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ActivationResultDTO
    {
        public bool IsActivated { get; set; }

        public string Message { get; set; }
    }
}
