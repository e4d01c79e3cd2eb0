using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using Unity;

namespace Security.Tests.Application
{
    // The actions StartupTests sends its requests to before the application is initialized.
    [RoutePrefix("initialization-filter-test")]
    public class InitializationFilterTestController : ApiController
    {
        // The application's container that served the last request (the request's scope is its
        // child).
        internal static IUnityContainer Container;

        public InitializationFilterTestController(IUnityContainer container)
        {
            Container = container.Parent;
        }

        [HttpGet, Route("allowed"), AllowAnonymous, AllowWithoutInitialization]
        public string Allowed()
        {
            return "served";
        }

        [HttpGet, Route("waits"), AllowAnonymous]
        public string Waits()
        {
            return "served";
        }
    }
}
