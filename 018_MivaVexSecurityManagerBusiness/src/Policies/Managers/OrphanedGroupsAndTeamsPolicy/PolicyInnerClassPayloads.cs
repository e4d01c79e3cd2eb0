/*
 * Data holders with no logic of their own, filled and read by code elsewhere in this policy: the
 * outcome of adding a group owner, a new owner paired with a managed user, how a violation was
 * handled, and a created violation linked to the group that breaks the owner-count rule.
 */
namespace MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy
{
    using MivaVex.SecurityManager.Base.Enums.Tasks;
    using MivaVex.SecurityManager.Base.Policies;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
    using System.Collections.Generic;

    /// <summary>
    /// Internal, so it is visible only inside this assembly, unlike the public payloads below.
    /// </summary>
    internal class AddGroupOwnerResult
    {
        public bool WasOperationSuccessful { get; set; }

        public NewOwnerInfo NewOwnerInfo { get; set; }
    }

    public class NewOwnerInfo
    {
        public SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo NewOwner { get; set; }
        public SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo ManagedUser { get; set; }
    }

    /// <summary>
    /// No constructor sets defaults, so PrincipalIds stays null until a caller assigns a list.
    /// </summary>
    public class HandledPolicyViolationInfo
    {
        public List<int> PrincipalIds { get; set; }
        public TaskStatusEnum PolicyViolationStatus { get; set; }
        public bool ShouldSendEmailToPrincipals { get; set; }
    }

    /// <summary>
    /// The list lets one automatic handling report several owner assignments alongside the
    /// inherited status and email flag.
    /// </summary>
    public class AutomaticallyHandledPolicyViolationInfo : HandledPolicyViolationInfo
    {
        public List<NewOwnerInfo> NewOwnerInfos { get; set; }
    }

    public class OrphanedGroupPolicyViolationInfo
    {
        /// <summary>
        /// object that stores information about created policy violation
        /// </summary>
        public CreatedPolicyViolationResult PolicyViolation { get; set; }

        /// <summary>
        /// group that violates policy
        /// </summary>
        public GroupThatViolatesOwnersCount GroupThatViolatesOwnersCount { get; set; }
    }
}
