namespace MivaVex.SecurityManager.SPO.Crawling
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class CrawlingNamespace
    {
    }
}
