/*
 * Report summary tile: a label, a value of any type, the report type it links to and an integer
 * trend.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.BaseModels
{
    [TypeScript]
    public class ReportTileViewModel
    {
        public string Label { get; set; }
        public object Value { get; set; }
        public ReportTypeEnum LinkTo { get; set; }
        public int Trending { get; set; }
    }
}
