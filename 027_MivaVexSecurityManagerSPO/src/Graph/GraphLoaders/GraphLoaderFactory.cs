/*
 * Hands out Microsoft Graph helpers (tenant, group, email, people picker, group manager, Teams
 * client) by interface type from a static map of creator delegates. RegisterUnityContainer must
 * run first, because it stores the container and fills the map. Each creator resolves an
 * IHttpClientFactory and an IGraphServiceClientFactory from that container on every call, so every
 * GetGraphLoader call builds a new instance. The configuration wizard path maps the tenant loader
 * to a creator that needs no container. Dispose empties the map and disposes the container.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.PeoplePicker;
using Unity;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public static class GraphLoaderFactory
    {
        private static IUnityContainer _unityContainer;
        /// <summary>
        /// Keyed by the requested interface Type. Each value takes the auth context and the beta
        /// flag and returns the new helper as object, which getGraphLoader casts back to T.
        /// </summary>
        private static readonly Dictionary<object, Func<IPointAuthenticationContext, bool, object>> _graphLoadersMap = new Dictionary<object, Func<IPointAuthenticationContext, bool, object>>();

        public static string UserAgent { get; set; }

        /// <summary>
        /// Uses Dictionary.Add, so a second call without Dispose in between, or a call after
        /// RegisterTenantGraphLoaderForConfigurationWizard, throws ArgumentException on the
        /// duplicate key.
        /// </summary>
        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
            _graphLoadersMap.Add(typeof(ITenantGraphLoader), createTenantLoader);
            _graphLoadersMap.Add(typeof(IGroupGraphLoader), createGroupGraphLoader);
            _graphLoadersMap.Add(typeof(IEmailGraphLoader), createEmailGraphLoader);
            _graphLoadersMap.Add(typeof(IPeoplePicker), createGraphPeoplePicker);
            _graphLoadersMap.Add(typeof(IGraphGroupManager), createGraphGroupManager);
            _graphLoadersMap.Add(typeof(IMicrosoftTeamsGraphClient), createMicrosoftTeamsGraphClient);
        }

        /// <summary>
        /// Its creator builds TenantGraphLoader from the auth context alone, ignoring
        /// useBetaEndpoint and the container. The same duplicate-key rule applies if
        /// RegisterUnityContainer already added ITenantGraphLoader.
        /// </summary>
        public static void RegisterTenantGraphLoaderForConfigurationWizard()
        {
            _graphLoadersMap.Add(typeof(ITenantGraphLoader), createConfigurationWizardTenantLoader);
        }

        /// <summary>
        /// T must be exactly one of the registered interface types; asking for a concrete class
        /// such as TenantGraphLoader misses the map.
        /// </summary>
        public static T GetGraphLoader<T>(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint = false)
        {
            return getGraphLoader<T>(pointAuthenticationContext, useBetaEndpoint);
        }

        private static T getGraphLoader<T>(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            try
            {
                // The catch also covers the creator call, so a KeyNotFoundException raised while
                // building a helper is reported as not registered too.
                return (T)_graphLoadersMap[typeof(T)](pointAuthenticationContext, useBetaEndpoint);
            }
            catch (KeyNotFoundException)
            {
                throw new ApplicationException("The requested graph loader is not registered");
            }
        }

        private static ITenantGraphLoader createTenantLoader(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new TenantGraphLoader(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider, useBetaEndpoint);
        }

        private static ITenantGraphLoader createConfigurationWizardTenantLoader(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            return new TenantGraphLoader(pointAuthenticationContext);
        }

        private static IGroupGraphLoader createGroupGraphLoader(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new GroupGraphLoader(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider, useBetaEndpoint);
        }

        private static IEmailGraphLoader createEmailGraphLoader(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new EmailGraphLoader(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider, useBetaEndpoint);
        }

        /// <summary>
        /// GraphPeoplePicker is built without the beta flag, so useBetaEndpoint has no effect for
        /// IPeoplePicker.
        /// </summary>
        private static IPeoplePicker createGraphPeoplePicker(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new GraphPeoplePicker(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider);
        }

        private static IGraphGroupManager createGraphGroupManager(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new GraphGroupManager(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider, useBetaEndpoint);
        }

        private static IMicrosoftTeamsGraphClient createMicrosoftTeamsGraphClient(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint)
        {
            var httpClientProvider = resolveType<IHttpClientFactory>();
            var graphServiceClientProvider = resolveType<IGraphServiceClientFactory>();

            return new MicrosoftTeamsGraphClient(pointAuthenticationContext, httpClientProvider, graphServiceClientProvider, useBetaEndpoint);
        }

        /// <summary>
        /// Depends on RegisterUnityContainer having stored a container; the field is null before
        /// that.
        /// </summary>
        private static T resolveType<T>()
        {
            return _unityContainer.Resolve<T>();
        }

        /// <summary>
        /// Clears the map before disposing the container; afterwards every GetGraphLoader call
        /// throws ApplicationException until a register method runs again.
        /// </summary>
        public static void Dispose()
        {
            _graphLoadersMap.Clear();
            _unityContainer.Dispose();
        }
    }
}
