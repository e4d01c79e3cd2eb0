/*
 * Copies exported report files from file storage into a SharePoint document library chosen by a
 * subscription. UploadDocumentSet looks up the upload site, opens an app-only client context on it
 * and finds the web and the library by their GUIDs. It then creates a folder named after the
 * subscription, with a dated subfolder inside it, and passes that folder to the upload loop. One
 * ClientContext is shared by all these steps and is disposed after the last file is sent. Reports
 * missing from storage are skipped with a log entry, while a failed upload stops the run.
 */
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SharePoint.FileManagement
{
    public class DocumentLibraryFileManager
    {
        private readonly ITenantRepository _tenantRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IFileStorageRepository _fileStorageRepository;
        public DocumentLibraryFileManager(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IFileStorageRepository fileStorageRepository)
        {
            _tenantRepository = tenantRepository;
            _sitesRepository = sitesRepository;
            _fileStorageRepository = fileStorageRepository;
        }

        /// <summary>
        /// Sends one request per file; each file is uploaded under its sanitized report name with
        /// Overwrite set, so a file of the same name in the folder is replaced.
        /// </summary>
        private async Task uploadFilesToFolder(ClientContext context, IEnumerable<ExportedReportSetDTO> exportedScheduleReports, Folder folder)
        {
            ExceptionDispatchInfo capturedException = null;

            foreach (var file in exportedScheduleReports)
            {

                // Missing keys are logged at information level and skipped rather than treated as
                // errors.
                var reportExists = await _fileStorageRepository.FileExists(file.ReportKey, AppConstants.ExportFolderName);

                if (!reportExists)
                {
                    LogManager.WriteEntry($"Can't upload file \"{file.ReportName}\". \"{file.ReportKey}\" key cannot be found.", System.Diagnostics.EventLogEntryType.Information);

                    continue;
                }

                string filename = SharePointListItemSanitizer.SanitizeFolderOrFileName(file.ReportName);

                if (string.IsNullOrEmpty(filename)) filename = "unknown";

                var stream = await _fileStorageRepository.DownloadFile(file.ReportKey, AppConstants.ExportFolderName);

                using (stream)
                {
                    using (var ms = new System.IO.MemoryStream())
                    {
                        try
                        {
                            // The download is buffered in memory and rewound to position 0 so the
                            // upload reads the whole file from the start.
                            await stream.CopyToAsync(ms);

                            ms.Seek(0, System.IO.SeekOrigin.Begin);

                            FileCreationInformation newFile = new FileCreationInformation
                            {
                                ContentStream = ms,
                                Url = filename,
                                Overwrite = true
                            };
                            Microsoft.SharePoint.Client.File uploadFile = folder.Files.Add(newFile);
                            context.Load(uploadFile);

                            await context.ExecuteQueryCustomMivaVexAsync();
                        }
                        catch(Exception ex)
                        {
                            // Capturing keeps the original stack trace when the exception is
                            // rethrown after logging.
                            capturedException = ExceptionDispatchInfo.Capture(ex);
                            LogManager.WriteException(ex, "An exception appeared while uploading file to SharePoint document library");
                        }

                        // Rethrowing inside the loop stops at the first failed upload and leaves
                        // later reports unsent; the using blocks still dispose both streams as the
                        // exception leaves.
                        capturedException?.Throw();
                    }
                }
            }
        }

        /// <summary>
        /// Each Add is queued under the folder added in the previous step, so the names form a
        /// nested path; one execute call sends the whole chain and loads only the deepest folder's
        /// ServerRelativeUrl.
        /// </summary>
        private async Task<Folder> ensureFolderHierarchy(ClientContext context, List documentLibrary, IEnumerable<string> folderNameHierarchy)
        {
            var currentFolder = documentLibrary.RootFolder;

            foreach (var folderName in folderNameHierarchy)
            {
                currentFolder = currentFolder.Folders.Add(folderName);
            }

            context.Load(currentFolder, c => c.ServerRelativeUrl);

            await context.ExecuteQueryCustomMivaVexAsync();

            return currentFolder;
        }

        public async Task UploadDocumentSet(SubscriptionInfo subscription, List<ExportedReportSetDTO> exportedScheduleReports)
        {
            // UploadSiteID must have a value, or .Value throws before any lookup is made; the site
            // query is limited to that single id.
            var siteInfo = (await _sitesRepository.GetBasicSiteInfosAsync(subscription.TenantID, CancellationToken.None, new List<int> { subscription.UploadSiteID.Value })).FirstOrDefault();

            if (siteInfo == null)
                throw new Exception(string.Format("Upload site with id {0} could not be found", subscription.UploadSiteID.Value));

            var tenantGuid = await _tenantRepository.GetTenantGuid(subscription.TenantID);
            var authenticationContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid);

            using (var context = SPOClientContextFactory.Instance.Create(siteInfo.Url, authenticationContext))
            {

                var siteWeb = context.Site.OpenWebById(subscription.SharePointSubsiteGuid);
                context.Load(siteWeb);
                await context.ExecuteQueryCustomMivaVexAsync();

                var documentLibrary = siteWeb.Lists.GetById(subscription.SharePointDocLibGuid);

                // Sanitizing can leave an empty name, which falls back to "unknown", just as file
                // names do in the upload loop.
                string subscriptionFolderName = SharePointListItemSanitizer.SanitizeFolderOrFileName(subscription.Name);

                if (string.IsNullOrEmpty(subscriptionFolderName)) subscriptionFolderName = "unknown";

                // The subfolder name is the local current date as year-month-day followed by the
                // weekday name in the current culture, so each day's run gets its own folder under
                // the subscription folder.
                var targetFolder = await ensureFolderHierarchy(context, documentLibrary,
                    new List<string> { subscriptionFolderName, string.Format("{0:yyyy-MM-dd dddd}", DateTime.Now) });

                await uploadFilesToFolder(context, exportedScheduleReports, targetFolder);
            }

        }
    }
}
