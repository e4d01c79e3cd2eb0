/*
 * Minimal job contract: a parameterless Execute that returns nothing.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob
{
    public interface IJob
    {
        void Execute();
    }
}
