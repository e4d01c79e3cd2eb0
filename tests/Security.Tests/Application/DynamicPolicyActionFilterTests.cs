using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using Owin;
using Xunit;

namespace Security.Tests.Application
{
    public class DynamicPolicyActionFilterTests
    {
        // A request through the OWIN pipeline into Web API, with the product's authorization filter
        // set as the start sets it: without a token it is refused (400, the token error) before the
        // action runs; an action marked AllowAnonymous is served without one.
        [Theory]
        [InlineData("/authorization-filter-test/guarded", 400)]
        [InlineData("/authorization-filter-test/anonymous", 200)]
        public async Task RequestWithoutToken_IsRefusedUnlessAnonymousIsAllowed(string path, int expectedStatus)
        {
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            config.Filters.Add(new DynamicPolicyActionFilter(null, null, null));
            var builder = new AppBuilder();
            builder.UseWebApi(config);
            var app = (Func<IDictionary<string, object>, Task>)builder.Build(typeof(Func<IDictionary<string, object>, Task>));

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
