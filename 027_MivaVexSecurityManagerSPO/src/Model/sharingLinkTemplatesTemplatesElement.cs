/*
 * Maps the XML of one sharing-link template entry onto classes that XmlSerializer can read and
 * write: the entry element, the link details under it, and the creator record under those details.
 * Each class binds child elements by property name in the data-services namespace, so a property's
 * name and casing must match the payload exactly, and an absent element leaves its property null.
 * The metadata-namespace type and null attributes go into dedicated properties, and
 * ClientListItemSharingInfo keeps an entry only when linkDetails is present and its null flag is
 * false.
 */
using System;
using System.Xml.Serialization;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// One template entry. Each of its six properties is its own wrapper type, so every child
    /// element maps to a class rather than to a primitive, and a child missing from the XML leaves
    /// null in that property.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElement
    {
        /// <summary>
        /// Private backing fields. The serializer works only through the public properties below,
        /// which store and return values with no checks, so null is a normal value for any of them.
        /// </summary>
        private sharingLinkTemplatesTemplatesElementLinkDetails linkDetailsField;

        private sharingLinkTemplatesTemplatesElementPasswordProtected passwordProtectedField;

        private sharingLinkTemplatesTemplatesElementRole roleField;

        private sharingLinkTemplatesTemplatesElementScope scopeField;

        private sharingLinkTemplatesTemplatesElementShareKind shareKindField;

        private sharingLinkTemplatesTemplatesElementTrackLinkUsers trackLinkUsersField;

        /// <summary>
        /// Bound to the lowercase linkDetails child element. The sharing-info constructor drops
        /// entries where this is null or where its null attribute is true, so only entries passing
        /// both tests become ClientSharingLinkInfo objects.
        /// </summary>
        public sharingLinkTemplatesTemplatesElementLinkDetails linkDetails
        {
            get
            {
                return this.linkDetailsField;
            }
            set
            {
                this.linkDetailsField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementPasswordProtected passwordProtected
        {
            get
            {
                return this.passwordProtectedField;
            }
            set
            {
                this.passwordProtectedField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementRole role
        {
            get
            {
                return this.roleField;
            }
            set
            {
                this.roleField = value;
            }
        }

        /// <summary>
        /// Element-level scope, a separate child element and a separate type from
        /// LinkDetails.Scope.
        /// </summary>
        public sharingLinkTemplatesTemplatesElementScope scope
        {
            get
            {
                return this.scopeField;
            }
            set
            {
                this.scopeField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementShareKind shareKind
        {
            get
            {
                return this.shareKindField;
            }
            set
            {
                this.shareKindField = value;
            }
        }

        /// <summary>
        /// Element-level trackLinkUsers, distinct from LinkDetails.TrackLinkUsers, which is bound
        /// through the capitalised element name.
        /// </summary>
        public sharingLinkTemplatesTemplatesElementTrackLinkUsers trackLinkUsers
        {
            get
            {
                return this.trackLinkUsersField;
            }
            set
            {
                this.trackLinkUsersField = value;
            }
        }
    }

    /// <summary>
    /// Details of one sharing link. Unlike the entry class, its properties are PascalCase, so it
    /// binds to capitalised child elements such as Url and IsActive. Most values are wrapper types,
    /// while Created, Expiration, ShareTokenString and Url are plain values and
    /// PasswordLastModified is untyped.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetails
    {
        private sharingLinkTemplatesTemplatesElementLinkDetailsAllowsAnonymousAccess allowsAnonymousAccessField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsApplicationId applicationIdField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsBlocksDownload blocksDownloadField;

        /// <summary>
        /// Nullable so that a missing Created element leaves null rather than DateTime.MinValue.
        /// </summary>
        private System.DateTime? createdField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedBy createdByField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsDescription descriptionField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsEmbeddable embeddableField;

        /// <summary>
        /// Expiration is kept as raw text, so the serializer copies it unchanged and never has to
        /// parse a date. An empty element yields an empty string, which ExpirationDate turns into
        /// null.
        /// </summary>
        private string expirationField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsHasExternalGuestInvitees hasExternalGuestInviteesField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsInvitations invitationsField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsActive isActiveField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsAddressBarLink isAddressBarLinkField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsCreateOnlyLink isCreateOnlyLinkField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsDefault isDefaultField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsEditLink isEditLinkField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsFormsLink isFormsLinkField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsReviewLink isReviewLinkField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsIsUnhealthy isUnhealthyField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLimitUseToApplication limitUseToApplicationField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLinkKind linkKindField;

        /// <summary>
        /// Typed as object, so the serializer accepts this element without a fixed conversion.
        /// Callers must check the runtime type of whatever it holds before using it.
        /// </summary>
        private object passwordLastModifiedField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsPasswordLastModifiedBy passwordLastModifiedByField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsRequiresPassword requiresPasswordField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsRestrictedShareMembership restrictedShareMembershipField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsScope scopeField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsShareId shareIdField;

        /// <summary>
        /// The share token and the link URL are plain strings copied unchanged, and each is null
        /// when its element is absent.
        /// </summary>
        private string shareTokenStringField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsTrackLinkUsers trackLinkUsersField;

        private string urlField;

        /// <summary>
        /// Holds the metadata-namespace type attribute; see the type property below.
        /// </summary>
        private string typeField;

        /// <summary>
        /// Holds the metadata-namespace null attribute. It stays false when the attribute is
        /// absent, and the sharing-info filter then keeps the entry as a real link.
        /// </summary>
        private bool nullField;

        /// <summary>
        /// Pairs with the property named null through the serializer's nullSpecified naming
        /// convention. On reading it is set true when the attribute is present, and on writing the
        /// attribute is emitted only while it is true.
        /// </summary>
        private bool nullFieldSpecified;

        public sharingLinkTemplatesTemplatesElementLinkDetailsAllowsAnonymousAccess AllowsAnonymousAccess
        {
            get
            {
                return this.allowsAnonymousAccessField;
            }
            set
            {
                this.allowsAnonymousAccessField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsApplicationId ApplicationId
        {
            get
            {
                return this.applicationIdField;
            }
            set
            {
                this.applicationIdField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsBlocksDownload BlocksDownload
        {
            get
            {
                return this.blocksDownloadField;
            }
            set
            {
                this.blocksDownloadField = value;
            }
        }

        public System.DateTime? Created
        {
            get
            {
                return this.createdField;
            }
            set
            {
                this.createdField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedBy CreatedBy
        {
            get
            {
                return this.createdByField;
            }
            set
            {
                this.createdByField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsDescription Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsEmbeddable Embeddable
        {
            get
            {
                return this.embeddableField;
            }
            set
            {
                this.embeddableField = value;
            }
        }

        /// <summary>
        /// Raw serialized form of the expiration. Assign this property to change it, since
        /// ExpirationDate has no setter.
        /// </summary>
        public string Expiration
        {
            get
            {
                return this.expirationField;
            }
            set
            {
                this.expirationField = value;
            }
        }

        /// <summary>
        /// Computed, read-only view that XmlIgnore keeps out of serialization, so it never shows up
        /// as an element in the XML.
        /// </summary>
        [XmlIgnore]
        public DateTime? ExpirationDate
        {
            get
            {
                if (string.IsNullOrEmpty(this.expirationField))
                    return null;

                // Parsed again on every read using the current culture. Text that cannot be parsed
                // throws FormatException to the caller, and text ending in Z comes back converted
                // to local time with Kind set to Local.
                return DateTime.Parse(this.expirationField);
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsHasExternalGuestInvitees HasExternalGuestInvitees
        {
            get
            {
                return this.hasExternalGuestInviteesField;
            }
            set
            {
                this.hasExternalGuestInviteesField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsInvitations Invitations
        {
            get
            {
                return this.invitationsField;
            }
            set
            {
                this.invitationsField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsActive IsActive
        {
            get
            {
                return this.isActiveField;
            }
            set
            {
                this.isActiveField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsAddressBarLink IsAddressBarLink
        {
            get
            {
                return this.isAddressBarLinkField;
            }
            set
            {
                this.isAddressBarLinkField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsCreateOnlyLink IsCreateOnlyLink
        {
            get
            {
                return this.isCreateOnlyLinkField;
            }
            set
            {
                this.isCreateOnlyLinkField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsDefault IsDefault
        {
            get
            {
                return this.isDefaultField;
            }
            set
            {
                this.isDefaultField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsEditLink IsEditLink
        {
            get
            {
                return this.isEditLinkField;
            }
            set
            {
                this.isEditLinkField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsFormsLink IsFormsLink
        {
            get
            {
                return this.isFormsLinkField;
            }
            set
            {
                this.isFormsLinkField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsReviewLink IsReviewLink
        {
            get
            {
                return this.isReviewLinkField;
            }
            set
            {
                this.isReviewLinkField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsIsUnhealthy IsUnhealthy
        {
            get
            {
                return this.isUnhealthyField;
            }
            set
            {
                this.isUnhealthyField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsLimitUseToApplication LimitUseToApplication
        {
            get
            {
                return this.limitUseToApplicationField;
            }
            set
            {
                this.limitUseToApplicationField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsLinkKind LinkKind
        {
            get
            {
                return this.linkKindField;
            }
            set
            {
                this.linkKindField = value;
            }
        }

        public object PasswordLastModified
        {
            get
            {
                return this.passwordLastModifiedField;
            }
            set
            {
                this.passwordLastModifiedField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsPasswordLastModifiedBy PasswordLastModifiedBy
        {
            get
            {
                return this.passwordLastModifiedByField;
            }
            set
            {
                this.passwordLastModifiedByField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsRequiresPassword RequiresPassword
        {
            get
            {
                return this.requiresPasswordField;
            }
            set
            {
                this.requiresPasswordField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsRestrictedShareMembership RestrictedShareMembership
        {
            get
            {
                return this.restrictedShareMembershipField;
            }
            set
            {
                this.restrictedShareMembershipField = value;
            }
        }

        /// <summary>
        /// Link-level scope, bound to the capitalised Scope element. It is a separate type and a
        /// separate element from the entry's own scope.
        /// </summary>
        public sharingLinkTemplatesTemplatesElementLinkDetailsScope Scope
        {
            get
            {
                return this.scopeField;
            }
            set
            {
                this.scopeField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsShareId ShareId
        {
            get
            {
                return this.shareIdField;
            }
            set
            {
                this.shareIdField = value;
            }
        }

        public string ShareTokenString
        {
            get
            {
                return this.shareTokenStringField;
            }
            set
            {
                this.shareTokenStringField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsTrackLinkUsers TrackLinkUsers
        {
            get
            {
                return this.trackLinkUsersField;
            }
            set
            {
                this.trackLinkUsersField = value;
            }
        }

        public string Url
        {
            get
            {
                return this.urlField;
            }
            set
            {
                this.urlField = value;
            }
        }

        /// <summary>
        /// Reads the type attribute from the metadata namespace. Qualified form means the attribute
        /// must carry that namespace's prefix, so an unprefixed type attribute is not bound here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <summary>
        /// The @ lets the keyword serve as a name, and the serializer still binds the attribute
        /// called null in the metadata namespace. Its text must be an XML Boolean such as true,
        /// false, 1 or 0, or deserialization fails.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null
        {
            get
            {
                return this.nullField;
            }
            set
            {
                this.nullField = value;
            }
        }

        /// <summary>
        /// XmlIgnore stops this flag from being treated as an attribute or element of its own. It
        /// only records whether null was present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool nullSpecified
        {
            get
            {
                return this.nullFieldSpecified;
            }
            set
            {
                this.nullFieldSpecified = value;
            }
        }
    }

    /// <summary>
    /// Creator of the link. Its property names are lowercase, unlike its parent's, so it binds to
    /// lowercase child elements such as email and loginName. Renaming or recasing a property stops
    /// it from receiving data without any error.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsCreatedBy
    {
        private string emailField;

        /// <summary>
        /// The creator's expiration is a wrapper type, unlike the string Expiration on the link
        /// details, and this class has no parsed counterpart for it.
        /// </summary>
        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByExpiration expirationField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByID idField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsActive isActiveField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsExternal isExternalField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByJobTitle jobTitleField;

        /// <summary>
        /// Login, display name and principal name are plain strings copied unchanged, and each is
        /// null when its element is absent.
        /// </summary>
        private string loginNameField;

        private string nameField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByPrincipalType principalTypeField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByUserId userIdField;

        private string userPrincipalNameField;

        /// <summary>
        /// Holds the type attribute on the creator element.
        /// </summary>
        private string typeField;

        public string email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByExpiration expiration
        {
            get
            {
                return this.expirationField;
            }
            set
            {
                this.expirationField = value;
            }
        }

        /// <summary>
        /// Bound to the lowercase id element; the ID suffix on the type name has no effect on
        /// binding.
        /// </summary>
        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByID id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsActive isActive
        {
            get
            {
                return this.isActiveField;
            }
            set
            {
                this.isActiveField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByIsExternal isExternal
        {
            get
            {
                return this.isExternalField;
            }
            set
            {
                this.isExternalField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByJobTitle jobTitle
        {
            get
            {
                return this.jobTitleField;
            }
            set
            {
                this.jobTitleField = value;
            }
        }

        public string loginName
        {
            get
            {
                return this.loginNameField;
            }
            set
            {
                this.loginNameField = value;
            }
        }

        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByPrincipalType principalType
        {
            get
            {
                return this.principalTypeField;
            }
            set
            {
                this.principalTypeField = value;
            }
        }

        public sharingLinkTemplatesTemplatesElementLinkDetailsCreatedByUserId userId
        {
            get
            {
                return this.userIdField;
            }
            set
            {
                this.userIdField = value;
            }
        }

        public string userPrincipalName
        {
            get
            {
                return this.userPrincipalNameField;
            }
            set
            {
                this.userPrincipalNameField = value;
            }
        }

        /// <summary>
        /// The same metadata-namespace type attribute as on the link details. This class has no
        /// null attribute, so a creator cannot be flagged null the way link details can.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }
}
