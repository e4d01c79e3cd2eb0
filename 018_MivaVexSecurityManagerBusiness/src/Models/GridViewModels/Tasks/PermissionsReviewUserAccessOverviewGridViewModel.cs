/*
 * Narrows the user access overview row for permissions review. Name becomes an icon-only column
 * headed "Display name", and GivenThrough is overridden.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks
{
    [TypeScript]
    public class PermissionsReviewUserAccessOverviewGridViewModel : UserAccessOverviewGridViewModel
    {
        [IconOnlyColumnDefinition(HeaderText = "Display name", Position = 1, MinWidth = 200)]
        public override string Name { get; set; }
        /// <summary>
        /// This override carries no attribute of its own, unlike the base declaration, which has
        /// ColumnDefinition(MinWidth = 200).
        /// </summary>
        public override string GivenThrough { get; set; }
    }
}
