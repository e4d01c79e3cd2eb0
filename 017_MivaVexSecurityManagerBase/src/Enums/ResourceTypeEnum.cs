/*
 * Two resource kinds; Teams is 0, the default, and only Teams has a label.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum ResourceTypeEnum
    {
        [Description("Microsoft Teams")]
        Teams = 0,
        MicrosoftTeamChannel = 1
    }
}
