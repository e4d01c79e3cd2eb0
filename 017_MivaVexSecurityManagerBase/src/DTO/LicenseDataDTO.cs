/*
 * License state sent to a client: the status as LSE, the edition as both a name string and an LEE
 * value, days left in trial and subscription, the registrant, a message and the tenant-user cap.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class LicenseDataDTO
    {
        public LSE LicenseStatus { get; set; }

        public int DaysLeftTrial { get; set; }

        public string RegisteredTo { get; set; }

        public string Edition { get; set; }

        public int DaysLeftSubscription { get; set; }

        public string Message { get; set; }

        public int MaxNumberOfTenantUsers { get; set; }
        
        public LEE EditionEnum { get; set; }
    }
}
