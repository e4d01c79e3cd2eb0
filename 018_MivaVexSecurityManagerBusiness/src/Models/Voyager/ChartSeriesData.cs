/*
 * A labelled chart series whose values are untyped objects, so entries may be of any type.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class ChartSeriesData
    {
        public string Label { get; set; }
        public List<object> Values { get; set; }
    }
}
