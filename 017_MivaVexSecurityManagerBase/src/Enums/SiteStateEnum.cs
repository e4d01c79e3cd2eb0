namespace MivaVex.SecurityManager.Base.Enums
{
    using System;
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// This is a flags enum, so a site can carry several states combined, for example Archived |
    /// SoftDelete = 6.
    /// </summary>
    [Flags]
    [TypeScript]
    public enum SiteStateEnum
    {
        [Description("Alive")]
        Alive = 1,

        [Description("Archived")]
        Archived = 2,

        [Description("Soft Deleted")]
        SoftDelete = 4,

        [Description("Hard Deleted")]
        HardDelete = 8
    }
}
