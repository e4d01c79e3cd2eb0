/*
 * Carries one policy's settings between the settings page and the server as plain properties with
 * no logic or validation; the two resolver lists have no initializer and are nullable in the
 * generated TypeScript.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies
{
    /// <summary>
    /// PolicyOptions as the settings page edits them: the resolvers are people picker principals
    /// instead of principal ids.
    /// </summary>
    [TypeScript]
    public class PolicyOptionsDTO
    {
        public string PolicyName { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Nothing here checks the range, so zero or negative day counts pass through unchanged, as
        /// they do for DaysToSendReminder.
        /// </summary>
        public int DaysToResolvePolicy { get; set; }
        public bool ShouldSendReminderEmail { get; set; }
        public int DaysToSendReminder { get; set; }
        public PolicyAutomaticActionTypeEnum AutomaticActionIfNotResolved { get; set; }
        public ResolversTypeEnum ResolversTypes { get; set; }
        /// <summary>
        /// Null unless the caller sets it, so readers must handle a missing list.
        /// </summary>
        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> SpecificResolvers { get; set; }
        /// <summary>
        /// Like SpecificResolvers, this starts null and may arrive without a list.
        /// </summary>
        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> FallbackResolvers { get; set; }
    }
}
