/*
 * A single labelled integer point, and the calls dashboard holds lists of these.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SimpleChartData
    {
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
