using MivaVex.SecurityManager.Base.Enums.Filters;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes
{
    /// <summary>
    /// One advanced filter type. IsUnionFilter tells whether its results are joined as a union with
    /// other filters' results.
    /// </summary>
    public interface IAdvancedFilterType
    {
        /// <summary>
        /// The filter kind this instance handles.
        /// </summary>
        AdvancedFilteringTypeEnum Type { get; }

        bool IsUnionFilter { get; }

        /// <summary>
        /// Handles filtration of the result based on the given value
        /// </summary>
        /// <param name="value"></param>
        /// <typeparam name="T">the type of the value to filter</typeparam>
        /// <returns></returns>
        bool FilterSelection<T>(T value);
    }
}
