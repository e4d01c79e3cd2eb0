/*
 * Defines the user columns shared by the group-owner policy grids: icon-only name, email, and the
 * fields read through IUserIconFormatter. The base class is abstract, so rows come only from
 * subclasses. MaxGroupOwnersPolicyGridViewModel adds one IsOwner column.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    [TypeScript]
    public abstract class GroupOwnersBasePolicyGridViewModel : GridRowData, IUserIconFormatter
    {
        [IconOnlyColumnDefinition(Width = 250, MinWidth = 150)]
        public override string Name { get; set; }

        [EmailColumnDefinition(Width = 250, MinWidth = 100)]
        public string Email { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }

        /// <summary>
        /// Nullable so that an unknown sign-in state stays distinct from false. The attribute marks
        /// it nullable for TypeScript generation.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Get-only, so only code inside this class can assign it.
        /// </summary>
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; }
    }

    [TypeScript]
    public class MaxGroupOwnersPolicyGridViewModel : GroupOwnersBasePolicyGridViewModel
    {
        /// <summary>
        /// Placed at position 200, after the inherited columns. Each subclass declares its own
        /// IsOwner so it can carry a policy-specific column attribute.
        /// </summary>
        [MaxOwnersPolicyColumnDefinition(MinWidth = 300, Position = 200)]
        public bool IsOwner { get; set; }
    }
}
