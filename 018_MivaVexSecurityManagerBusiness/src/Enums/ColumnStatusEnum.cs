/*
 * Column status levels numbered 1–4; the default value 0 matches no member.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum ColumnStatusEnum
    {
        Success = 1,
        Warning = 2,
        Error = 3,
        Info = 4
    }
}
