namespace MivaVex.SecurityManager.SPO
{
    /// <summary>
    /// How principals are scanned: as they stand, or with directory groups as domain groups.
    /// </summary>
    public enum ScanMode
    {
        Standard = 0,
        DomainGroups = 1
    }
}
