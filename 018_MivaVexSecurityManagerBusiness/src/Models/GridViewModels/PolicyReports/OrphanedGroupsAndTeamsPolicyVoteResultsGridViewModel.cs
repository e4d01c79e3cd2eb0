/*
 * A standalone row for vote results on orphaned groups and teams, not derived from the group-owner
 * base. It repeats that base's user-icon fields itself. Votes is computed from VoterDisplayNames,
 * so filling that list is all a caller does to set the vote count. IsPromoted holds the result
 * column, and PeoplePickerData and VoteType are optional per row.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using System.Diagnostics.CodeAnalysis;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using FormatterContracts = MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Models.GridViewModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    [TypeScript]
    public class OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel : GridRowData, IUserIconFormatter
    {
        [IconOnlyColumnDefinition(Width = 200, MinWidth = 150)]
        public override string Name { get; set; }

        [EmailColumnDefinition(Width = 200, MinWidth = 100)]
        public string Email { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new row reports 0 votes. Votes reads Count directly, so
        /// the list must stay non-null if reassigned.
        /// </summary>
        public List<string> VoterDisplayNames { get; set; } = new List<string>();

        /// <summary>
        /// Derived value. For example, voters ["Ann", "Raj", "Li"] give 3, and the vote column has
        /// no separate stored number.
        /// </summary>
        [VoteColumnDefinition(Width = 100, MinWidth = 100)]
        public int Votes => VoterDisplayNames.Count;

        [TypeScriptIsNullable]
        public PeoplePickerPrincipalDTO PeoplePickerData { get; set; }

        /// <summary>
        /// Nullable, so a row can exist with no vote action recorded.
        /// </summary>
        [TypeScriptIsNullable]
        public OrphanedGroupsAndTeamsVoteActionTypeEnum? VoteType { get; set; }

        /// <summary>
        /// Position 200 puts the result column after the name, email and votes columns.
        /// </summary>
        [OrphanedGroupsAndTeamsVoteResultColumnDefinition(MinWidth = 300, Position = 200)]
        public bool IsPromoted { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        
        /// <summary>
        /// Get-only, so only code inside this class can set it.
        /// </summary>
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; }
    }
}
