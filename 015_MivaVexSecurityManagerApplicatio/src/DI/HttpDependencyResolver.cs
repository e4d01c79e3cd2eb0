using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http.Dependencies;
using Unity;

namespace MivaVex.SecurityManager.Application.DI
{
    /// <summary>
    /// a dependency resolver for Web API
    /// </summary>
    public class HttpDependencyResolver : IDependencyResolver, IDisposable
    {
        /// <summary>
        /// An IUnityContainer to use as the container
        /// </summary>
        protected IUnityContainer container;

        /// <summary>
        /// a dependency resolver for Web API
        /// </summary>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <param name="container">An IUnityContainer to use as the dependency resolver</param>
        public HttpDependencyResolver(IUnityContainer container)
        {
            // A null container is rejected here, so later calls never need to check it.
            if (container == null) { throw new ArgumentNullException("container"); }
            this.container = container;
        }
        /// <summary>
        /// Method which resolves a registered type
        /// </summary>
        /// <param name="serviceType">The service type to resolve</param>
        /// <returns>An instance of the service type or null if unable to resolve</returns>
        public object GetService(Type serviceType)
        {
            try
            {
                // Only resolution failures become null, which lets Web API fall back to its
                // default services. Any other exception propagates.
                return container.Resolve(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }
        /// <summary>
        /// A method to return all the registered instances of a type
        /// </summary>
        /// <param name="serviceType">The service type to resolve</param>
        /// <returns>An enumerable of the service instances or an empty enumerable if unable to resolve</returns>
        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                // A resolution failure yields an empty list instead of an exception, so callers
                // can enumerate unconditionally.
                return container.ResolveAll(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return new List<object>();
            }
        }
        /// <summary>
        /// A method to start a new lifetime scope
        /// </summary>
        /// <returns>IDependencyScope with child container</returns>
        public IDependencyScope BeginScope()
        {
            // Each request scope wraps a new child container. Disposing that scope disposes only
            // the child, not the parent.
            return new HttpDependencyResolver(container.CreateChildContainer());
        }
        /// <summary>
        /// Method to call when the dependency resolver is being disposed
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Overridable method to dispose of the whole container if it is The Hierarchal
        /// container or just dispose of the child container scoped within this resolver
        /// </summary>
        /// <param name="disposing">true if being called from the IDipose method else false</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is ignored and the container is always disposed. For the root
            // resolver, that is the whole container, so dispose it only at shutdown.
            container.Dispose();
        }
    }
}
