namespace MivaVex.SPCommon
{
    /// <summary>
    /// Tells whether the application has a database configured.
    /// </summary>
    public interface IDatabaseConfigCheck
    {
        bool IsDatabaseConfigured();
    }
}
