/*
 * Where a filter appears: Standard (0, the default) or GridAction (1).
 */
namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    public enum FilterPositionEnum
    {
        Standard = 0,

        GridAction = 1,
    }
}
