/*
 * Prepares the Teams app files that TeamsAppDeployService later reads, uploading the manifest
 * template and two icons embedded in this assembly to the teamsApp folder of file storage. Before
 * the manifest text is uploaded as manifest.json, its three placeholders are filled in with the
 * host, the resource URI id and the client app id.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;

namespace MivaVex.SecurityManager.Business.TeamsApp
{
    public class TeamsAppManifestPreparer
    {
        private const string ResourceStorageName = "MivaVex.SecurityManager.Business.TeamsApp.TeamsAppResources.";
        private const string ManifestName = "manifest-prod.json";
        private const string UploadedManifestName = "manifest.json";
        private const string ColorIconName = "color.png";
        private const string OutlineIconName = "outline.png";
        private const string DirectoryName = "teamsApp";
        private readonly IFileStorageRepository _storage;

        public TeamsAppManifestPreparer(IFileStorageRepository storage)
        {
            _storage = storage;
        }

        public async Task SetUpTeamsAppManifest(Uri pointHost, Guid clientAppId, Uri appResourceUriId)
        {
            Assembly progectInformationAssembly = Assembly.GetAssembly(typeof(TeamsAppManifestPreparer));

            string manifestFileAsJsonContent = string.Empty;

            // Each resource name is the namespace prefix plus the file name, so a renamed or moved
            // resource makes this stream null and the reader constructor throws.
            using (Stream manifestResourceStream = progectInformationAssembly.GetManifestResourceStream(ResourceStorageName + ManifestName))
            using (StreamReader reader = new StreamReader(manifestResourceStream))
            {
                manifestFileAsJsonContent = await reader.ReadToEndAsync();

                // Authority holds only the host and any non-default port, without scheme or path,
                // so [point-host] becomes that authority followed by /teamsApp/.
                var teamsAppDeployedEndpoint = pointHost.Authority;
                teamsAppDeployedEndpoint += "/teamsApp/";

                // Replace swaps every occurrence of each placeholder; a placeholder that is absent
                // from the template causes no error.
                manifestFileAsJsonContent = manifestFileAsJsonContent.Replace("[point-host]", teamsAppDeployedEndpoint);
                manifestFileAsJsonContent = manifestFileAsJsonContent.Replace("[point-app-resource-uri-id]", appResourceUriId.ToString());
                manifestFileAsJsonContent = manifestFileAsJsonContent.Replace("[point-client-app-id]", clientAppId.ToString());
            }

            await _storage.UploadFile(UploadedManifestName, DirectoryName, new MemoryStream(Encoding.UTF8.GetBytes(manifestFileAsJsonContent)));

            using (Stream colorFileStream = progectInformationAssembly.GetManifestResourceStream(ResourceStorageName + ColorIconName))
            {
                await _storage.UploadFile(ColorIconName, DirectoryName, colorFileStream);
            }

            using (Stream outlineFileStream = progectInformationAssembly.GetManifestResourceStream(ResourceStorageName + OutlineIconName))
            {
                await _storage.UploadFile(OutlineIconName, DirectoryName, outlineFileStream);
            }
        }
    }
}
