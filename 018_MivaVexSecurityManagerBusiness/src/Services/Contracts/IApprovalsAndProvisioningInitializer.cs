/*
 * Ensures approvals and provisioning are set up for a tenant, given the current user's int id and
 * Guid.
 */
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IApprovalsAndProvisioningInitializer
    {
        Task EnsureInitialization(int tenantId, int currentUserId, Guid currentUserAadId);
    }
}
