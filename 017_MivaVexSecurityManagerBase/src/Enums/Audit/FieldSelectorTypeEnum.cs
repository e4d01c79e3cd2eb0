/*
 * Numbers six field selector kinds from 0 to 5, followed by further names for the same numbers.
 */
namespace MivaVex.SecurityManager.Base.Enums.Audit
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    public enum FieldSelectorTypeEnum
    {
        NoFilter = 0,
        GeneralFieldSelector = 1,
        ExtendedPropertiesFieldSelector = 2,
        CountOnly = 3,
        UserAnalyticsFieldSelector = 4,
        SPObjectAnalyticsFieldSelector = 5,

        // Names other parts use for the members above: each stands for the same value.
        AllFields = NoFilter,
        /// <summary>
        /// Full, AllFields and NoFilter all equal 0, so parsing any of the three gives the same
        /// value, and ToString of 0 may return any one of them.
        /// </summary>
        Full = NoFilter,
        FullData = UserAnalyticsFieldSelector,
        CollaborationFields = SPObjectAnalyticsFieldSelector,
        Base = GeneralFieldSelector,
        Default = GeneralFieldSelector,
        Standard = GeneralFieldSelector,
        Main = GeneralFieldSelector,
        Extended = ExtendedPropertiesFieldSelector,
        Export = ExtendedPropertiesFieldSelector,
        Security = ExtendedPropertiesFieldSelector
    }
}
