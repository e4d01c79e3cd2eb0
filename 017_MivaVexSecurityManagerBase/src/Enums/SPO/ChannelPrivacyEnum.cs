using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.SPO
{
    /// <summary>
    /// Standard is 0, so an unset value reads as Standard.
    /// </summary>
    [TypeScript]
    public enum ChannelPrivacyEnum
    {
        [Description("Standard")]
        Standard,
        [Description("Private")]
        Private,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Standard")] Public = Standard
    }
}
