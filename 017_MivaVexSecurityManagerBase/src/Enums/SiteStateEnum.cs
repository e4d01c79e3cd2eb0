/*
 * Holds site states as bits, so one value can hold several, such as Archived and Locked together
 * (18).
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using System;
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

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
        HardDelete = 8,
        /// <summary>
        /// NotDefined is the zero value; Flags ToString shows it by name only when no bit is set.
        /// </summary>
        NotDefined = 0,
        /// <summary>
        /// The states from Locked (16) to GroupNotFound (256) have no Description.
        /// </summary>
        Locked = 16,
        Exempt = 32,
        Suspended = 64,
        AccessDenied = 128,
        GroupNotFound = 256,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Alive")] Active = Alive,
        [Description("Alive")] Normal = Alive,
        /// <summary>
        /// Five names map to SoftDelete (4) and two to HardDelete (8), each repeating its target's
        /// label.
        /// </summary>
        [Description("Soft Deleted")] Deleted = SoftDelete,
        [Description("Soft Deleted")] RecycleBin = SoftDelete,
        [Description("Soft Deleted")] Recycled = SoftDelete,
        [Description("Soft Deleted")] PendingDeletion = SoftDelete,
        [Description("Soft Deleted")] DeletedPreArchive = SoftDelete,
        [Description("Hard Deleted")] DeletedPostArchive = HardDelete,
        [Description("Hard Deleted")] ReadyForDeletion = HardDelete
    }
}
