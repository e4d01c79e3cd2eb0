// Stand-in for Microsoft.Owin.Host.SystemWeb's OwinHttpModule (the README names it, section "Stand-ins").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Microsoft.Owin.Builder;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// Registered in Web.config (system.web/httpModules). The first request builds the OWIN
    /// pipeline from the startup class: appSettings "owin:AppStartup" names its type, else the
    /// assembly attribute OwinStartup of a bin assembly does; its Configuration(IAppBuilder) is
    /// called once. Each request is handed to an asynchronous handler that runs it through the
    /// pipeline with the OWIN environment taken from its HttpContext; a request that reaches the
    /// end of the pipeline unhandled is answered 404.
    /// </summary>
    public class OwinHttpModule : IHttpModule
    {
        private const string NotHandledKey = "Microsoft.Owin.Host.SystemWeb.NotHandled";
        private static readonly object _lock = new object();
        private static readonly CancellationTokenSource _appDisposing = new CancellationTokenSource();
        private static AppFunc _appFunc;

        public void Init(HttpApplication context)
        {
            context.PostMapRequestHandler += (sender, e) => ((HttpApplication)sender).Context.Handler = new OwinHttpHandler();
        }

        public void Dispose()
        {
        }

        private static AppFunc getAppFunc()
        {
            lock (_lock)
            {
                if (_appFunc == null)
                {
                    var builder = new AppBuilder();
                    builder.Properties["host.AppName"] = HostingEnvironment.SiteName ?? AppDomain.CurrentDomain.FriendlyName;
                    builder.Properties["host.OnAppDisposing"] = _appDisposing.Token;
                    builder.Properties["builder.DefaultApp"] = new AppFunc(env =>
                    {
                        env[NotHandledKey] = true;
                        return Task.FromResult<object>(null);
                    });

                    Type startupType = findStartupType();
                    MethodInfo configuration = startupType.GetMethod("Configuration", new[] { typeof(global::Owin.IAppBuilder) });
                    configuration.Invoke(configuration.IsStatic ? null : Activator.CreateInstance(startupType), new object[] { builder });

                    _appFunc = (AppFunc)builder.Build(typeof(AppFunc));
                }
                return _appFunc;
            }
        }

        private static Type findStartupType()
        {
            string typeName = ConfigurationManager.AppSettings["owin:AppStartup"];
            if (!string.IsNullOrEmpty(typeName))
            {
                return BuildManager.GetType(typeName, false) ?? Type.GetType(typeName, true);
            }

            var startup = BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .SelectMany(a => a.GetCustomAttributes<OwinStartupAttribute>())
                .FirstOrDefault();
            if (startup == null)
            {
                throw new InvalidOperationException("No OWIN startup class: set appSettings owin:AppStartup or the assembly attribute OwinStartup.");
            }
            return startup.StartupType;
        }

        internal static async Task RunRequest(HttpContext context)
        {
            var environment = new OwinEnvironment(context);

            await getAppFunc()(environment.Dictionary);

            if (environment.Dictionary.ContainsKey(NotHandledKey))
            {
                environment.Dictionary["owin.ResponseStatusCode"] = 404;
            }

            environment.Complete();
        }
    }
}
