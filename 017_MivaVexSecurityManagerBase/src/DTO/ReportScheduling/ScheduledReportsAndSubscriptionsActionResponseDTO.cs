using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// The outcome of an action on scheduled reports and subscriptions; ErrorMessage is set when
    /// it failed.
    /// </summary>
    [TypeScript]
    public class ScheduledReportsAndSubscriptionsActionResponseDTO
    {
        public LoadingStepStatusEnum LoadingStepStatus { get; set; }
        public string Message { get; set; }
        [TypeScriptIsNullable]
        public string ErrorMessage { get; set; }
    }
}
