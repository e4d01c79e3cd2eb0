/*
 * Acts as one Web API action filter that gathers the attributes on the controller and on the
 * action, resolves every registered IActionFilter<T> service for each attribute's runtime type,
 * and calls them before handing off to the continuation.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Filters;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes.Dispatchers
{
    public sealed class ActionFilterDispatcher : IActionFilter
    {
        private readonly IDependencyResolver dependencyResolver;

        public ActionFilterDispatcher(IDependencyResolver dependencyResolver)
        {
            this.dependencyResolver = dependencyResolver;
        }

        public Task<HttpResponseMessage> ExecuteActionFilterAsync(
            HttpActionContext context,
            CancellationToken cancellationToken,
            Func<Task<HttpResponseMessage>> continuation)
        {
            var actionDescriptor = context.ActionDescriptor;

            var attributes =
                from attribute in actionDescriptor.ControllerDescriptor.GetCustomAttributes<Attribute>(true)
                select attribute;

            // Controller attributes come first in the sequence, so their filters run before those
            // for action attributes; both lookups include inherited attributes.
            attributes =
                attributes.Concat(
                    from attribute in actionDescriptor.GetCustomAttributes<Attribute>(true)
                    select attribute);

            foreach (var attribute in attributes)
            {
                // Closes the generic interface over the attribute's exact runtime type, which is
                // only known here through reflection.
                var filterType = typeof(IActionFilter<>).MakeGenericType(attribute.GetType());

                foreach (dynamic filter in dependencyResolver.GetServices(filterType))
                {
                    // dynamic binding lets the call reach the closed generic OnActionExecuting
                    // with the concrete attribute type without a compile-time type.
                    filter.OnActionExecuting((dynamic)attribute, context);
                }
            }

            return continuation();
        }

        /// <summary>
        /// Returning true lets Web API accept more than one instance of this filter in the
        /// pipeline.
        /// </summary>
        public bool AllowMultiple
        {
            get { return true; }
        }
    }
}
