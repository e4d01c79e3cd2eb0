using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    /// <summary>
    /// The ids a filter's "all" selection expands to, and whether the list was cut at the
    /// throttle value.
    /// </summary>
    public class FilterExpansionResult
    {
        public bool IsThrottled { get; set; }

        public List<string> ExpandedFilterSelection { get; set; }
    }
}
