using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    /// <summary>
    /// Log entry kinds for a policy violation timeline. Values are explicit and non-contiguous, so
    /// renumbering would change what stored numbers mean.
    /// </summary>
    [TypeScript]
    public enum PolicyLogTypeEnum
    {
        /// <summary>
        /// Tasks Created
        /// </summary>
        TaskCreated = 1,

        /// <summary>
        /// Comment
        /// </summary>
        PolicyComment = 2,

        /// <summary>
        /// Targets Fixed
        /// </summary>
        TargetFixed = 3,

        /// <summary>
        /// Policy Resolved
        /// </summary>
        PolicyResolved = 4,

        /// <summary>
        /// Targets Ignored
        /// </summary>
        TargetIgnored = 5,

        /// <summary>
        /// Owners changed
        /// </summary>
        OwnersChanged = 10,



        /// <summary>
        /// Voting completed
        /// </summary>
        VotingCommpleted = 20,

        /// <summary>
        /// Vote cast
        /// </summary>
        VoteCast = 21,

        // Kinds numbered by position.
        Action = 0,
        Vote = 1,
        TaskAssigned = 2,
        TaskReassigned = 3,
        PolicyDetected = 5,
        PolicyIgnored = 6,
        WantToStayGroupOwner = 7,

        // The names the callers use for the kinds above.
        Execution = Action,
        TasksCreated = TaskCreated,
        TasksRecreated = TaskReassigned,
        CommentAdded = PolicyComment,
        ViolationFound = PolicyDetected,
        Ignored = PolicyIgnored,
    }
}
