namespace MivaVex.SecurityManager.Base.DTO.RbsConfiguration
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class DTORbsConfigurationNamespace
    {
    }
}
