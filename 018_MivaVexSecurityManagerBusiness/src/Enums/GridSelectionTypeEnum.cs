/*
 * Grid selection modes None, Single and Multi as 0–2, tagged with the TypeScript attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Enums
{
    [TypeScript]
    public enum GridSelectionTypeEnum
    {
        None = 0,

        Single = 1,

        Multi = 2
    }
}
