/*
 * Configures and maps SignalR with Order 1. One JsonSerializer using SignalRContractResolver is
 * registered and returned on every resolve as SignalR's serializer. Connection timeouts are set,
 * and CORS allowing any origin is added before the SignalR endpoints.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Cors;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Owin;
using System;
using System.Net.Http.Formatting;

namespace MivaVex.SecurityManager.Application.Owin
{
    public class SignalRMiddleware : IOwinMiddleware
    {
        public int Order => 1;

        public void Attach(IAppBuilder appBuilder)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new Insights.Application.OwinMiddleware.SignalRContractResolver();
            JsonSerializer serializer = JsonSerializer.Create(settings);

            GlobalHost.DependencyResolver.Register(
                typeof(JsonSerializer),
                () => serializer);

            GlobalHost.Configuration.DisconnectTimeout = new TimeSpan(0, 0, 60);
            // Set after DisconnectTimeout, because setting that resets KeepAlive to a third of it;
            // 5 seconds stays within the 20 seconds that a third of 60 allows.
            GlobalHost.Configuration.KeepAlive = new TimeSpan(0, 0, 5);

            appBuilder.UseCors(CorsOptions.AllowAll);
            appBuilder.MapSignalR();
        }
    }
}
