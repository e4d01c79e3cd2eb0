/*
 * Carries the object identity and the login name of an external user to delete.
 */
using MivaVex.SecurityManager.Base.Model;

namespace MivaVex.SecurityManager.Business.Governance.ExternalUsersManagement
{
    public class DeleteExternalUserFromSCData
    {
        public ClientObjectIdentity ObjectIdentity { get; set; }
        public string ExternalUserLoginName { get; set; }
    }
}
