// Stand-in for Microsoft.Owin.Cors' CorsExtensions (the README names it, section "Stand-ins").
using Microsoft.Owin.Cors;

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(typeof(CorsMiddleware), options);
        }
    }
}
