/*
 * Error payload not derived from EntityDTO, carrying only a message and a status that starts as
 * Error rather than Ok.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO
{
    [TypeScript]
    public class UnexpectedActionErrorDTO
    {
        public string ErrorMessage { get; set; }
        public LoadingStepStatusEnum LoadingStepStatus { get; set; } = LoadingStepStatusEnum.Error;

        public UnexpectedActionErrorDTO(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
