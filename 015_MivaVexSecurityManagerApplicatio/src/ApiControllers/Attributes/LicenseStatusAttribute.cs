/*
 * Blocks API actions when the product license is unusable or the licensed user count is over its
 * limit. LicenseStatusAttribute is an empty marker, and LicenseStatusActionFilter is its typed
 * filter. The filter checks the license status returned by L.Stat() first, then compares a cached
 * count of licensed users against the allowed maximum. Failures are set as the response, so the
 * action does not run; unexpected errors become an empty 500.
 */
namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Runtime.Caching;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;
    using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts;
    using MivaVex.SecurityManager.Base.Utilities;
    using MivaVex.SecurityManager.Business.Activation;
    using MivaVex.SecurityManager.Business.Exceptions;
    using MivaVex.SecurityManager.Business.Services.Contracts;
    using MivaVex.SecurityManager.SPO.Caching;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class LicenseStatusAttribute : ActionFilterAttribute
    {
    }

    public class LicenseStatusActionFilter : IActionFilter<LicenseStatusAttribute>
    {
        /// <summary>
        /// Static, so every filter instance shares one cache and one cached user count.
        /// </summary>
        private static readonly MemoryCache _cache = MemoryCacheFactory.Instance();
        private readonly ITenantService _tenantService;
        /// <summary>
        /// Cache key for the licensed-user count.
        /// </summary>
        private const string UserNumberKey = "CurrentLicensedUsersNumber";

        public LicenseStatusActionFilter(ITenantService tenantService)
        {
            _tenantService = tenantService;
        }

        public void OnActionExecuting(LicenseStatusAttribute attribute, HttpActionContext actionContext)
        {
            try
            {
                // The returned status picks the outcome: the four states listed below give 403
                // with a license exception, and other states continue to the user-count check.
                var licenseStatus = L.Stat();

                switch (licenseStatus)
                {
                    case Base.Enums.LSE.NotSigned:
                    case Base.Enums.LSE.Expired:
                    case Base.Enums.LSE.Invalid:
                    case Base.Enums.LSE.Cancelled:
                        actionContext.Response = actionContext.Request.CreateErrorResponse(
                            HttpStatusCode.Forbidden,
                            InvalidLicenseException.CreateLicenseException(licenseStatus));
                        return;
                }

                var currentNumberOfUsers = getCurrentNumberOfUsers();
                // Allows 10% over the limit: with L.MaxNumberOfTenantUsers at 100 the threshold is
                // 110.0, so 110 users are refused and 109 pass.
                var currentMaximumAllowedUsers = L.MaxNumberOfTenantUsers * 1.1;

                if (currentNumberOfUsers >= currentMaximumAllowedUsers)
                {
                    var exceededException = InvalidLicenseException.CreateMaxUserExceededException();
                    actionContext.Response = actionContext.Request.CreateErrorResponse(
                        HttpStatusCode.Forbidden,
                        exceededException);

                    // Logged with both numbers for diagnosis; the 403 response is already set.
                    LogManager.WriteException(exceededException, $"Licensed user count ({currentNumberOfUsers}) exceeds license limit ({currentMaximumAllowedUsers})");
                }
            }
            catch (Exception e)
            {
                // Any failure, including while counting users, is logged and turns into a 500 with
                // no body.
                LogManager.WriteException(e, "Error while checking license data");
                actionContext.Response = new HttpResponseMessage((HttpStatusCode.InternalServerError));
            }
        }

        private int getCurrentNumberOfUsers()
        {
            // On a miss, users are counted through the tenant service and the count is cached for
            // 30 minutes of absolute time; MemoryCache.Add does not replace an existing entry, so
            // if two requests race, the first stored value stays.
            if (!_cache.Contains(UserNumberKey))
            {
                _cache.Add(UserNumberKey, _tenantService.CountLicensedUsers(), DateTimeOffset.Now.AddMinutes(30));
            }

            return (int)_cache.Get(UserNumberKey);
        }
    }
}
