using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Implicit positional values from 0; append new controls at the end to keep stored values
    /// stable.
    /// </summary>
    [TypeScript]
    public enum ReportControlTypeEnum
    {
        TreeGrid,
        QuickGrid,
        CompositeReport,
        PivotGrid,
        CustomReport,
        NetworkGraph
    }
}
