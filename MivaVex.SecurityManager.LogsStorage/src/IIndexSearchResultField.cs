/*
 * One named value in a search result row, typed only as object.
 */
namespace MivaVex.SecurityManager.LogsStorage
{
    public interface IIndexSearchResultField
    {
        string Name { get; }
        object Value { get; }
    }
}
