/*
 * Identifies a system job by an untyped object identifier and a name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob
{
    public interface IBasicSystemJobInfo
    {
        object Identifier { get; }

        string Name { get; }
    }
}
