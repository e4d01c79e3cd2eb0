/*
 * Singleton factory for SharePoint ClientContexts. A context is either created through an
 * authentication context or cloned from an existing context for a new URL. Both paths then pass
 * through one setup step that sets a 10-minute timeout, adds a user-agent handler and installs a
 * custom web request executor factory.
 */
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using Microsoft.Online.SharePoint.TenantAdministration.Internal;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    /// <summary>
    /// Default Singleton factory implementation
    /// </summary>
    public class SPOClientContextFactory : ISPOClientContextFactory
    {
        /// <summary>
        /// Singleton SPOClientContextFactory retriver. Throws exception if
        /// underlying factory instance is not initialized
        /// </summary>
        public static ISPOClientContextFactory Instance => _instance ?? throw new Exception("ClientContextFactory is not registered");
        static readonly ISPOClientContextFactory _instance = new SPOClientContextFactory();

        public ClientContext Create(string url, Authentication.IPointAuthenticationContext pointAuthenticationContext)
        {
            var context = pointAuthenticationContext.GetClientContext(url);
            return setClientContextProps(context);

        }

        public ClientContext Create(string url, ClientContext existingClientContext, Authentication.IPointAuthenticationContext authenticationContext = null)
        {
            // The token map stays empty when no authentication context is given, so the clone gets
            // no added token.
            Dictionary<string, string> tokens = new Dictionary<string, string>();
            if (authenticationContext != null)
            {
                Uri webUri = new Uri(url);
                tokens.Add(webUri.Authority, authenticationContext.GetBearerAccessToken(url).AccessToken);
            }

            ClientContext cloneWholeContext = existingClientContext.Clone(url, tokens);
            return setClientContextProps(cloneWholeContext);
        }

        private ClientContext setClientContextProps(ClientContext context)
        {
            // 600000 ms is 10 minutes.
            context.RequestTimeout = 600000; // 10 minutes timeout
            // Each call adds the handler again to the context it receives.
            context.ExecutingWebRequest += executingWebRequest_SetProxy;
            context.WebRequestExecutorFactory = new AdvancedSPWebRequestExecutorFactory();
            return context;
        }

        private void executingWebRequest_SetProxy(object sender, WebRequestEventArgs e)
        {
            // The check runs on every request, so PointAuthenticationManager.UserAgent must be set
            // before any query runs, or each request throws InvalidOperationException.
            if (string.IsNullOrEmpty(PointAuthenticationManager.UserAgent))
            {
                throw new InvalidOperationException($"Must set the {nameof(PointAuthenticationManager)}.{nameof(PointAuthenticationManager.UserAgent)} static property before using it");
            }
            e.WebRequestExecutor.WebRequest.UserAgent = PointAuthenticationManager.UserAgent;
        }
    }
}
