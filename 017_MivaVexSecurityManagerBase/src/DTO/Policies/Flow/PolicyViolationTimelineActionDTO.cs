using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies.Flow
{
    /// <summary>
    /// Timeline entry for an action taken on a violation, with the action's details as stored in
    /// the policy log.
    /// </summary>
    [TypeScript]
    public class PolicyViolationTimelineActionDTO : PolicyViolationTimelineDTO
    {
        /// <summary>
        /// Action Type
        /// </summary>
        public ProgressJobTypeEnum ActionType { get; set; }

        /// <summary>
        /// Details of the action, as JSON
        /// </summary>
        [TypeScriptIsNullable]
        public string DetailsJson { get; set; }

        /// <summary>
        /// Details before the action ran, as JSON
        /// </summary>
        [TypeScriptIsNullable]
        public string InitialDetailsJson { get; set; }
    }
}
