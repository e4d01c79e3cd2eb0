using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Values start at None = 0, so a default value reads as no edition.
    /// </summary>
    [TypeScript]
    public enum LEE
    {
        [Description("None")]        None = 0,
        [Description("Enterprise")]       Enterprise =1,
        [Description("Non-Commercial")]    NonCommercial=2,
        [Description("Trial-Period")]     TrialPeriod=3
    }

    
}
