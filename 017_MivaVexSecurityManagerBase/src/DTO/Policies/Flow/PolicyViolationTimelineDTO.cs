using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Policies.Flow
{
    /// <summary>
    /// One timeline event. Subclasses carry the extra data for particular event kinds.
    /// </summary>
    [TypeScript]
    public class PolicyViolationTimelineDTO
    {
        /// <summary>
        /// Principal ID
        /// </summary>
        [TypeScriptIsNullable]
        public int? PrincipalId { get; set; }
        /// <summary>
        /// People who are involved into this event
        /// </summary>
        public string PrincipalDisplayName { get; set; }
        /// <summary>
        /// Created On
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        [TypeScriptIgnore]
        public virtual PolicyLogTypeEnum Type { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        [TypeScriptIsNullable]
        public string Comment { get; set; }
    }

    /// <summary>
    /// Timeline entry for a resolved violation. Type is fixed to PolicyResolved and its setter is
    /// ignored, whatever a caller assigns.
    /// </summary>
    [TypeScript]
    public class PolicyViolationTimelineResolvedDTO : PolicyViolationTimelineDTO
    {
        /// <summary>
        /// IsIgnored
        /// </summary>
        public bool IsIgnored { get; set; }


        /// <summary>
        /// Type
        /// </summary>
        [TypeScriptIgnore]
        public override PolicyLogTypeEnum Type => PolicyLogTypeEnum.PolicyResolved;

    }

    /// <summary>
    /// Timeline entry listing the principals who were given tasks. Its Type is not fixed here and
    /// stays whatever is set.
    /// </summary>
    [TypeScript]
    public class PolicyViolationTimelineTasksCreatedDTO : PolicyViolationTimelineDTO
    {
        /// <summary>
        /// Tasks assigned to principals
        /// </summary>
        public List<PolicyUserTaskInfoDTO> TasksAssignedToPrincipals { get; set; }
    }

    /// <summary>
    /// User with principal id and display name
    /// </summary>
    [TypeScript]
    public class PolicyUserTaskInfoDTO
    {
        /// <summary>
        /// Principal ID
        /// </summary>
        public int PrincipalId { get; set; }

        /// <summary>
        /// Principal display name
        /// </summary>
        public string DisplayName { get; set; }
    }


    /// <summary>
    /// Details for Voting
    /// </summary>
    [TypeScript]
    public class PolicyViolationTimelineVoteDTO : PolicyViolationTimelineDTO
    {
        /// <summary>
        /// Vote Action Type
        /// </summary>
        public OrphanedGroupsAndTeamsVoteActionTypeEnum VoteType { get; set; }

        /// <summary>
        /// For vote type existing member
        /// </summary>
        [TypeScriptIsNullable]
        public int? VoteForExistingMemberId { get; set; }

        /// <summary>
        /// For vote type existing member
        /// </summary>
        [TypeScriptIsNullable]
        public string VoteForExistingMemberDisplayName { get; set; }

        /// <summary>
        /// For vode type new owner peeple picker principal dto can be new owner
        /// </summary>
        [TypeScriptIsNullable]
        public PeoplePickerPrincipalDTO VoteForNewOwner { get; set; }
    }
}
