using System;
using System.IO;
using System.Threading.Tasks;
using MivaVex.SecurityManager.SPO.Exceptions;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    /// <summary>
    /// Page sizes, delta tokens and photo reading shared by the loaders.
    /// </summary>
    public abstract partial class GraphLoaderBase
    {
        /// <summary>
        /// Retry count handed to executeRequestAsync for the single-object reads of the tenant
        /// loader.
        /// </summary>
        protected const int CREATE_OPERATION_TIMEOUT_IN_S = 60;

        /// <summary>
        /// Largest $top the directory takes for users and groups.
        /// </summary>
        private const int DirectoryMaxPageSize = 999;

        /// <summary>
        /// Page size for a data set: the directory's largest page for users and groups, capped by
        /// maxPageSize (for example 700 ids for getByIds).
        /// </summary>
        protected Task<int> GetDataSetPageSize(string dataSet, int maxPageSize = DirectoryMaxPageSize)
        {
            return Task.FromResult(Math.Min(DirectoryMaxPageSize, maxPageSize));
        }

        /// <summary>
        /// The value of the $deltatoken query parameter of a delta link, as it stands there;
        /// null when the link has none.
        /// </summary>
        protected static string ExtractDeltaTokenFromString(string deltaLink)
        {
            if (string.IsNullOrEmpty(deltaLink))
                return null;

            const string name = "$deltatoken=";
            foreach (var part in deltaLink.Substring(deltaLink.IndexOf('?') + 1).Split('&'))
            {
                if (part.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                    return part.Substring(name.Length);
            }
            return null;
        }

        /// <summary>
        /// Reads the photo stream from its start into a base64 string.
        /// </summary>
        protected static async Task<string> PhotoToBase64(Stream photoStream)
        {
            if (!photoStream.CanSeek)
                throw new MemoryStreamNotSeekableException("The photo stream cannot be read from its start.");

            photoStream.Seek(0, SeekOrigin.Begin);
            using (var memoryStream = new MemoryStream())
            {
                await photoStream.CopyToAsync(memoryStream);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}
