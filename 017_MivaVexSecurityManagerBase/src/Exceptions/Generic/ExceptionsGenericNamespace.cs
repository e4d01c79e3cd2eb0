namespace MivaVex.SecurityManager.Base.Exceptions.Generic
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class ExceptionsGenericNamespace
    {
    }
}
