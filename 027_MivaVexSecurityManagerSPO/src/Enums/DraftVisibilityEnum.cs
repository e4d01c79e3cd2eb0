namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Specifies the visibility of a minor version.
    /// </summary>
    public enum DraftVisibilityEnum
    {
        /// <summary>
        /// Only users with Manage Lists permission can see the minor version.
        /// </summary>
        Approver,

        /// <summary>
        /// An author can see only his own minor versions.
        /// </summary>
        Author,

        /// <summary>
        /// All users can see all the minor versions.
        /// </summary>
        Reader,
    }
}
