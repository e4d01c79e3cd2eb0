/*
 * Puts one shared prefix in front of every attribute-routed Web API controller's route prefix, by
 * overriding the prefix lookup of the default direct route provider.
 */
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace MivaVex.SecurityManager.Application
{
    public class CentralizedPrefixProvider : DefaultDirectRouteProvider
    {
        private readonly string _centralizedPrefix;

        public CentralizedPrefixProvider(string centralizedPrefix)
        {
            _centralizedPrefix = centralizedPrefix;
        }

        protected override string GetRoutePrefix(HttpControllerDescriptor controllerDescriptor)
        {
            var controllerPrefix = base.GetRoutePrefix(controllerDescriptor);

            // A controller without its own prefix gets the shared prefix alone. For example,
            // prefix "api" with "teams-app" yields "api/teams-app", and with no controller prefix
            // it yields "api".
            if (controllerPrefix == null)
            {
                return _centralizedPrefix;
            }
            
            return _centralizedPrefix + "/" + controllerPrefix;
        }
    }
}
