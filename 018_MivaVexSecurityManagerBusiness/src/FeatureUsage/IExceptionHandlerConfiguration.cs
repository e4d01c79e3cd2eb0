namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    /// <summary>
    /// Contains settings related to handling unhandled exceptions.
    /// </summary>
    public interface IExceptionHandlerConfiguration
    {
        /// <summary>
        /// Gets a value indicating whether unhandled exceptions should be sent to application insights.
        /// </summary>
        bool ShouldLogExceptionToApplicationInsights { get; }
    }
}
