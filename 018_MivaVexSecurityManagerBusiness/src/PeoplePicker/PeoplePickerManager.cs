using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.PeoplePicker;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.PeoplePicker
{
    /// <summary>
    /// Keeps the people pickers the web application's pages have initialized, each under the token
    /// handed back on registration, until the page disposes it.
    /// </summary>
    public static class PeoplePickerManager
    {
        private static readonly ConcurrentDictionary<string, BasePeoplePicker> _peoplePickers = new ConcurrentDictionary<string, BasePeoplePicker>();

        /// <summary>
        /// Creates the picker of the given type for the target's tenant, through the back end's
        /// app-only authentication: the SharePoint picker searches the target's site, the Graph
        /// picker the tenant's directory and the composite picker both.
        /// </summary>
        public static string RegisterPeoplePicker(PeoplePickerTargetSettings targetSettings, PeoplePickerTypeEnum peoplePickerType)
        {
            var authenticationContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(targetSettings.TenantId.Value);
            var peoplePickers = new List<IPeoplePicker>();
            ClientContext clientContext = null;

            if (peoplePickerType != PeoplePickerTypeEnum.GraphPeoplePicker)
            {
                clientContext = SPOClientContextFactory.Instance.Create(targetSettings.SiteUrl, authenticationContext);
                peoplePickers.Add(new CSOMPeoplePicker(clientContext, targetSettings.SiteCollectionId));
            }

            if (peoplePickerType != PeoplePickerTypeEnum.CSOMPeoplePicker)
            {
                peoplePickers.Add(GraphLoaderFactory.GetGraphLoader<IPeoplePicker>(authenticationContext));
            }

            string peoplePickerToken = Guid.NewGuid().ToString();
            _peoplePickers[peoplePickerToken] = new BasePeoplePicker(peoplePickers, clientContext);

            return peoplePickerToken;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a token that is not registered (or already disposed).
        /// </summary>
        public static BasePeoplePicker GetPeoplePickerManager(string peoplePickerToken)
        {
            if (!_peoplePickers.TryGetValue(peoplePickerToken, out BasePeoplePicker peoplePicker))
            {
                throw new KeyNotFoundException($"No people picker is registered under the token '{peoplePickerToken}'.");
            }

            return peoplePicker;
        }

        /// <summary>
        /// An unknown token is ignored.
        /// </summary>
        public static void DisposePeoplePicker(string peoplePickerToken)
        {
            if (_peoplePickers.TryRemove(peoplePickerToken, out BasePeoplePicker peoplePicker))
            {
                peoplePicker.Dispose();
            }
        }
    }
}
