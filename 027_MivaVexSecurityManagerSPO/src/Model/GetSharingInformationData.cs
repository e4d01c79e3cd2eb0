/*
 * XmlSerializer follows the reply through nested types, each naming the XML namespace its child
 * lives in: content under Atom, properties in the OData metadata namespace, and the data namespace
 * from there down. A child found in another namespace is not matched, which leaves its property
 * null.
 */
using System.Xml.Serialization;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// The Atom entry that GetSharingInformation answers with; XmlSerializer reads it down to the
    /// list of sharing link templates: content, properties, sharingLinkTemplates, templates,
    /// element.
    /// </summary>
    [System.Serializable]
    [XmlRoot("entry", Namespace = "http://www.w3.org/2005/Atom")]
    public class GetSharingInformationData
    {
        public GetSharingInformationDataContent content { get; set; }
    }

    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.w3.org/2005/Atom")]
    public class GetSharingInformationDataContent
    {
        /// <summary>
        /// Although content is an Atom element, its properties child must carry the metadata
        /// namespace to match.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public GetSharingInformationDataProperties properties { get; set; }
    }

    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
    public class GetSharingInformationDataProperties
    {
        [XmlElement(Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
        public sharingLinkTemplates sharingLinkTemplates { get; set; }
    }

    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplates
    {
        public sharingLinkTemplatesTemplates templates { get; set; }
    }

    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplates
    {
        /// <summary>
        /// XmlElement on the array flattens it: each repeated element child becomes one entry, with
        /// no wrapping element.
        /// </summary>
        [XmlElement("element")]
        public sharingLinkTemplatesTemplatesElement[] element { get; set; }
    }
}
