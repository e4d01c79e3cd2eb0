namespace MivaVex.SecurityManager.Base.Generators
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class GeneratorsNamespace
    {
    }
}
