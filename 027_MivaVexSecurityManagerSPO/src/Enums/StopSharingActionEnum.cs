namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// An enumeration of available actions to cease sharing a <see cref="SPObject"/>
    /// </summary>
    public enum StopSharingActionEnum
    {
        /// <summary>
        /// Selects which sharing is removed; SingleSelect is the default value 0.
        /// </summary>
        SingleSelect,
        WithEveryone,
        WithExternalUsers,
    }
}
