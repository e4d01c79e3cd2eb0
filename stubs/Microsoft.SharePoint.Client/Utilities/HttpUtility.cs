// Stand-in for Microsoft.SharePoint.Client.Utilities.HttpUtility of the SharePoint client object
// model, which no registry here serves. The README names it.
namespace Microsoft.SharePoint.Client.Utilities
{
    public static class HttpUtility
    {
        /// <summary>Decodes a URL key or value: percent escapes and '+' for a space.</summary>
        public static string UrlKeyValueDecode(string keyOrValueToDecode)
        {
            return keyOrValueToDecode == null ? null : System.Uri.UnescapeDataString(keyOrValueToDecode.Replace('+', ' '));
        }
    }
}
