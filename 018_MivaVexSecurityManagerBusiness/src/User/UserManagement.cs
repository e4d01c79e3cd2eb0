/*
 * Runs one Graph action per user through a shared loop. Each public method turns its DTO into a
 * tenant id, a list of database ids and an action. forEachUser then looks those users up in the
 * repository and applies the action to each in turn while reporting progress.
 */
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.User
{
    /// <summary>
    /// Deletes, restores and allows or blocks the sign-in of Azure AD users, on behalf of the
    /// authentication context it is built on. Users are given by their database ids and reached in
    /// Azure AD by their object ids.
    /// </summary>
    public class UserManagement
    {
        private readonly IPointAuthenticationContext _authenticationContext;
        private readonly IPrincipalRepository _principalRepository;

        public UserManagement(IPointAuthenticationContext authenticationContext, IPrincipalRepository principalRepository)
        {
            _authenticationContext = authenticationContext;
            _principalRepository = principalRepository;
        }

        public Task DeleteUsers(UserIdsDTO userIds, IProgressNotifier progressNotifier)
        {
            // Deletion goes through the loader's SoftDeleteUser, using the Id of the user the
            // repository returns rather than the database id that was passed in.
            return forEachUser(userIds.TenantId, userIds.UserIds.ToList(), progressNotifier, (loader, user) => loader.SoftDeleteUser(user.Id));
        }

        public Task RestoreUsers(UserIdsDTO userIds, IProgressNotifier progressNotifier)
        {
            return forEachUser(userIds.TenantId, userIds.UserIds.ToList(), progressNotifier, (loader, user) => loader.RestoreUser(user.Id));
        }

        public Task SetUserSignIn(SignInDTO signIn, IProgressNotifier progressNotifier)
        {
            // Only AllowSignIn enables the account; every other sign-in type sets it disabled.
            bool accountEnabled = signIn.SignInType == SignInTypeEnum.AllowSignIn;
            return forEachUser(signIn.TenantId, signIn.UserIds.ToList(), progressNotifier, (loader, user) => loader.SetUserSignIn(user.Id, accountEnabled));
        }

        private async Task forEachUser(int tenantId, System.Collections.Generic.List<int> userIds, IProgressNotifier progressNotifier,
            System.Func<ITenantGraphLoader, Base.RepositoryDataTypes.Principal.UserInfo, Task> action)
        {
            // The notifier may be null; each call to it is then skipped.
            progressNotifier?.OnJobStarted();
            // One loader serves every user in the call.
            var loader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(_authenticationContext);
            var users = await _principalRepository.GetAllUsersDetails(tenantId, userIds, includeRoleAndLicenseInfo: false).ConfigureAwait(false);
            // Users are handled one at a time, each action awaited before the next starts; an
            // action that throws ends the loop before OnJobFinished is raised.
            foreach (var user in users)
            {
                await action(loader, user).ConfigureAwait(false);
                // Progress is reported by PrincipalID, after that user's action has finished.
                progressNotifier?.OnJobUpdated(user.PrincipalID);
            }
            progressNotifier?.OnJobFinished();
        }
    }
}
