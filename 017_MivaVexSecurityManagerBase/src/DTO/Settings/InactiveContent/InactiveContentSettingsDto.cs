using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent
{
    /// <summary>
    /// Inactive content settings of a tenant: after how many days content counts as inactive,
    /// how reviews are automated and the custom text of their emails.
    /// </summary>
    [TypeScript]
    public class InactiveContentSettingsDto
    {
        public int InactiveContentDays { get; set; }
        public bool IsTeamsProtectedApiEnabled { get; set; }
        public InactiveContentAutomationSettingsDto AutomationSettings { get; set; }
        public InactiveContentEmailSettingsDTO EmailSettings { get; set; }
    }
}
