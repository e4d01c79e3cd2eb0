namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Starts at 1, so a default zero value matches no category.
    /// </summary>
    public enum JobLogCategoryEnum
    {
        Info = 1,
        Warning,
        Error,
    }
}
