/*
 * Two analytics object kinds, pages (1) and documents (2); no member is 0, the default.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum AnalyticsObjectTypeFilterEnum
    {
        [Description("pages")]
        Pages = 1,

        [Description("documents")]
        Documents = 2,
    }
}
