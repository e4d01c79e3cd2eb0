/*
 * Resolves an explicit list of site IDs into the IDs still worth targeting, and reads those IDs
 * back out of a task's stored JSON parameters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Options;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting.Implementations
{
    public class SpecificSiteTargetManager
    {
        private readonly ISitesRepository _sitesRepository;

        public SpecificSiteTargetManager(ISitesRepository sitesRepository)
        {
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// The repository call here is synchronous, and Task.FromResult only wraps it. Deleted or
        /// archived sites and sites without a SharePoint object ID are dropped, and the result is a
        /// deferred query.
        /// </summary>
        public Task<IEnumerable<int>> GetSiteIds(SpecificSiteTargetOptions options)
        {
            return Task.FromResult(_sitesRepository.GetConnectedSiteCollectionByDbId(options.SiteIds)
                .Where(s => !s.State.IsDeletedOrArchived() && s.SharePointObjectID.HasValue).Select(s => s.DatabaseId));
        }

        public SpecificSiteTargetOptions GetTargetParametersFromOptions(TaskTargetOptionsDTO options)
        {
            // Deserializes the task's TargetParameters JSON with the shared default formatter.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SpecificSiteTargetOptions>(options.TargetParameters, AppProperties.DefaultJsonFormater);
        }
    }
}
