using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Implicit 0 to 2 by position.
    /// </summary>
    [TypeScript]
    public enum SubscriptionsReportNodeTypeEnum
    {
        Subscription,
        ReportPDF,
        ReportXLSX,

        // Names other parts use for the members above: each stands for the same value.
        Excel = ReportXLSX,
        Pdf = ReportPDF
    }
}
