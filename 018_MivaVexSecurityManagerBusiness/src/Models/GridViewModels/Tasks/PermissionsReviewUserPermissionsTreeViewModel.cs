/*
 * Re-exposes the inherited user-permissions tree row for permissions review, with Name as the
 * first icon-only column of at least 200 pixels.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks
{
    [TypeScript]
    public class PermissionsReviewUserPermissionsTreeViewModel : UserPermissionsTreeViewModel
    {
        [IconOnlyColumnDefinition(Position = 1, MinWidth = 200)]
        public override string Name { get; set; }
    }


}
