/*
 * Sort direction with Ascending as 0, so an unset value reads as Ascending.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum ColumnSortEnum
    {
        Ascending = 0,
        Descending = 1
    }
}
