/*
 * Issues GET requests against one base address and parses response bodies as JSON through the
 * ReadAsJsonAsync extension. Each instance owns an HttpClient that sends the caller's headers by
 * default and is released in Dispose; failures are logged as verbose and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class ODataV3Client : IDisposable
    {
        private readonly HttpClient _client;

        public ODataV3Client(Uri serviceUri, Dictionary<string, string> requestHeaders = null)
        {
            _client = new HttpClient
            {
                BaseAddress = serviceUri
            };
            if (requestHeaders != null)
            {
                foreach (var header in requestHeaders)
                {
                    _client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            }
        }
        
        public async Task<T> GetEntityByUri<T>(string uri)
        {
            try
            {
                var httpContent = await getHttpContent<T>(uri);
                return await httpContent.ReadAsJsonAsync<T>(null);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, isVerbose: true);
                throw;
            }
        }

        public async Task<IEnumerable<T>> GetCollection<T>(string path = "value")
        {
            try
            {
                // The request path is the type's short name, e.g. a T named Site requests "Site"
                // relative to the base address; the list is read from the JSON member named by
                // path.
                var httpContent = await getHttpContent<T>(typeof(T).Name);
                return await httpContent.ReadAsJsonAsync<IEnumerable<T>>(path);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, isVerbose: true);
                throw;
            }
        }

        private async Task<HttpContent> getHttpContent<T>(string requestUri)
        {
            HttpResponseMessage result = await _client.GetAsync(requestUri);
            // Any non-success status becomes a plain Exception carrying only the reason phrase.
            if (!result.IsSuccessStatusCode)
                throw new Exception(result.ReasonPhrase);
            HttpContent httpContent = result.Content;
            return httpContent;
        }

        public void Dispose()
        {
            _client?.Dispose();
        }
    }
}
