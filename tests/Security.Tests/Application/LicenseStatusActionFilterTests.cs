using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using Xunit;

namespace Security.Tests.Application
{
    public class LicenseStatusActionFilterTests
    {
        // No licence is installed here: the licence check stays in force and the request is
        // answered 403 before the action runs.
        [Fact]
        public void WithoutLicence_RequestIsForbidden()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/settings");
            request.SetConfiguration(new HttpConfiguration());
            var actionContext = new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor());

            new LicenseStatusActionFilter(null).OnActionExecuting(new LicenseStatusAttribute(), actionContext);

            Assert.Equal(HttpStatusCode.Forbidden, actionContext.Response.StatusCode);
        }
    }
}
