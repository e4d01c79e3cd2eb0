/*
 * Carries the application and database version strings together with a feature-usage flag, all as
 * plain settable properties.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class AppInfoDto
    {
        public string AppVersion { get; set; }
        public string DatabaseVersion { get; set; }
        public bool FeatureUsageEnabled { get; set; }
    }
}
