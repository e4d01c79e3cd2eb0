/*
 * Job contract that adds a settable execution context to IJob's Execute.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob
{
    public interface IExtendedJob : IJob
    {
        IJobExecutionContext Context { get; set; }

        void Execute();
    }
}
