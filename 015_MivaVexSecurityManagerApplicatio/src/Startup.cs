/*
 * Runs once at host start. It builds the container, configures Web API and attaches the
 * middleware. It then starts database setup and application start on a thread-pool task, and ties
 * the application's disposal to host shutdown. Only the database and start-up work is deferred:
 * routes, filters and middleware are already in place when Configuration returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Filters;
using Microsoft.Owin;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Dispatchers;
using MivaVex.SecurityManager.Application.DI;
using MivaVex.SecurityManager.Application.Logger;
using MivaVex.SecurityManager.Application.Owin;
using MivaVex.SecurityManager.Base;
using Owin;
using Unity;

[assembly: OwinStartup(typeof(MivaVex.SecurityManager.Application.Startup))]

namespace MivaVex.SecurityManager.Application
{
    /// <summary>
    /// The OWIN startup class the host calls once. Builds the container, serves Web API from it
    /// under /api behind every IOwinMiddleware of this assembly (in Order), then sets up the
    /// database and starts the front end, or the background processes where IsBeAppService is
    /// set, apart from the requests: until then the filters answer by the initialization state.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var container = CompositionRoot.Configure();

            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes(new CentralizedPrefixProvider("api"));
            // Add, not replace, so both loggers receive each exception that Web API logs, and
            // neither displaces the other.
            config.Services.Add(typeof(IExceptionLogger), new LogManagerLogger());
            config.Services.Add(typeof(IExceptionLogger), new AnalyticMonitorLogger());
            config.DependencyResolver = container.Resolve<HttpDependencyResolver>();
            // Index 0 puts this rule ahead of the default bindings, so CancellationToken
            // parameters are bound by OwinCancellationTokenBinding.
            config.ParameterBindingRules.Insert(0, typeof(CancellationToken), descriptor => new OwinCancellationTokenBinding(descriptor));
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CustomMivaVexPointContractResolver();
            // Web API runs authorization filters before action and exception filters whatever
            // their place in this list, so this policy check comes first; filters of the same kind
            // keep the order in which they are added here.
            config.Filters.Add(container.Resolve<IAuthorizationFilter>("DynamicPolicyActionFilter"));
            config.Filters.Add(new CheckPaaSApplicationInitializedAttribute());
            config.Filters.Add(new ActionFilterDispatcher(config.DependencyResolver));
            config.Filters.Add(container.Resolve<ExceptionsHandlingFilterAttribute>());
            config.Filters.Add(new CheckModelStateFilterAttribute());
            config.Filters.Add(new SyncContextRemoverAttribute());
            config.Filters.Add(new GZipCompressionAttribute());

            // Every concrete IOwinMiddleware class in this assembly is resolved from the container
            // and attached in ascending Order; because this happens before UseWebApi, each one
            // sits ahead of Web API in the OWIN pipeline.
            var middlewares = typeof(Startup).Assembly.GetTypes()
                .Where(t => typeof(IOwinMiddleware).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IOwinMiddleware)container.Resolve(t))
                .OrderBy(m => m.Order);
            foreach (var middleware in middlewares)
            {
                middleware.Attach(app);
            }
            app.UseWebApi(config);

            var application = container.Resolve<SecurityManagerApplication>();
            var initializationState = new SecurityManagerApplication.ApplicationInitializationState();
            Task.Run(() =>
            {
                container.Resolve<DatabaseManager>().SetupDatabaseOnOneInstance(initializationState);
                // Either start path runs only after SetupDatabaseOnOneInstance has returned.
                if (AppConstants.IsBeAppService)
                {
                    application.StartBackgroundProcesses(initializationState);
                }
                else
                {
                    application.StartApplication(initializationState);
                }
            });

            // Without a host.OnAppDisposing token the fallback is CancellationToken.None, which
            // never cancels, so this registration then never calls Dispose at shutdown.
            var appDisposing = app.Properties.TryGetValue("host.OnAppDisposing", out var token) ? (CancellationToken)token : CancellationToken.None;
            appDisposing.Register(application.Dispose);
        }
    }
}
