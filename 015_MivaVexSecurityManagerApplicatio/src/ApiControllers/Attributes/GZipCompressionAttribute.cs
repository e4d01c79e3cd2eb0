/*
 * Action filter that gzip-compresses successful responses when the request's Accept-Encoding lists
 * gzip. The original content stream is read once and wrapped in PushStreamContent, so compression
 * happens while the response is written out, not while the filter runs.
 */
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using System.Linq;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    public class GZipCompressionAttribute : ActionFilterAttribute
    {
        public override async Task OnActionExecutedAsync(HttpActionExecutedContext actContext, CancellationToken token)
        {
            // Needs an exact "gzip" entry and a successful response with content; anything else is
            // left untouched.
            if (!actContext.Request.Headers.AcceptEncoding.Any(x => x.Value == "gzip")
                || actContext.Response == null
                || !actContext.Response.IsSuccessStatusCode
                || actContext.Response.Content == null)
            {
                await base.OnActionExecutedAsync(actContext, token);
                return;
            }

            // The stream and content type are captured before Content is replaced, because the old
            // content object is no longer reachable afterwards.
            var contentStream = await actContext.Response.Content.ReadAsStreamAsync();
            var streamContentType = actContext.Response.Content.Headers.ContentType;

            if (contentStream == null)
            {
                await base.OnActionExecutedAsync(actContext, token);
                return;
            }

            actContext.Response.Content = new PushStreamContent(async (stream, content, context) =>
            {
                // Disposing the GZipStream writes the gzip trailer and closes the output stream,
                // which completes the push; the source stream is disposed too.
                using (contentStream)
                using (var zipStream = new GZipStream(stream, CompressionLevel.Optimal))
                {
                    await contentStream.CopyToAsync(zipStream);
                }
            }, streamContentType);

            // Tells the client that the body must be decompressed.
            actContext.Response.Content.Headers.Add("Content-encoding", "gzip");
        }
    }
}
