namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The values are bit flags, and a site type can combine them.
    /// </summary>
    [TypeScript]
    [Flags]
    public enum SiteTypeEnum
    {
        /// <summary>
        /// None has an empty label and equals 0, meaning no type bit is set.
        /// </summary>
        [Description("")]
        None = 0,

        [Description("Site")]
        ClassicSite = 1,

        [Description("Microsoft 365 Group")]
        Group = 2,

        [Description("OneDrive")]
        OneDrive = 4,

        [Description("Private Channel")]
        PrivateChannel = 8,

        [Description("Microsoft Team")]
        Team = 16,

        [Description("Yammer")]
        Yammer = 32,

        /// <summary>
        /// GroupWithYammer is 34, which is Group (2) | Yammer (32), not a separate bit.
        /// </summary>
        [Description("Microsoft 365 Group With Yammer")]
        GroupWithYammer = 34,
    }
}
