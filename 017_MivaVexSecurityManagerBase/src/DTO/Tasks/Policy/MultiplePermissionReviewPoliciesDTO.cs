/*
 * Action payload carrying a list of database ids, in addition to the members inherited from
 * BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    [TypeScript]
    public class MultiplePermissionReviewPoliciesDTO: BaseActionDTO
    {
        public List<int> DatabaseIds  { get; set; }
    }
}
