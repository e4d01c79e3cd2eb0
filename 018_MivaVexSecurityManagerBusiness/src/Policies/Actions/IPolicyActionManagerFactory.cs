/*
 * Creates policy action managers from PolicyActionParameters. One is typed by
 * GroupOwnersChangedPolicyActionDTO for group owner changes. The other three are typed by
 * PolicyBaseActionDTO, for the archive-site, delete-site and delete-user-from-Aad actions.
 */
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
    public interface IPolicyActionManagerFactory
    {
        IPolicyActionManager<GroupOwnersChangedPolicyActionDTO> CreateGroupOwnersPolicyActionManager(PolicyActionParameters actionParams);

        IPolicyActionManager<PolicyBaseActionDTO> CreateArchiveSitePolicyActionManager(PolicyActionParameters actionParams);

        IPolicyActionManager<PolicyBaseActionDTO> CreateDeleteSitePolicyActionManager(PolicyActionParameters actionParams);

        IPolicyActionManager<PolicyBaseActionDTO> CreateDeleteUserFromAadPolicyActionManager(PolicyActionParameters actionParams);
    }
}
