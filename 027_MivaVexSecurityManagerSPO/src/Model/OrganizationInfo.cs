/*
 * Holds an organization's display name and its initial and default domains as plain settable text.
 */
using Microsoft.Online.SharePoint.TenantAdministration;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class OrganizationInfo
    {
        public string DisplayName { get; set; }

        public string InitialDomain { get; set; }

        public string DefaultDomain { get; set; }
    }
}
