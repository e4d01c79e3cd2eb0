namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Numbering starts at 1, and 0 is not a named type.
    /// </summary>
    [TypeScript]
    public enum UserCollaborationTypeFilterEnum
    {
        [Description("chat")]
        Chat = 1,

        [Description("call")]
        Call = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("call")] Calls = Call,
        [Description("chat")] Messages = Chat
    }
}
