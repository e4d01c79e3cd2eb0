/*
 * Web API controller under the sp/structures route prefix that maps SharePoint object database ids
 * to site drill paths and to site ids. The class-level LicenseStatus attribute gates every action.
 * Each action first awaits a SynchronizationContextRemover, then awaits service calls.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Sp structure controller
    /// </summary>
    [RoutePrefix("sp/structures")]
    [LicenseStatus]
    public class SPOStructureController : ApiController
    {
        /// <summary>
        /// Services are supplied through the constructor and only read afterwards.
        /// </summary>
        private readonly ISharePointObjectService _sharePointObjectService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ISiteService _siteService;

        public SPOStructureController(IPointSecurityContextFactory pointSecurityContextFactory, ISharePointObjectService sharePointObjectService, ISiteService siteService)
        {
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _sharePointObjectService = sharePointObjectService;
            _siteService = siteService;
        }

        /// <summary>
        /// Gets Sp object drill full path based on sp object DatabaseId
        /// </summary>
        /// <param name="databaseId"></param>
        /// <returns></returns>
        [HttpGet, Route("drill-path/{databaseId}")]
        public async Task<object> GetSiteDetailsDrillPathForSpObjectId(int databaseId)
        {
            await new SynchronizationContextRemover();
            // The security context is built from the request's User and passed with the id into
            // the path lookup.
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            var drillFullPath = await _sharePointObjectService.GetSiteDrillPathFromSpObjectDatabaseIdAsync(databaseId, securityContext);
            // A null or empty drill path takes the BadRequest branch; otherwise the path string is
            // returned through Ok.
            if (string.IsNullOrEmpty(drillFullPath))
            {
                return BadRequest();
            }

            return Ok(drillFullPath);
        }

        /// <summary>
        /// Get site id from spo
        /// </summary>
        /// <param name="data">Model from which to get information</param>
        /// <returns>Requested sites</returns>
        [HttpPost]
        [Route("sp-to-site-ids")]
        public async Task<System.Collections.Generic.List<int>> GetSiteIdsFromSpObjectIds(
            SiteIdsFromSpObjectIdsDTO data)
        {
            await new SynchronizationContextRemover();

            // A non-empty RootWebDatabaseIds list takes precedence; a null or empty one falls back
            // to the single SharePointObjectDatabaseId.
            if (data.RootWebDatabaseIds?.Any() ?? false)
            {
                // TenantId is used only on this branch, together with the root web ids.
                return await _siteService.GetSiteIdsFromRootWebs(data.TenantId, data.RootWebDatabaseIds);
            }

            var siteId = await _siteService.GetSiteIdFromSharePointObject(data.SharePointObjectDatabaseId);
            // The fallback wraps its single site id in a one-element list, so both branches return
            // the same shape.
            return new System.Collections.Generic.List<int>() {siteId};
        }
    }
}
