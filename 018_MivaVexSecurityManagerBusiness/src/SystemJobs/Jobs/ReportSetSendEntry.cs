/*
 * Holds one report's names and its generated content stream, along with flags for errors and for
 * whether data was produced.
 */
using System;
using System.IO;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class ReportSetSendEntry : IDisposable
    {
        public ReportSetSendEntry(string reportName, string attachmentName)
        {
            this.ReportName = reportName;
            this.AttachmentName = attachmentName;
            
        }
        public string ReportName { get; set; }
        public string AttachmentName { get; set; }
        public Stream GeneratedContent { get; set; }
        public bool IsError { get; set; }

        public bool HasGeneratedData { get; set; }

        public void Dispose()
        {
            // Disposing releases the content stream when one was set. A null stream is skipped.
            GeneratedContent?.Dispose();
        }
    }
}
