/*
 * Uploads a zipped Teams app stream and reads its details, both keyed by one application
 * identifier.
 */
using System.IO;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public interface IMicrosoftTeamsGraphClient
    {
        Task UploadTeamsApp(Stream zipStream, string teamsApplicationIdentifier);

        Task<TeamsAppDetails> GetTeamsAppDetails(string teamsApplicationIdentifier);
    }
}
