namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    /// <summary>
    /// Enabled is 0, so an unset value reads as Enabled rather than Unknown.
    /// </summary>
    public enum DomainPICStatusEnum
    {
        /// <summary>
        /// Status PIC Enabled
        /// </summary>
        Enabled = 0,

        /// <summary>
        /// Status PIC Disabled
        /// </summary>
        Disabled = 1,

        /// <summary>
        /// Status PIC Pending Enabled
        /// </summary>
        PendingEnabled = 2,

        /// <summary>
        /// Status PIC Pending Disabled
        /// </summary>
        PendingDisabled = 3,

        /// <summary>
        /// Status PIC Unknown - indicated an error state
        /// </summary>
        Unknown = 4
    }
}
