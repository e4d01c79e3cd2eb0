/*
 * Reads and writes global options keyed by an int id, carrying each value as a raw string, with no
 * tenant id and no cancellation.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO;

    public interface IGlobalOptionsRepository
    {
        Task<string> GetOptionValue(int optionID);

        Task<IEnumerable<OptionDTO>> GetAllOptionValues();

        Task UpdateOptionValue(int optionID, string optionValue);
    }
}
