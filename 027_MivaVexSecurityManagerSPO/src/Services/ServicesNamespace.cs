namespace MivaVex.SecurityManager.SPO.Services
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class ServicesNamespace
    {
    }
}
