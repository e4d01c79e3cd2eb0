/*
 * Username and password pair, with a flag for Azure credentials and a CredentialId that is
 * nullable, so it can be left without a stored-credential id.
 */
using MivaVex.SecurityManager.Base.DbEntities;
using MivaVex.SecurityManager.Base.Extensions;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class CredentialsDTO
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int? CredentialId { get; set; }
        public bool AreAzureCredentials { get; set; }
    }
}
