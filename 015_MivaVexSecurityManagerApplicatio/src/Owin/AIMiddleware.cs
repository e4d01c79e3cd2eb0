/*
 * Registers the request telemetry middleware on the OWIN pipeline, with an Order value of 0.
 */
using Microsoft.Owin;
using Owin;

namespace MivaVex.SecurityManager.Application.Owin
{
    public class AIMiddleware : IOwinMiddleware
    {
        public int Order => 0;

        public void Attach(IAppBuilder appBuilder)
        {
            appBuilder.Use(typeof(ApplicationInsightsMiddleware));
        }
    }
}
