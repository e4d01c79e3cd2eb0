/*
 * Adds a PATCH send to HttpClient, and a JSON reader for HttpContent that converts either the
 * whole document or one named top-level property to a type.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Where HttpClient already defines PatchAsync(string, HttpContent), C# binds calls to that
        /// instance method instead of this extension.
        /// </summary>
        public static async Task<HttpResponseMessage> PatchAsync(this HttpClient client, string requestUri, HttpContent iContent)
        {
            var method = new HttpMethod("PATCH");
            var request = new HttpRequestMessage(method, requestUri)
            {
                Content = iContent
            };
            var response = new HttpResponseMessage();

            response = await client.SendAsync(request);

            return response;
        }

        /// <summary>
        /// path names one property of the root object, not a nested path: path "value" reads [1,2]
        /// from {"value":[1,2]}.
        /// </summary>
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content, string path = null)
        {
            using (var stream = await content.ReadAsStreamAsync())
            using (var readStream = new System.IO.StreamReader(stream))
            using (var jReader = new JsonTextReader(readStream))
            {
                var jObject = JToken.ReadFrom(jReader);

                return string.IsNullOrEmpty(path)
                    ? jObject.ToObject<T>()
                    : jObject[path].ToObject<T>();
            }
        }
    }
}
