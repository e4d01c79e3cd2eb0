namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    /// <summary>
    /// Log entry kinds for a policy violation timeline. Values are explicit and non-contiguous, so
    /// renumbering would change what stored numbers mean.
    /// </summary>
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
    }
}
