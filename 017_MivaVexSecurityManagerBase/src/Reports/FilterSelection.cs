/*
 * Filter choice exported to TypeScript: a filter type, the selected ids and an optional list of
 * advanced filters.
 */
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.Reports
{
    [TypeScript]
    public class FilterSelection
    {
        public FilterSelectionEnum Type { get; set; }
        public List<string> SelectedIDs { get; set; }

        [TypeScriptIsNullable]
        public List<AdvancedFilteringTypeEnum> AdvancedFilters { get; set; }

        /// <summary>
        /// Copies SelectedIDs into a new list, turning null into an empty list, but the copy shares
        /// the same AdvancedFilters list with the original.
        /// </summary>
        public FilterSelection Clone()
        {
            return new FilterSelection
            {
                SelectedIDs = this.SelectedIDs?.ToList() ?? new List<string>(),
                Type = this.Type,
                AdvancedFilters = this.AdvancedFilters
            };
        }
    }
}
