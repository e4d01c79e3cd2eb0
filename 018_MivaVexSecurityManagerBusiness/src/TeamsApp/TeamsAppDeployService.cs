/*
 * Deploys the tenant's Teams app through Microsoft Graph and reports its deployment state. Both
 * public methods read files from the teamsApp folder of file storage. GetDeploymentState parses
 * the version in the stored manifest.json and compares it with the version Graph reports as
 * installed. DeployTeamsAppToTenant zips the manifest and the two icons into a package and uploads
 * it. Each method also records in the tenant repository whether the app is deployed.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Business.TeamsApp
{
    public class TeamsAppDeployService : ITeamsAppDeployService
    {
        private const string ManifestName = "manifest.json";
        private const string OutlineIconName = "outline.png";
        private const string ColorIconName = "color.png";
        private const string DirectoryName = "teamsApp";
        private readonly IFileStorageRepository _fileStorageRepository;
        private readonly ITenantRepository _tenantRepository;

        public TeamsAppDeployService(IFileStorageRepository fileStorageRepository, ITenantRepository tenantRepository)
        {
            _fileStorageRepository = fileStorageRepository;
            _tenantRepository = tenantRepository;
        }

        public async Task<TeamsAppDeploymentState> GetDeploymentState(IPointAuthenticationContext authenticationContext)
        {
            var graphClient = GraphLoaderFactory.GetGraphLoader<IMicrosoftTeamsGraphClient>(authenticationContext);

            System.Version versionAvailable;

            using (Stream manifestStream = await _fileStorageRepository.DownloadFile(ManifestName, DirectoryName))
            {
                JObject manifest = JObject.Parse(new StreamReader(manifestStream).ReadToEnd());
                // The manifest must hold a version string that System.Version can parse; for
                // example "1.3.0" yields major 1, minor 3, build 0.
                versionAvailable = new System.Version(manifest["version"].Value<string>());
            }

            var appDetails = await graphClient.GetTeamsAppDetails(AppProperties.TeamsApplicationIdentifier);

            // The deployed flag is saved from what Graph reports on every check, before the result
            // is built, so it follows the tenant's actual state.
            await _tenantRepository.UpdateTeamsAppDeployed(authenticationContext.TenantGuid, appDetails != null);

            if (appDetails == null)
            {
                return new TeamsAppDeploymentState(false, false, "");
            }

            var installedVersion = new System.Version(appDetails.Version);

            // System.Version compares component by component: available 1.3.0 against installed
            // 1.2.5 gives true, and equal versions give false. A missing component counts as
            // lower, so 1.2.0 is newer than 1.2.
            var isUpgradeAvailable = versionAvailable > installedVersion;

            return new TeamsAppDeploymentState(true, isUpgradeAvailable, installedVersion.ToString());
        }

        public async Task DeployTeamsAppToTenant(IPointAuthenticationContext authenticationContext)
        {
            var graphClient = GraphLoaderFactory.GetGraphLoader<IMicrosoftTeamsGraphClient>(authenticationContext);

            using (Stream manifestStream = await _fileStorageRepository.DownloadFile(ManifestName, DirectoryName))
            using (Stream outlineStream = await _fileStorageRepository.DownloadFile(OutlineIconName, DirectoryName))
            using (Stream colorStream = await _fileStorageRepository.DownloadFile(ColorIconName, DirectoryName))
            using (Stream zipPackageStream = await createTeamsAppZipPackage(manifestStream, outlineStream, colorStream))
            {
                await graphClient.UploadTeamsApp(zipPackageStream, AppProperties.TeamsApplicationIdentifier);

                // The flag is set only after the upload call returns, so an upload that throws
                // leaves it unchanged.
                await _tenantRepository.UpdateTeamsAppDeployed(authenticationContext.TenantGuid, true);
            }
        }

        private async Task<Stream> createTeamsAppZipPackage(
            Stream manifestStream,
            Stream outlineStream,
            Stream colorStream)
        {
            var memoryStream = new MemoryStream();

            // The archive is opened with leaveOpen set, so disposing it writes the zip's central
            // directory while the memory stream stays usable for the return.
            using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
            {
                await addUtfStream(archive, ManifestName, manifestStream);

                await addStreamToZipPackage(archive, OutlineIconName, outlineStream);

                await addStreamToZipPackage(archive, ColorIconName, colorStream);
            }

            // The stream is rewound so the upload reads the whole package from its start.
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// The manifest is decoded as text and written back as UTF-8 bytes without a byte order
        /// mark, so any mark in the stored file is dropped from the package.
        /// </summary>
        private async Task addUtfStream(ZipArchive archive, string fileName, Stream fileContents)
        {
            ZipArchiveEntry manifestFileEntry = archive.CreateEntry(fileName);
            using (var streamReader = new StreamReader(fileContents))
            using (Stream entryStream = manifestFileEntry.Open())
            {
                string manifestText = await streamReader.ReadToEndAsync();
                byte[] encodedManifestText = Encoding.UTF8.GetBytes(manifestText);
                
                await entryStream.WriteAsync(encodedManifestText, 0, encodedManifestText.Length);
            }
        }

        /// <summary>
        /// Icons are copied byte for byte, starting from the source stream's current position.
        /// </summary>
        private async Task addStreamToZipPackage(ZipArchive archive, string fileName, Stream fileContents)
        {
            ZipArchiveEntry entry = archive.CreateEntry(fileName);
            using (Stream entryStream = entry.Open())
            {
                await fileContents.CopyToAsync(entryStream);
            }
        }
    }
}
