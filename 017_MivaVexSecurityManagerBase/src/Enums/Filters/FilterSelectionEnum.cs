/*
 * A two-way choice; All is 0, so an unset value means All.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    public enum FilterSelectionEnum
    {
        All = 0,

        Selected = 1
    }
}
