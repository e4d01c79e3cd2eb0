/*
 * Stores and retrieves files in one Azure Files share, using the Azure.Storage.Files.Shares
 * client. Every operation builds a new ShareClient from the configured connection string and share
 * name, so no client is kept between calls. EnsureShareClient creates the share itself when it is
 * missing. Upload and age-based cleanup create their target directory when it is missing.
 * Download, delete, exists and read go straight to the file client without creating anything.
 */
using Azure.Storage.Files.Shares;
using Azure.Storage.Files.Shares.Models;
using Microsoft.Extensions.Options;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Repository.AzureStorageInfrastructure;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class AzureFileStorageRepository : IFileStorageRepository
    {
        /// <summary>
        /// options.Value is read once, so later changes to the options do not reach an instance
        /// that already exists.
        /// </summary>
        public AzureFileStorageRepository(IOptions<AzureStorageOptions> options) {
            this.options = options.Value;
        }
        private AzureStorageOptions options { get; set; }

        public void EnsureShareClient() {
            var shareClient = getShareClient();
            // The Hot access tier is applied only when the share is created here; an existing
            // share keeps its tier.
            shareClient.CreateIfNotExists(new ShareCreateOptions() { AccessTier = ShareAccessTier.Hot });
        }

        private ShareClient getShareClient() {
            return new ShareClient(options.ConnectionString, options.ShareName);
        }
        private async Task<ShareDirectoryClient> ensureDirectory(ShareClient shareClient, string directoryName) {
            var directory = shareClient.GetDirectoryClient(directoryName);
            await directory.CreateIfNotExistsAsync();
            return directory;
        }
        public async Task UploadFile(string uploadedFileName, string uploadDirectory, Stream fileStream) {
            var shareClient = getShareClient();

            var directory = await ensureDirectory(shareClient, uploadDirectory);
            var file = directory.GetFileClient(uploadedFileName);
            // The stream must be seekable. It is rewound so that Length matches the bytes that get
            // uploaded. An Azure file must be created with its full size before its content is
            // written, which is why CreateAsync runs before UploadAsync.
            fileStream.Seek(0, SeekOrigin.Begin);
            await file.CreateAsync(fileStream.Length);
            await file.UploadAsync(fileStream);
        }
        private ShareFileClient getFileShareClient(string fileName, string directoryName) {
            var shareClient = getShareClient();
            return shareClient.GetDirectoryClient(directoryName).GetFileClient(fileName); ;
        }

       

        /// <summary>
        /// Returns the live download content stream; the caller must read it and dispose of it.
        /// </summary>
        public async Task<Stream> DownloadFile(string fileName, string directoryName) {
            var fileClient = getFileShareClient(fileName, directoryName);

            var downloadInfo = await fileClient.DownloadAsync();
            return downloadInfo.Value.Content;
        }

        public async Task DeleteFile(string fileName, string directoryName) {
            var shareFileClient = getFileShareClient(fileName, directoryName);

            await shareFileClient.DeleteIfExistsAsync();
        }

        public async Task<bool> FileExists(string fileName, string directoryName) {
            var shareFileClient = getFileShareClient(fileName, directoryName);
            var exists = await shareFileClient.ExistsAsync();
            return exists.Value;
        }

        /// <summary>
        /// Only the entries directly inside the directory are checked; subdirectories are skipped
        /// and not searched. Calling this on a missing directory creates the directory and deletes
        /// nothing.
        /// </summary>
        public async Task DeleteFilesOlderThan(string directoryName, DateTime olderThan) {
            var shareClient = getShareClient();
            var directory = await ensureDirectory(shareClient, directoryName);
            var filesAndDirs = directory.GetFilesAndDirectories();
            var files = filesAndDirs.Where(f => !f.IsDirectory).Select(f => f.Name).ToList();
            foreach(var file in files) {
                var fileClient = directory.GetFileClient(file);
                var props = await fileClient.GetPropertiesAsync();
                var fileCreatedOn = props.Value.SmbProperties.FileCreatedOn;
                // A file with no creation time is deleted. Otherwise it is deleted only if it was
                // created strictly before the cutoff, compared in UTC. For example, with a cutoff
                // of 12:00 UTC, a file created at 10:00 UTC is deleted and one created at exactly
                // 12:00 is kept.
                if(fileCreatedOn != null) {
                    // ToUniversalTime treats an Unspecified DateTime as local time, so the
                    // caller's Kind changes which instant the cutoff stands for.
                    if(!(fileCreatedOn.Value.UtcDateTime < olderThan.ToUniversalTime())) {
                        continue;
                    }
                }
                await fileClient.DeleteIfExistsAsync();
            }
        }

        /// <summary>
        /// Reads the whole file into one string. StreamReader defaults to UTF-8 and detects byte
        /// order marks.
        /// </summary>
        public async Task<string> ReadAllText(string fileName, string directoryName) {
            using (var stream = await getFileShareClient(fileName, directoryName).OpenReadAsync())
            {
                using (var reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }
    }
}
