// Stand-in for Microsoft.Owin.Host.SystemWeb's OWIN environment (the README names it, section "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// The OWIN environment of one request, taken from its HttpContext. Response status and headers
    /// are handed to the HttpResponse when the body is first written, flushed or the request ends,
    /// after the callbacks registered through server.OnSendingHeaders.
    /// </summary>
    internal class OwinEnvironment
    {
        private readonly HttpContext _context;
        private readonly List<Tuple<Action<object>, object>> _onSendingHeaders = new List<Tuple<Action<object>, object>>();
        private bool _headersSent;

        public OwinEnvironment(HttpContext context)
        {
            _context = context;
            HttpRequest request = context.Request;

            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys)
            {
                requestHeaders[key] = request.Headers.GetValues(key);
            }

            string pathBase = request.ApplicationPath == "/" ? string.Empty : request.ApplicationPath;
            string path = request.AppRelativeCurrentExecutionFilePath.Substring(1) + request.PathInfo;
            string rawUrl = request.RawUrl;
            int query = rawUrl.IndexOf('?');

            // Unlike Katana's SystemWeb host, which reads and writes HttpContext.User through
            // server.User, this stub stores a snapshot of context.User taken here, so a principal
            // set under that key later never reaches HttpContext.User. owin.ResponseStatusCode is
            // also absent until middleware sets it, and SendHeaders then leaves the HttpResponse's
            // own status unchanged.
            Dictionary = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "owin.Version", "1.0" },
                // Mono's HttpResponse has no ClientDisconnectedToken: a token never cancelled.
                { "owin.CallCancelled", CancellationToken.None },
                { "owin.RequestMethod", request.HttpMethod },
                { "owin.RequestScheme", request.Url.Scheme },
                { "owin.RequestProtocol", request.ServerVariables["SERVER_PROTOCOL"] ?? "HTTP/1.1" },
                { "owin.RequestPathBase", pathBase },
                { "owin.RequestPath", path },
                { "owin.RequestQueryString", query < 0 ? string.Empty : rawUrl.Substring(query + 1) },
                { "owin.RequestHeaders", requestHeaders },
                { "owin.RequestBody", request.InputStream },
                { "owin.ResponseHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) },
                { "owin.ResponseBody", new ResponseStream(this, context.Response) },
                { "server.RemoteIpAddress", request.UserHostAddress },
                { "server.LocalIpAddress", request.ServerVariables["LOCAL_ADDR"] },
                { "server.LocalPort", request.Url.Port.ToString() },
                { "server.IsLocal", request.IsLocal },
                { "server.User", context.User },
                { "server.OnSendingHeaders", new Action<Action<object>, object>((callback, state) => _onSendingHeaders.Add(Tuple.Create(callback, state))) },
                { "host.AppName", System.Web.Hosting.HostingEnvironment.SiteName },
                { "System.Web.HttpContextBase", new HttpContextWrapper(context) },
            };
        }

        public IDictionary<string, object> Dictionary { get; }

        /// <summary>
        /// Hands status and headers to the HttpResponse once, before the body's first bytes.
        /// </summary>
        public void SendHeaders()
        {
            if (_headersSent)
            {
                return;
            }
            _headersSent = true;

            for (int i = _onSendingHeaders.Count - 1; i >= 0; i--)
            {
                _onSendingHeaders[i].Item1(_onSendingHeaders[i].Item2);
            }

            HttpResponse response = _context.Response;
            object status;
            if (Dictionary.TryGetValue("owin.ResponseStatusCode", out status))
            {
                response.StatusCode = (int)status;
            }
            object reason;
            if (Dictionary.TryGetValue("owin.ResponseReasonPhrase", out reason) && reason != null)
            {
                response.StatusDescription = (string)reason;
            }

            var headers = (IDictionary<string, string[]>)Dictionary["owin.ResponseHeaders"];
            foreach (var header in headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentType = header.Value.FirstOrDefault();
                    continue;
                }
                foreach (string value in header.Value)
                {
                    response.AppendHeader(header.Key, value);
                }
            }
        }

        public void Complete()
        {
            SendHeaders();
        }
    }
}
