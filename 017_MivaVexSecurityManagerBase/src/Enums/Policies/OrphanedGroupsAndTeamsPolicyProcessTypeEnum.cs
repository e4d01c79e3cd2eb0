namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Numbering starts at 1. The labels describe the process, while the member names count stages.
    /// </summary>
    [TypeScript]
    public enum OrphanedGroupsAndTeamsPolicyProcessTypeEnum
    {
        [Description("Ask Specific Users to Assign New Owners")]
        SingleStage = 1,

        [Description("Ask Members to Suggest New Owners")]
        TwoStage = 2,

        [Description("Automatically Assign New Owners")]
        Automatic = 3,
        ScanOnly = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Ask Members to Suggest New Owners")] ControlAndUserExpiration = TwoStage
    }
}
