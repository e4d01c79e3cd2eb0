/*
 * Base event data: a handler sets CancelCrawling to ask that the crawl stop, and the flag starts
 * false.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling {
    public class CrawlingEventArgs: EventArgs {
        public bool CancelCrawling { get; set; }

        public CrawlingEventArgs() {
            CancelCrawling = false;
        }
    }
}
