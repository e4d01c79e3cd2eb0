namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Stores files by directory and file name.
    /// </summary>
    public interface IFileStorageRepository
    {
        /// <summary>
        /// Call this before any file operation so the share client exists.
        /// </summary>
        void EnsureShareClient();

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="uploadedFileName">Name of the uploaded file.</param>
        /// <param name="uploadDirectory">The upload directory.</param>
        /// <param name="fileStream">The file stream.</param>
        Task UploadFile(string uploadedFileName, string uploadDirectory, Stream fileStream);

        /// <summary>
        /// Downloads the file from azure file storage.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="directoryName">Name of the directory.</param>
        Task<Stream> DownloadFile(string fileName, string directoryName);

        /// <summary>
        /// Deletes the file from storage.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="directoryName">Name of the directory.</param>
        Task DeleteFile(string fileName, string directoryName);

        /// <summary>
        /// Checks if file with the specified name and directory exists.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="directoryName">Name of the directory.</param>
        Task<bool> FileExists(string fileName, string directoryName);

        /// <summary>
        /// Deletes all files in specified directory that are older then provided timestamp.
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="olderThan">UTC timestamp</param>
        Task DeleteFilesOlderThan(string directoryName, DateTime olderThan);

        /// <summary>
        /// Opens and reads file into string value.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="directoryName"></param>
        Task<string> ReadAllText(string fileName, string directoryName);
    }
}
