namespace MivaVex.SecurityManager.Base.Interfaces.Voyager
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class InterfacesVoyagerNamespace
    {
    }
}
