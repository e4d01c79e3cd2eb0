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

        // Names other parts use for the members above: each stands for the same value.
        Information = Info
    }
}
