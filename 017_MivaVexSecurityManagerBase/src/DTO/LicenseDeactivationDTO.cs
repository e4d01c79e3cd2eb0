/*
 * Result of a license deactivation: a success flag and a message.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class LicenseDeactivationDTO
    {
        public bool DeactivationSuccess { get; set; }
        public string Message { get; set; }
    }
}
