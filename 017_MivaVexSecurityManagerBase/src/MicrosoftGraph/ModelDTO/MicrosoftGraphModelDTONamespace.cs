namespace MivaVex.SecurityManager.Base.MicrosoftGraph.ModelDTO
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.MicrosoftGraph.ModelDTO namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class MicrosoftGraphModelDTONamespace
    {
    }
}
