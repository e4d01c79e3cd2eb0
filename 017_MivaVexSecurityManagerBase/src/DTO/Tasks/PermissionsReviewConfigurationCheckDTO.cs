/*
 * Reports whether email and collaborators are set up for permissions reviews.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewConfigurationCheckDTO
    {
        public bool IsEmailConfigured { get; set; }
        public bool AreCollaboratorsEnabled { get; set; }
        /// <summary>
        /// True only when email is configured and collaborators are enabled; computed on each read.
        /// </summary>
        public bool IsConfigurationValid => IsEmailConfigured && AreCollaboratorsEnabled;
    }
}
