namespace MivaVex.SecurityManager.Base.Constants
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Constants namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ConstantsNamespace
    {
    }
}
