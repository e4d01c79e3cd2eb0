namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Value of the unique permission selection filter; 1 keeps only objects with unique
    /// permissions, the default the permissions matrix sets.
    /// </summary>
    [TypeScript]
    public enum UniquePermissionSelectionFilterEnum
    {
        OnlyObjectsWithUniquePermissions = 1
    }
}
