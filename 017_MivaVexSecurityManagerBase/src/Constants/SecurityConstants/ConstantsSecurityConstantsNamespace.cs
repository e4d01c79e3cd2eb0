namespace MivaVex.SecurityManager.Base.Constants.SecurityConstants
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Constants.SecurityConstants namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ConstantsSecurityConstantsNamespace
    {
    }
}
