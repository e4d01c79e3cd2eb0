// Stand-in for Microsoft.Owin.Cors' CorsMiddleware (the README names it, section "Stand-ins").
using System.Threading.Tasks;

namespace Microsoft.Owin.Cors
{
    /// <summary>
    /// Allows every origin: a request with an Origin header gets it back as the allowed origin,
    /// with credentials; a preflight (OPTIONS with Access-Control-Request-Method) is answered here
    /// with the asked method and headers allowed, and goes no further.
    /// </summary>
    public class CorsMiddleware : OwinMiddleware
    {
        public CorsMiddleware(OwinMiddleware next, CorsOptions options) : base(next)
        {
        }

        public override Task Invoke(IOwinContext context)
        {
            string origin = context.Request.Headers.Get("Origin");
            if (string.IsNullOrEmpty(origin))
            {
                return Next.Invoke(context);
            }

            context.Response.Headers.Set("Access-Control-Allow-Origin", origin);
            context.Response.Headers.Set("Access-Control-Allow-Credentials", "true");

            string requestedMethod = context.Request.Headers.Get("Access-Control-Request-Method");
            if (context.Request.Method == "OPTIONS" && !string.IsNullOrEmpty(requestedMethod))
            {
                context.Response.Headers.Set("Access-Control-Allow-Methods", requestedMethod);
                string requestedHeaders = context.Request.Headers.Get("Access-Control-Request-Headers");
                if (!string.IsNullOrEmpty(requestedHeaders))
                {
                    context.Response.Headers.Set("Access-Control-Allow-Headers", requestedHeaders);
                }
                context.Response.StatusCode = 200;
                return Task.FromResult<object>(null);
            }

            return Next.Invoke(context);
        }
    }
}
