/*
 * Checks that ClientSite.GetSiteCollectionUrlFromPageUrl, when every client context it obtains
 * rejects queries with 403, returns the page URL's path as the site collection URL. The returned
 * URL has its trailing slash removed.
 */
using System.Net;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;
using Moq;
using Xunit;

namespace Security.Tests.SPO
{
    public class ClientSiteTests
    {
        /// <summary>A context whose every query is answered 403 Forbidden.</summary>
        private class ForbiddenContext : ClientContext
        {
            public ForbiddenContext(string url) : base(url) { }

            /// <summary>
            /// Throws a WebException with ProtocolError status and a mocked response whose
            /// StatusCode is Forbidden, the shape HttpWebRequest gives a refused request.
            /// </summary>
            public override Task ExecuteQueryAsync()
            {
                var response = new Mock<HttpWebResponse>();
                response.Setup(r => r.StatusCode).Returns(HttpStatusCode.Forbidden);
                throw new WebException("forbidden", null, WebExceptionStatus.ProtocolError, response.Object);
            }
        }

        // A path whose site URL may not be read (403) is the site collection, and is given back.
        [Fact]
        public void GetSiteCollectionUrlFromPageUrl_GivesThePathWhoseSiteUrlIsForbidden()
        {
            var auth = new Mock<IPointAuthenticationContext>();
            // Each requested URL gets its own ForbiddenContext, so every probed path is refused.
            auth.Setup(a => a.GetClientContext(It.IsAny<string>())).Returns((string url) => new ForbiddenContext(url));

            Assert.Equal("https://contoso.sharepoint.com/sites/a",
                ClientSite.GetSiteCollectionUrlFromPageUrl("https://contoso.sharepoint.com/sites/a/", ClientObjectModelVersionEnum.SP2013, auth.Object));
        }
    }
}
