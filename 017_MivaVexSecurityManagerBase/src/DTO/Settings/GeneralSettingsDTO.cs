/*
 * Holds a verbose-logging flag and a SQL command timeout as plain settable values.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class GeneralSettingsDto
    {
        public bool EnableVerboseLogging { get; set; }
        public int SqlCommandTimeout { get; set; }
    }
}
