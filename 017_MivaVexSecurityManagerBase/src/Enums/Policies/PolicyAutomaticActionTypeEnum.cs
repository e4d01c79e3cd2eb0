/*
 * Lists seven automatic policy actions, numbered 1 to 7, with labels on the first five and many
 * further names for them.
 */
namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum PolicyAutomaticActionTypeEnum
    {
        /// <summary>
        /// None is 1, not 0, so a default-initialized value is 0, which matches no member and
        /// prints as "0".
        /// </summary>
        [Description("No Change")]
        None = 1,

        [Description("Reassign Task")]
        ReassignTask = 2,

        [Description("Automatically Remove Owners")]
        RemoveOwners = 3,

        [Description("Automatically Archive")]
        ArchiveResource = 4,

        [Description("Automatically Delete")]
        DeleteResource = 5,
        /// <summary>
        /// SiteOptions (6) and RevokeGuestUsers (7) have no Description and no extra names.
        /// </summary>
        SiteOptions = 6,
        RevokeGuestUsers = 7,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Reassign Task")] Delegate = ReassignTask,
        [Description("Reassign Task")] TaskAndReassignTask = ReassignTask,
        [Description("Automatically Archive")] ArchiveSite = ArchiveResource,
        [Description("Automatically Archive")] TaskAndLock = ArchiveResource,
        /// <summary>
        /// DeleteSite, Delete, DeleteUserFromAad and TaskAndSoftDelete all equal 5 and carry its
        /// label, so 5 reads "Automatically Delete" under any of them.
        /// </summary>
        [Description("Automatically Delete")] DeleteSite = DeleteResource,
        [Description("Automatically Delete")] Delete = DeleteResource,
        [Description("Automatically Delete")] DeleteUserFromAad = DeleteResource,
        [Description("Automatically Delete")] TaskAndSoftDelete = DeleteResource,
        [Description("Automatically Remove Owners")] TaskAndRemoveOwners = RemoveOwners,
        [Description("No Change")] TaskOnly = None,
        [Description("No Change")] NotifyGroupOwnersOnly = None
    }
}
