/*
 * Database choices; SqlCe is the zero default and None is 3.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public enum DatabaseTypeEnum
    {
        SqlCe = 0,
        Sql_New = 1,
        Sql_Existing = 2,
        None = 3
    }
}
