/*
 * Records named properties and metrics through delegates, so each value is computed whenever the
 * implementation invokes it.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ILogger
    {
        void LogPropertyValueOnFlush(Func<string> valueFactory, string property);
        void LogMetricValueOnFlush(Func<double> valueFactory, string metricName);
    }
}
