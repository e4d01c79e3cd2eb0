/*
 * Bit flags for actions on inactive content: Keep 1, Archive 2 and Delete 4, plus named
 * combinations; values may be ORed together.
 */
using System;
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [Flags]
    [TypeScript]
    public enum InactiveContentActionsEnum
    {
        /// <summary>
        /// No member is 0, so the default value has no name.
        /// </summary>
        [Description("Keep")]       Keep = 0x01,
        [Description("Archive")]    Archive = 0x02,
        [Description("Keep and Archive")]    KeepAndArchive = (Archive | Keep),
        [Description("Delete")]     Delete = 0x04,
        [Description("Keep and Delete")]     KeepAndDelete = (Delete | Keep),
        /// <summary>
        /// 1 | 2 | 4 gives 7; Archive | Delete, which is 6, has no named member.
        /// </summary>
        [Description("Keep, Archive and Delete")]     KeepArchiveAndDelete= (Keep | Archive | Delete),

        // Names other parts use for the members above: each stands for the same value.
        [Description("Archive")] Archived = Archive,
        [Description("Archive")] ArchivedReadOnly = Archive,
        [Description("Delete")] Deleted = Delete,
        [Description("Keep")] KeepActive = Keep,
        [Description("Keep")] Kept = Keep,
        [Description("Keep")] Marked_Active = Keep,
        /// <summary>
        /// PointWorkspaces, DocumentWorkspace and Teams are aliases of the single flags Keep,
        /// Archive and Delete.
        /// </summary>
        [Description("Keep")] PointWorkspaces = Keep,
        [Description("Archive")] DocumentWorkspace = Archive,
        [Description("Delete")] Teams = Delete
    }
}
