namespace MivaVex.SecurityManager.SPO.Utilities.Contracts
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class UtilitiesContractsNamespace
    {
    }
}
