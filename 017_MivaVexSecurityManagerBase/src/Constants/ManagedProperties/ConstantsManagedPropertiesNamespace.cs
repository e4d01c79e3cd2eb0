namespace MivaVex.SecurityManager.Base.Constants.ManagedProperties
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Constants.ManagedProperties namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ConstantsManagedPropertiesNamespace
    {
    }
}
