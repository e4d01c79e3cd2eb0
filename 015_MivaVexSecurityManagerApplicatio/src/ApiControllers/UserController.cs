/*
 * Serves the signed-in user's account info, subordinates, user photos, user sync requests, and
 * sign-in, delete and restore actions on users. Each action builds a security context from the
 * request's User and checks it before doing work. Reads go to the principal repository and to a
 * tenant Graph loader using an app-only authentication context. Writes either publish a bus
 * command or hand a DTO, a progress initial state and a UserManagement method to
 * IUserActionHelper. The class-level LicenseStatusAttribute is applied to every action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.User;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;

using static MivaVex.SecurityManager.Base.Utilities.LogManager;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
	[LicenseStatusAttribute]
	[RoutePrefix("users")]
	public class UserController : ApiController
	{
		private readonly ICommandBus _commandBus;
		private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
		private readonly IPrincipalRepository _principalRepository;
		private readonly ITenantService _tenantService;
		private readonly IUserActionHelper _userActionHelper;

		public UserController(ICommandBus commandBus, IPointSecurityContextFactory pointSecurityContextFactory, IPrincipalRepository principalRepository, ITenantService tenantService, IUserActionHelper userActionHelper)
		{
			_commandBus = commandBus;
			_pointSecurityContextFactory = pointSecurityContextFactory;
			_principalRepository = principalRepository;
			_tenantService = tenantService;
			_userActionHelper = userActionHelper;
		}

		[Route("user-info")]
		[HttpGet]
		public async Task<IHttpActionResult> GetAccountInfo()
		{
			await new SynchronizationContextRemover();

			PointClaimsPrincipal pointUser = User as PointClaimsPrincipal;

			// The tenant info supplies the tenant's DatabaseId, used for the permission check, and
			// its Title, used as the organization name.
			var tenantInfo = _tenantService.GetTenantCachedInfo(pointUser.TenantGuid);
			var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
			// If Id is not a GUID, TryParse leaves userGuid as Guid.Empty. That value is then used
			// for the login time and the photo.
			Guid.TryParse(pointUser.Id, out var userGuid);

			// The permission check comes before any write. A user with no permission on any
			// resource never gets a last-login time recorded.
			if(!securityContext.UserHasPermissionsOnAnyResource(tenantInfo.DatabaseId)) {
				throw new UnavailableResourcesException();
			}

			// A failure to record the login time is logged and swallowed, so the account info is
			// still returned.
			try {
				await _principalRepository.SetLastUserLoginTime(pointUser.TenantGuid, userGuid, DateTime.UtcNow);
			} catch(Exception e) {
				WriteException(e, $"Failed to write last login time for user: {userGuid}", true);
			}

			var userInfo = new UserInfo {
				Id = userGuid,
				DisplayName = pointUser?.DisplayName,
				Username = pointUser?.UserName,
				OrganizationName = tenantInfo.Title
			};


			// The photo is fetched with a tenant-wide, app-only authentication context rather than
			// the caller's token.
			userInfo.Photo = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(pointUser.TenantGuid)).GetUserPhoto(userGuid);

			return Ok(userInfo);
		}

		[Route("{tenantId}/me/subordinates")]
		[HttpGet]
		public async Task<IHttpActionResult> GetCurrentUserSubordinates(int tenantId)
		{
			await new SynchronizationContextRemover();

			// The tenantId route value is passed straight to the security context. The returned
			// subordinates are wrapped in a DTO.
			var subordinatesIds = new UserSubordinatesDTO(_pointSecurityContextFactory.CreateSecurityContext(User).GetSubordinates(tenantId));
			return Ok(subordinatesIds);
		}

		[Route("{userId}/photo")]
		[HttpGet]
		public async Task<IHttpActionResult> GetUserPhoto(int userId)
		{
			await new SynchronizationContextRemover();
			var current = User as PointClaimsPrincipal;
			var tenantInfo = _tenantService.GetTenantCachedInfo(current.TenantGuid);
			// The int userId is looked up in the caller's own tenant database. The Graph call then
			// needs the principal's nullable Id.
			var users = await _principalRepository.GetAllPrincipals(tenantInfo.DatabaseId, new List<int>() { userId });
			var principal = users.FirstOrDefault();
			// An empty lookup and a principal without an Id both give 404, so the Graph loader
			// never receives a null id.
			if(principal == null || principal.Id == null) {
				return NotFound();
			}
			var img = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(current.TenantGuid)).GetUserPhoto(principal.Id.Value);

			return Ok(img);
		}

		[Route("{tenantDatabaseId}/sync-users")]
		[HttpPost]
		public async Task<IHttpActionResult> SyncUsers(int tenantDatabaseId)
		{
			await new SynchronizationContextRemover();

			var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
			// Any base permission on the tenant is enough to request a sync, which is a weaker
			// check than the global write access the user actions below require.
			if(!securityContext.GetBasePermissions(tenantDatabaseId).HasAnyBasePermission) {
				return Unauthorized();
			}

			// The command carries only the tenant database id. The third argument, 10, is passed
			// to Publish as is.
			await _commandBus.Publish(new UserDiscoverPriorityCommand(tenantDatabaseId), ServiceBusParameters.ServiceBusTaskMasterSyncQueueName, 10);

			return Ok();
		}

		[Route("user-sign-in")]
		[HttpPost]
		public async Task<IHttpActionResult> SetUserSignIn(SignInDTO signInDto, [FromAccessToken] IPointAuthenticationContext authenticationContext)
		{
			await new SynchronizationContextRemover();

			var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
			// Changing sign-in status requires global write access on the tenant named in the DTO.
			if(!securityContext.GetBasePermissions(signInDto.TenantId).HasGlobalWriteAccess) {
				return Unauthorized();
			}

			// UserManagement is built per request from the caller's access token, so the action
			// runs with that user's authentication context.
			var userManagement = new UserManagement(authenticationContext, _principalRepository);
			// Only AllowSignIn maps to the allow job. Every other SignInType value selects
			// SetBlockUserSignIn.
			var progressJob = signInDto.SignInType == SignInTypeEnum.AllowSignIn ? ProgressJobTypeEnum.SetAllowUserSignIn : ProgressJobTypeEnum.SetBlockUserSignIn;
			// The return value of ExecuteAction is not used. Ok is returned as soon as the call
			// comes back. The initial state ties the job to the tenant, the URL and the caller's
			// security context.
			_userActionHelper.ExecuteAction(signInDto, new ProgressNotifierInitialState(signInDto.TenantId, progressJob, signInDto.Url, securityContext), userManagement.SetUserSignIn);
			return Ok();
		}

		[Route("delete-users")]
		[HttpPost]
		public async Task<IHttpActionResult> DeleteUsers(UserIdsDTO userIdsDTO, [FromAccessToken] IPointAuthenticationContext authenticationContext)
		{
			await new SynchronizationContextRemover();

			var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
			if(!securityContext.GetBasePermissions(userIdsDTO.TenantId).HasGlobalWriteAccess) {
				return Unauthorized();
			}

			var userManagement = new UserManagement(authenticationContext, _principalRepository);
			ProgressJobTypeEnum job = ProgressJobTypeEnum.DeleteUser;
			// Same flow as SetUserSignIn, with the DeleteUser job type and
			// userManagement.DeleteUsers as the action.
			_userActionHelper.ExecuteAction(userIdsDTO, new ProgressNotifierInitialState(userIdsDTO.TenantId, job, userIdsDTO.Url, securityContext), userManagement.DeleteUsers);
			return Ok();
		}

		[Route("restore-users")]
		[HttpPost]
		public async Task<IHttpActionResult> RestoreUsers(UserIdsDTO userIdsDTO, [FromAccessToken] IPointAuthenticationContext authenticationContext)
		{
			await new SynchronizationContextRemover();

			var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
			if(!securityContext.GetBasePermissions(userIdsDTO.TenantId).HasGlobalWriteAccess) {
				return Unauthorized();
			}

			var userManagement = new UserManagement(authenticationContext, _principalRepository);
			// Same flow again, with the RestoreUser job type and userManagement.RestoreUsers.
			_userActionHelper.ExecuteAction(userIdsDTO, new ProgressNotifierInitialState(userIdsDTO.TenantId, ProgressJobTypeEnum.RestoreUser, userIdsDTO.Url, securityContext), userManagement.RestoreUsers);
			return Ok();
		}
	}
}
