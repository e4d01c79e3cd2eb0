/*
 * XmlSerializer maps a SharePoint Atom sharing-information answer onto GetSharingInformationData.
 * Answer holds two templates: one with full link details and one whose linkDetails carries the
 * m:null marker. The single test deserializes it and walks content, properties,
 * sharingLinkTemplates and templates down to the element array. It then checks the typed values of
 * the first element and the null flag of the second.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MivaVex.SecurityManager.SPO.Model;
using Xunit;

namespace Security.Tests.SPO
{
    public class GetSharingInformationDataTests
    {
        /// <summary>
        /// Elements are matched by namespace as well as by name. The d: and m: prefixes must
        /// therefore bind to these exact namespace URIs, or the serializer ignores those elements
        /// and the typed values stay unset.
        /// </summary>
        private const string Answer =
            "<entry xmlns=\"http://www.w3.org/2005/Atom\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">" +
            "<content type=\"application/xml\"><m:properties><d:sharingLinkTemplates m:type=\"SP.Sharing.SharingLinkDefaultTemplatesCollection\"><d:templates>" +
            "<d:element><d:linkDetails m:type=\"SP.SharingLinkInfo\">" +
            "<d:AllowsAnonymousAccess m:type=\"Edm.Boolean\">true</d:AllowsAnonymousAccess>" +
            "<d:IsEditLink m:type=\"Edm.Boolean\">true</d:IsEditLink>" +
            "<d:LinkKind m:type=\"Edm.Int32\">4</d:LinkKind>" +
            "<d:RequiresPassword m:type=\"Edm.Boolean\">false</d:RequiresPassword>" +
            "<d:ShareId m:type=\"Edm.Guid\">3f2504e0-4f89-11d3-9a0c-0305e82c3301</d:ShareId>" +
            "<d:Url>https://contoso.sharepoint.com/:w:/s/team/abc</d:Url>" +
            "</d:linkDetails></d:element>" +
            "<d:element><d:linkDetails m:null=\"true\" /></d:element>" +
            "</d:templates></d:sharingLinkTemplates></m:properties></content></entry>";

        // The item-sharing job reads each template's link details from SharePoint's Atom answer;
        // an element whose linkDetails carries the null marker holds no link.
        [Fact]
        public void Deserialize_ReadsLinkDetailsAndNullMarker()
        {
            var data = (GetSharingInformationData)new XmlSerializer(typeof(GetSharingInformationData)).Deserialize(new StringReader(Answer));

            var elements = data.content.properties.sharingLinkTemplates.templates.element;
            Assert.Equal(2, elements.Length);

            var details = elements[0].linkDetails;
            // The first linkDetails has no m:null attribute, so @null reads as false.
            Assert.False(details.@null);
            // LinkKind, like the other typed fields, is read through .Value. The wire value 4 must
            // equal SharePointSharingLinkKind.AnonymousAccess cast to int.
            Assert.Equal((int)SharePointSharingLinkKind.AnonymousAccess, details.LinkKind.Value);
            Assert.True(details.AllowsAnonymousAccess.Value);
            Assert.True(details.IsEditLink.Value);
            Assert.False(details.RequiresPassword.Value);
            Assert.Equal("3f2504e0-4f89-11d3-9a0c-0305e82c3301", details.ShareId.Value);
            Assert.Equal("https://contoso.sharepoint.com/:w:/s/team/abc", details.Url);

            Assert.True(elements[1].linkDetails.@null);
            // This filter keeps only elements that exist and hold real link details. Of the two
            // elements here, only the first passes.
            Assert.Single(elements, x => x?.linkDetails != null && !x.linkDetails.@null);
        }
    }
}
