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
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.SystemJobs;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Tenants;
using Unity;
using Xunit;

namespace Security.Tests.Application
{
    public class StartupTests
    {
        [Fact]
        public void EveryControllerAndHubResolvesFromTheContainer()
        {
            var container = Container;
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

        // SignalR's configuration and GraphLoaderFactory's loaders are the process's own, so the
        // host runs Startup once a process; the tests share the container it builds, which the
        // test controller takes in through a request.
        private static readonly Lazy<Func<IDictionary<string, object>, Task>> _app = new Lazy<Func<IDictionary<string, object>, Task>>(() =>
        {
            var builder = new AppBuilder();
            new Startup().Configuration(builder);
            var app = (Func<IDictionary<string, object>, Task>)builder.Build(typeof(Func<IDictionary<string, object>, Task>));

            // The start runs apart from the requests; once it has handed its state over, the front
            // end is started again on a fresh state, which stays initializing without a database.
            SpinWait.SpinUntil(() => SecurityManagerApplication.InitializationState != null, TimeSpan.FromSeconds(60));
            send(app, "/api/initialization-filter-test/allowed").GetAwaiter().GetResult();
            InitializationFilterTestController.Container.Resolve<SecurityManagerApplication>()
                .StartApplication(new SecurityManagerApplication.ApplicationInitializationState());
            return app;
        });

        private static IUnityContainer Container
        {
            get
            {
                _ = _app.Value;
                return InitializationFilterTestController.Container;
            }
        }

        // What the two starts hand on once a database is there: the workers subscribe through the
        // container CompositionRoot gave them, the task master's publishers resolve, and the job
        // factory builds every job type that has a job class.
        [Fact]
        public void StartsJoinTheWorkersAndJobs()
        {
            var container = Container;

            MivaVex.SecurityManager.ExportQueueWorker.Startup.Configure();
            WorkerHandlerConfiguration.Configure(container);
            MivaVex.SecurityManager.Office365UsersWorker.Startup.Configure();
            MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Startup.Configure();
            MivaVex.SecurityManager.Office365GroupsWorker.Startup.Configure();
            MivaVex.SecurityManager.SharePointWorker.Startup.Configure();
            MivaVex.SecurityManager.AutoDiscoverWorker.Startup.Configure();
            MivaVex.SecurityManager.TaskMaster.Startup.Configure();
            MivaVex.SecurityManager.UnusedContentWorker.Startup.Configure();
            Assert.NotNull(container.Resolve<MivaVex.SecurityManager.TaskMaster.TaskMasterPublisher>());

            var jobFactory = container.Resolve<IJobFactory>();
            foreach (var type in Enum.GetValues(typeof(PersistedJobTypeEnum)).Cast<PersistedJobTypeEnum>().Distinct())
            {
                if (type == PersistedJobTypeEnum.AuditLogCollector || type == PersistedJobTypeEnum.GraphGroupsSync)
                {
                    Assert.Throws<ArgumentOutOfRangeException>(() => jobFactory.CreateJob(type));
                }
                else
                {
                    Assert.NotNull(jobFactory.CreateJob(type));
                }
            }
        }

        // Requests through the pipeline Startup builds, while the front end waits for its database
        // (none is configured here, so the start stays initializing): the product's authorization
        // filter refuses a request without a token (400, the token error); of the actions that need
        // none, only the one marked AllowWithoutInitialization is served, the other gets 503. The
        // routes stand under /api only.
        [Theory]
        [InlineData("/api/authorization-filter-test/guarded", 400)]
        [InlineData("/api/initialization-filter-test/allowed", 200)]
        [InlineData("/api/initialization-filter-test/waits", 503)]
        [InlineData("/authorization-filter-test/guarded", 404)]
        public async Task RequestBeforeInitialization(string path, int expectedStatus)
        {
            var app = _app.Value;
            Assert.True(SecurityManagerApplication.InitializationState.Initializing);

            var context = await send(app, path);

            Assert.Equal(expectedStatus, context.Response.StatusCode);
            Assert.Equal(expectedStatus == 200, System.Text.Encoding.UTF8.GetString(((MemoryStream)context.Response.Body).ToArray()).Contains("served"));
        }

        private class TenantContext : IPointAuthenticationContext
        {
            public Guid TenantGuid { get; } = Guid.NewGuid();
            public CancellationTokenSource CancellationTokenSource { get; set; }
            public AzureCloudEnvironment AzureEnvironment => default;
            public IPointAccessToken GetGraphApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetManagementActivityApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetOutlookApiAccessToken() => throw new NotSupportedException();
            public Microsoft.IdentityModel.Clients.ActiveDirectory.TokenCache TokenCache => null;
            public Microsoft.SharePoint.Client.ClientContext GetClientContext(string url) => throw new NotSupportedException();
            public IPointAccessToken GetBearerAccessToken(string resource) => throw new NotSupportedException();
        }

        /// <summary>Plays Graph for each tenant: its root site's web URL names the tenant.</summary>
        private class TenantGraph : System.Net.Http.HttpMessageHandler, IGraphServiceClientFactory
        {
            private Guid _tenant;

            protected override Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
                => Task.FromResult(new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new System.Net.Http.StringContent("{\"webUrl\":\"https://" + _tenant + ".sharepoint.com\"}") });

            public Microsoft.Graph.GraphServiceClient CreateGraphServiceClient(IPointAuthenticationContext context, bool useBetaEndpoint = false)
                => new Microsoft.Graph.GraphServiceClient(new System.Net.Http.HttpClient(new TenantGraph { _tenant = context.TenantGuid }));
        }

        // The SharePoint root URL that the start's tenant properties cache keeps is each tenant's
        // own: a second tenant does not get the first one's.
        [Fact]
        public async Task TenantPropertiesCacheAnswersEachTenantItsOwnRootUrl()
        {
            var container = Container;
            var graph = container.Resolve<IGraphServiceClientFactory>();
            container.RegisterInstance<IGraphServiceClientFactory>(new TenantGraph());
            try
            {
                var cache = container.Resolve<ITenantPropertiesCache>();
                TenantContext first = new TenantContext(), second = new TenantContext();

                Assert.Equal($"https://{first.TenantGuid}.sharepoint.com", await cache.GetSharePointRootUrl(first));
                Assert.Equal($"https://{second.TenantGuid}.sharepoint.com", await cache.GetSharePointRootUrl(second));
            }
            finally
            {
                container.RegisterInstance(graph);
            }
        }

        // A client that takes gzip gets the served body gzipped.
        [Fact]
        public async Task ServedBodyIsGzippedWhenAccepted()
        {
            var context = await send(_app.Value, "/api/initialization-filter-test/allowed", acceptEncoding: "gzip");

            Assert.Equal(200, context.Response.StatusCode);
            Assert.Equal("gzip", context.Response.Headers["Content-Encoding"]);
            var body = new MemoryStream(((MemoryStream)context.Response.Body).ToArray());
            using (var reader = new StreamReader(new System.IO.Compression.GZipStream(body, System.IO.Compression.CompressionMode.Decompress)))
            {
                Assert.Contains("served", reader.ReadToEnd());
            }
        }

        private static async Task<OwinContext> send(Func<IDictionary<string, object>, Task> app, string path, string acceptEncoding = null)
        {
            var context = new OwinContext();
            if (acceptEncoding != null)
            {
                context.Request.Headers["Accept-Encoding"] = acceptEncoding;
            }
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
            return context;
        }
    }
}
