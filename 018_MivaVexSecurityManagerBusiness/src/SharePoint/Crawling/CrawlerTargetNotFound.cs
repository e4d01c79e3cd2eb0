/*
 * Exception for a crawl target that cannot be found; it carries only a message.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling {
    public class CrawlerTargetNotFound: Exception {
        public CrawlerTargetNotFound( string message ): base( message ) { }
    }
}
