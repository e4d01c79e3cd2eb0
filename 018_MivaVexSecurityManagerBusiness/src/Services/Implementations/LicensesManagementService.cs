/*
 * Removes one license per listed user, first from the user in Microsoft Graph and then from the
 * license repository, reporting progress through an IProgressNotifier. The Graph loader is created
 * once in the constructor from the authentication context and reused for every item. A failure on
 * one user is logged and flagged but does not stop the loop. The final notification reports
 * FinishedWithErrors if any item failed.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Base.DTO.O365.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.LicensesManagementActions;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.SharepointProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class LicensesManagementService
    {
        private readonly ITenantGraphLoader _tenantGraphLoader;
        private readonly ILicensesRepository _licensesRepository;

        public LicensesManagementService(ILicensesRepository licensesRepository, IPointAuthenticationContext pointAuthenticationContext)
        {
            _licensesRepository = licensesRepository;

            // Built once per service instance from the authentication context, so every call uses
            // the same tenant Graph loader.
            _tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(pointAuthenticationContext, false);
        }

        public async Task RemoveUserLicenses(ManageUserLicensesDTO licensesToManage, IProgressNotifier progressNotifier)
        {
            // Start progress bar
            progressNotifier.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(licensesToManage.UsersLicensesList.Count()));

            bool hadErrors = false;
            int index = 0;
            foreach (UserLicenseToManageDTO item in licensesToManage.UsersLicensesList)
            {
                // The index is incremented when the details are built, before the try block, so
                // failed items still use up their zero-based position.
                RemoveLicensesOnUserDTO actionDetails = new RemoveLicensesOnUserDTO(item.LicenseTitle, item.PrincipalId, item.UserDisplayName, index++);
                try
                {
                    // remove the license from O365
                    List<AssignedLicense> addLicenses = new List<AssignedLicense>();
                    // The add list stays empty and the remove list holds only this item's SkuID,
                    // so each Graph call changes exactly one license.
                    List<Guid> removeLicenses = new List<Guid>();
                    removeLicenses.Add(item.SkuID);
                    Microsoft.Graph.User result = await _tenantGraphLoader.ManageUserLicensesAsync(item.UserGuid, addLicenses, removeLicenses);

                    // The database row is removed only after Graph returned a user, so the
                    // repository never drops a license that is still assigned in Office 365. A
                    // null result only sets hadErrors, and this item gets no progress update.
                    if (result != null)
                    {
                        // remove it from the database too
                        List<UserLicenseEntry> userLicenses = new List<UserLicenseEntry>();
                        userLicenses.Add(new UserLicenseEntry(item.SkuID, item.PrincipalId));
                        await _licensesRepository.RemoveUserLicenses(licensesToManage.TenantId, userLicenses, CancellationToken.None);

                        // inform the UI
                        progressNotifier.OnJobUpdated(actionDetails);
                    }
                    else
                    {
                        // error occured
                        hadErrors = true;
                    }
                }
                catch (Exception ex)
                {
                    Base.Utilities.LogManager.WriteException(ex, $"Error while removing license SkuId: {item.SkuID} from userGuid: {item.UserGuid}", false);

                    // A Graph ServiceException reports the message from its error body; any other
                    // exception reports its own Message.
                    if (ex is ServiceException graphException)
                    {
                        actionDetails.ErrorMessage = graphException.Error.Message;
                    }
                    else
                    {
                        actionDetails.ErrorMessage = ex.Message;
                    }

                    //Trigger error on item
                    actionDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                    progressNotifier.OnJobUpdated(actionDetails);

                    hadErrors = true;
                }
            }

            // The first argument is null; the end state depends only on whether any item set
            // hadErrors.
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Finished);
        }
    }
}
