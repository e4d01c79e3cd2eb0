/*
 * An internal async pair for enabling and disabling DDL modification, each returning a bool.
 */
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Installation
{
    internal interface IDbDdlModificationEnabler
    {
        Task<bool> EnableDdlModificationAsync();
        Task<bool> DisableDdlModificationAsync();
    }
}
