/*
 * A row for the orphaned groups and teams voting grid. It reuses the group-owner base columns and
 * adds IsSuggested as the policy-specific column. Username and UserGuid ride along as data with no
 * column attributes.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using System.Diagnostics.CodeAnalysis;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    [TypeScript]
    public class OrphanedGroupsAndTeamsPolicyVotingGridViewModel: GroupOwnersBasePolicyGridViewModel
    {
        /// <summary>
        /// Position 200 matches the IsOwner columns of the sibling grids, so this column sits after
        /// the inherited ones.
        /// </summary>
        [OrphanedGroupsAndTeamsPolicyVotingColumnDefinition(MinWidth = 300, Position = 200)]
        public bool IsSuggested { get; set; }
        
        public string Username { get; set; }
        public Guid UserGuid { get; set; }
    }
}
