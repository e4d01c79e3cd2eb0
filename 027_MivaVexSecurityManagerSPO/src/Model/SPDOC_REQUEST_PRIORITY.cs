namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// How many attempts a query gets, by how much it matters; it is handed to
    /// ExecuteQueryCustomMivaVex as its retry count.
    /// </summary>
    internal static class SPDOC_REQUEST_PRIORITY
    {
        /// <summary>
        /// Fewer tries than the default of 5: a low-priority change gives up sooner when throttled.
        /// </summary>
        public const int LowPriority = 3;
    }
}
