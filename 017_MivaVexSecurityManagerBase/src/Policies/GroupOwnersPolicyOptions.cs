/*
 * Policy options adding a required owner count, exported to TypeScript like the base class.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel.DataAnnotations;

namespace MivaVex.SecurityManager.Base.Policies
{
    [TypeScript]
    public class GroupOwnersPolicyOptions : PolicyOptions
    {
        [Required]
        public int NumberOfOwners { get; set; }
    }
}
