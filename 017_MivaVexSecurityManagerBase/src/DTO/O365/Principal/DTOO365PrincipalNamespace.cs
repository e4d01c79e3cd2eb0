namespace MivaVex.SecurityManager.Base.DTO.O365.Principal
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class DTOO365PrincipalNamespace
    {
    }
}
