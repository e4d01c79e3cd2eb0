/*
 * XmlSerializer types for the leaf values of a sharing link template in the GetSharingInformation
 * reply. Every class has the same shape and differs only in the CLR type of Value: bool, string or
 * int. That type decides how the element text is parsed, as xs:boolean, as written, or as xs:int.
 * The type and null attributes match only when they carry the metadata namespace, and an absent
 * attribute leaves its default of null or false.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MivaVex.SecurityManager.SPO.Model
{
    // Single-valued elements of a sharing link template in the service reply: each keeps its
    // text as Value and the element's type and null markers from the metadata namespace.
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsAllowsAnonymousAccess
    {
        /// <summary>
        /// Qualified form with this namespace means only an attribute bound to the metadata
        /// namespace matches, whatever its prefix. A plain type attribute is ignored, and this
        /// stays null.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        /// <summary>
        /// The attribute's own text is read as xs:boolean, so true or 1 sets it. It is never
        /// checked against Value.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// Read as xs:boolean, so true, false, 1 or 0 are accepted. Any other text makes
        /// Deserialize throw.
        /// </summary>
        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// String Value: the text is taken as written, so no content can fail to parse here.
    /// [System.Serializable] plays no part in XmlSerializer's reading.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsApplicationId
    {
        /// <summary>
        /// Holds type name text only; parsing of Value never consults it.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// The id stays text, and nothing here checks its format.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool Value again, under the same xs:boolean rules as the anonymous access class above.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsBlocksDownload
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        /// <summary>
        /// Nothing ties this flag to Value: a true null marker can sit beside any Value the text
        /// gives.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// The expiration is kept as unparsed text, so an unexpected date format cannot break
    /// deserialization. Turning it into a date is left to whoever reads Value.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByExpiration
    {
        /// <summary>
        /// Carries the type name the reply declares. It does not steer parsing, since Value's CLR
        /// type is fixed at string.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Int Value, read with xs:int rules: digits with an optional sign within the 32-bit range,
    /// otherwise Deserialize throws.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByID
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// The number is stored as sent; nothing here resolves it to a user.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Bool flag class. As for every bool Value here, the texts 1 and true are equivalent.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsActive
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Like its CreatedBy neighbours, this is a separate type for its element even though the
    /// members match.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsExternal
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// The text 0 or false gives false.
        /// </summary>
        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// The job title stays exactly the text the reply sends.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByJobTitle
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// An int with no enum cast: the principal type number passes through as sent, even one that no
    /// enum lists.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByPrincipalType
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// Read under xs:int rules, like the ID class above.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Unlike the int ID element, this id is kept as text, so the two cannot be confused by type.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByUserId
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// String Value; the description text is mapped as it is.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsDescription
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool flag, parsed the xs:boolean way like the rest.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsEmbeddable
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag: 1 or true gives true.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsHasExternalGuestInvitees
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        /// <summary>
        /// Defaults to false when the reply omits the attribute, so absence and an explicit false
        /// look alike.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// String Value. Only the element's text nodes reach it; a child element inside would find no
    /// member here and be skipped.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsInvitations
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// Whatever text the invitations element carries is kept verbatim, not split or parsed.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool flag. Each of the CreatedBy and LastModifiedBy elements has its own is-active class as
    /// well, and all are separate types.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsActive
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag under xs:boolean parsing.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsAddressBarLink
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// True for the text true or 1. Any other text fails the whole Deserialize call, not just
        /// this member.
        /// </summary>
        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag with the same shape as the IsAddressBarLink class.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsCreateOnlyLink
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag. Nothing here decides which template is the default; the value is only read.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsDefault
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag that, as SharePointSharingLinkKind describes, tells a view link from an edit link
    /// when the link kind is AnonymousAccess, number 4.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsEditLink
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// With LinkKind 4, true here means an edit link and false means a view link.
        /// </summary>
        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag, read like every bool Value here.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsFormsLink
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag; the text true or 1 sets it.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsReviewLink
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag, mapped the same way as the other link detail flags.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsIsUnhealthy
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        /// <summary>
        /// The null marker is exposed but not applied: Value is read even when the marker says
        /// true.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Expiration kept as raw text, as with the CreatedBy expiration class.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByExpiration
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// No date parsing happens here, so a value in any format deserializes. Converting it is up
        /// to the reader of Value.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Int Value under xs:int rules; text outside the 32-bit range makes Deserialize throw.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByID
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Bool flag that pairs by name with the CreatedBy is-active class but is a type of its own.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsActive
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag, mapped the same way as the CreatedBy is-external class.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsExternal
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// String job title, kept as written.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByJobTitle
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Int kept without an enum cast, like the CreatedBy principal type class.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByPrincipalType
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// Any in-range integer is accepted, whether or not it is a listed principal type.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Text id, distinct in kind from the int LastModifiedBy ID element.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByUserId
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool flag, read the xs:boolean way.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLimitUseToApplication
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Int Value on the SharePointSharingLinkKind numbering, for example 2 is OrganizationView. No
    /// cast happens here, so a number the enum lacks still deserializes.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLinkKind
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// The text 4 gives AnonymousAccess, which covers view and edit alike, so IsEditLink must
        /// be read together with it.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// String Value; the text is stored as sent.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsPasswordLastModifiedBy
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool flag: true or 1 gives true.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsRequiresPassword
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag, mapped like the other link detail flags.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsRestrictedShareMembership
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Int Value kept as the raw number; nothing here maps it to a named scope.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsScope
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// The share id stays text, with no format check.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsShareId
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Bool flag under the link details. It is a separate type from the element-level
    /// TrackLinkUsers class further down.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsTrackLinkUsers
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Bool flag; its text follows xs:boolean rules.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementPasswordProtected
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }

    /// <summary>
    /// Int Value, kept as the raw number with no mapping to a role here.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementRole
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// The text must be an integer within the 32-bit range, or Deserialize throws.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Has the same members as the LinkDetails scope class but is a separate type, so changing one
    /// leaves the other as it is.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementScope
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Int Value, kept as the raw share kind number.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementShareKind
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        /// <summary>
        /// Parsed as xs:int, so leading or trailing white space is tolerated but a fraction is not.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    /// <summary>
    /// Same shape as the LinkDetails TrackLinkUsers class, but a type of its own.
    /// </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementTrackLinkUsers
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type { get; set; }

        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }
}
