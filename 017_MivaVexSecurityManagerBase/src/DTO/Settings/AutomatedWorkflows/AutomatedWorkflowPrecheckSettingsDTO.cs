using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.AutomatedWorkflows
{
    /// <summary>
    /// What must be in place before automated workflows can run.
    /// </summary>
    [TypeScript]
    public class AutomatedWorkflowPrecheckSettingsDTO
    {
        public bool IsEmailConfigured { get; set; }
    }
}
