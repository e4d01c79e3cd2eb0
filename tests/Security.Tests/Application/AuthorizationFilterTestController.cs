/*
 * Serves two GET routes that return the same body, "served"; only the second carries
 * AllowAnonymous, so any difference between their responses comes from the filters.
 */
using System.Web.Http;

namespace Security.Tests.Application
{
    // The actions DynamicPolicyActionFilterTests sends its requests to.
    [RoutePrefix("authorization-filter-test")]
    public class AuthorizationFilterTestController : ApiController
    {
        [HttpGet, Route("guarded")]
        public string Guarded()
        {
            return "served";
        }

        [HttpGet, Route("anonymous"), AllowAnonymous]
        public string Anonymous()
        {
            return "served";
        }
    }
}
