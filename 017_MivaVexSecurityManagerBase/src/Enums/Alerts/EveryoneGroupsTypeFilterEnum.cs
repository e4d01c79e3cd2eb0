namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using System;
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    [Flags]
    public enum EveryoneGroupsTypeFilterEnum
    {
        None = 0,
        [Description("Everyone")]
        Everyone = 1,
        [Description("Everyone except external users")]
        EveryoneExceptExternalUsers = 2,
        /// <summary>
        /// All is 1 | 2 = 3.
        /// </summary>
        All = Everyone | EveryoneExceptExternalUsers,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Everyone except external users")] EveryoneExceptGuests = EveryoneExceptExternalUsers
    }
}
