using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;

namespace Security.Tests.Application
{
    // The actions StartupTests sends its requests to before the application is initialized.
    [RoutePrefix("initialization-filter-test")]
    public class InitializationFilterTestController : ApiController
    {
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
