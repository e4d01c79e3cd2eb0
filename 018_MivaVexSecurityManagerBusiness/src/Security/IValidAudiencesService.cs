/*
 * Contract for the valid audiences of each client app id, with async initialisation, additional
 * audiences and host name updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Security
{
    public interface IValidAudiencesService
    {
        List<string> GetValidAudiences(string clientAppId);
        Task InitValidAudiences();
        Task AddAdditionalValidAudience(string audience);
        Task UpdateHostName();
    }
}
