/*
 * Event data pairing an exception with a message; both properties are null until a caller sets
 * them after construction.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling {
    public class ErrorOccurredEventArgs: EventArgs {
        public Exception Exception { get; set; }
        public string Message { get; set; }

        public ErrorOccurredEventArgs() {
        }
    }
}
