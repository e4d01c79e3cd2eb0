/*
 * Async string encryption and decryption, where decryption takes a base64-encoded string.
 */
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IEncryptionService
    {
        Task<string> EncryptStringAsync(string input);
        Task<string> DecryptStringAsync(string base64EncodedString);
    }
}
