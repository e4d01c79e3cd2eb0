using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent
{
    /// <summary>
    /// Automated inactive content reviews: which workspaces they cover, which sites they target,
    /// how many days owners get and whether they are reminded before the due date.
    /// </summary>
    [TypeScript]
    public class InactiveContentAutomationSettingsDto
    {
        public bool IsEnabled { get; set; }
        public int DueDatePeriod { get; set; }
        public int DueDateReminderPeriod { get; set; }
        public bool ShouldSendReminderBeforeDueDate { get; set; }
        public InactiveContentActionsEnum SupportedActions { get; set; }
        [TypeScriptIsNullable]
        public ExtendedTaskTargetOptionsDTO TargetingSettings { get; set; }
    }
}
