namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Any is 0, meaning no IP range filtering.
    /// </summary>
    [TypeScript]
    public enum IpRangeSelectionFilterEnum
    {
        [Description("Any IP Range")]
        Any = 0,

        [Description("Like Any of")]
        LikeSpecified = 1,

        [Description("Equals None of")]
        NotLikeSpecified = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Any IP Range")] All = Any,
        [Description("Like Any of")] AnyOfSelected = LikeSpecified,
        [Description("Equals None of")] NoneOfSelected = NotLikeSpecified
    }
}
