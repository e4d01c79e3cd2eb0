/*
 * Holds a read-only flag, fixed at construction, for whether exceptions are logged to Application
 * Insights.
 */
namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    public class ExceptionHandlerConfiguration : IExceptionHandlerConfiguration
    {
        private readonly bool _shouldLogExceptionToApplicationInsights;

        /// <summary>
        /// With no argument, logging to Application Insights is enabled.
        /// </summary>
        public ExceptionHandlerConfiguration()
        {
            _shouldLogExceptionToApplicationInsights = true;
        }

        public ExceptionHandlerConfiguration(bool shouldLogExceptionToApplicationInsights)
        {
            _shouldLogExceptionToApplicationInsights = shouldLogExceptionToApplicationInsights;
        }

        public bool ShouldLogExceptionToApplicationInsights
        {
            get { return _shouldLogExceptionToApplicationInsights; }
        }
    }
}
