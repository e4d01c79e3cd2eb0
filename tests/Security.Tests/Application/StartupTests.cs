using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using MivaVex.SecurityManager.Application;
using MivaVex.SecurityManager.Application.DI;
using Unity;
using Xunit;

namespace Security.Tests.Application
{
    public class StartupTests
    {
        [Fact]
        public void EveryControllerAndHubResolvesFromTheContainer()
        {
            var container = CompositionRoot.Configure();
            var types = typeof(Startup).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && (typeof(ApiController).IsAssignableFrom(t) || typeof(Hub).IsAssignableFrom(t)))
                .ToList();

            var failed = new List<string>();
            foreach (var type in types)
            {
                try
                {
                    Assert.NotNull(container.Resolve(type));
                }
                catch (Exception e)
                {
                    failed.Add($"{type.Name}: {e.GetBaseException().Message}");
                }
            }

            Assert.NotEmpty(types);
            Assert.True(failed.Count == 0, string.Join(Environment.NewLine, failed));
        }

        // SignalR's configuration is the process's own, so the host runs Startup once a process.
        private static readonly Lazy<Func<IDictionary<string, object>, Task>> _app = new Lazy<Func<IDictionary<string, object>, Task>>(() =>
        {
            var builder = new AppBuilder();
            new Startup().Configuration(builder);
            var app = (Func<IDictionary<string, object>, Task>)builder.Build(typeof(Func<IDictionary<string, object>, Task>));

            // The start runs apart from the requests; once it has handed its state over, the front
            // end is started again on a fresh state, which stays initializing without a database.
            SpinWait.SpinUntil(() => SecurityManagerApplication.InitializationState != null, TimeSpan.FromSeconds(60));
            CompositionRoot.Configure().Resolve<SecurityManagerApplication>()
                .StartApplication(new SecurityManagerApplication.ApplicationInitializationState());
            return app;
        });

        // Requests through the pipeline Startup builds, while the front end waits for its database
        // (none is configured here, so the start stays initializing): the product's authorization
        // filter refuses a request without a token (400, the token error); of the actions that need
        // none, only the one marked AllowWithoutInitialization is served, the other gets 503.
        [Theory]
        [InlineData("/authorization-filter-test/guarded", 400)]
        [InlineData("/initialization-filter-test/allowed", 200)]
        [InlineData("/initialization-filter-test/waits", 503)]
        public async Task RequestBeforeInitialization(string path, int expectedStatus)
        {
            var app = _app.Value;
            Assert.True(SecurityManagerApplication.InitializationState.Initializing);

            var context = new OwinContext();
            context.Request.Method = "GET";
            context.Request.Scheme = "http";
            context.Request.Host = new HostString("localhost");
            context.Request.PathBase = PathString.Empty;
            context.Request.Path = new PathString(path);
            context.Request.QueryString = QueryString.Empty;
            context.Request.Protocol = "HTTP/1.1";
            context.Request.Body = Stream.Null;
            context.Request.CallCancelled = CancellationToken.None;
            var body = new MemoryStream();
            context.Response.Body = body;

            await app(context.Environment);

            Assert.Equal(expectedStatus, context.Response.StatusCode);
            Assert.Equal(expectedStatus == 200, System.Text.Encoding.UTF8.GetString(body.ToArray()).Contains("served"));
        }
    }
}
