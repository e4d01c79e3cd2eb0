/*
 * Maps each header key to the string values offered as its filter options, in a class tagged with
 * the TypeScript attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.AdditionalDataModels
{
    [TypeScript]
    public class HeaderFilterOptionsAdditionalData
    {
        public IDictionary<string, IEnumerable<string>> HeaderFilterOptions { get; set; }
    }
}
