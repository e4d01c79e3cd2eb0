namespace MivaVex.Standard.Linq
{
    /// <summary>
    /// Holds the MivaVex.Standard.Linq namespace, which callers name in a using line but take
    /// nothing from.
    /// </summary>
    internal static class LinqNamespace
    {
    }
}
