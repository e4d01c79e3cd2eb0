/*
 * Wraps the current owners, as MinGroupOwnersPolicyGridViewModel rows, returned as extra data for
 * the minimum group owners policy.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.AdditionalDataModels
{
    [TypeScript]
    public class MinGroupOwnersPolicyAdditionalData
    {
        public List<MinGroupOwnersPolicyGridViewModel> CurrentOwners { get; set; }
    }
}
