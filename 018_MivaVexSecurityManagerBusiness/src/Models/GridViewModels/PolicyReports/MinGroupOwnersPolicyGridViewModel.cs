/*
 * Min-owners counterpart of the max-owners row: the same inherited user columns, with IsOwner
 * under its own column attribute. It also carries Username and UserGuid, which have no column
 * attributes.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    [TypeScript]
    public class MinGroupOwnersPolicyGridViewModel : GroupOwnersBasePolicyGridViewModel
    {
        [MinOwnersPolicyColumnDefinition(MinWidth = 300, Position = 200)]
        public bool IsOwner { get; set; }
        
        public string Username { get; set; }
        public Guid UserGuid { get; set; }
    }
}
