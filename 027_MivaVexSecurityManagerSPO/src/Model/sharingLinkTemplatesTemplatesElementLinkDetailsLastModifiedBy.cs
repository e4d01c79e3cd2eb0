/*
 * Maps one XML element in the data services namespace onto a plain object that XmlSerializer can
 * fill and write. Four members are plain strings read from child elements. Seven members are typed
 * as separate classes, so their child elements become nested objects. One more string comes from a
 * qualified XML attribute rather than a child element. Each public property only reads or writes
 * its private backing field, so nothing is validated or derived while parsing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Serializable also allows runtime serialization of instances; DesignerCategory("code") makes
    /// design tools open the class as code rather than in a designer.
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedBy
    {

        /// <summary>
        /// Backing fields are private, so XmlSerializer reaches them only through the public
        /// properties below.
        /// </summary>
        private string emailField;

        /// <summary>
        /// Unlike the string fields, this and the other typed fields hold nested objects: a missing
        /// child element leaves the field null, while an empty one yields an object with default
        /// members.
        /// </summary>
        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByExpiration expirationField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByID idField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsActive isActiveField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsExternal isExternalField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByJobTitle jobTitleField;

        private string loginNameField;

        private string nameField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByPrincipalType principalTypeField;

        private sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByUserId userIdField;

        private string userPrincipalNameField;

        /// <summary>
        /// Filled from an attribute on the element itself, not from a child element.
        /// </summary>
        private string typeField;

        /// <summary>
        /// With no XmlElement attribute, the element name is the property name exactly, lowercase
        /// included, so renaming the property stops it matching incoming XML; a null value is left
        /// out when serializing.
        /// </summary>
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByExpiration expiration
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByID id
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsActive isActive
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByIsExternal isExternal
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByJobTitle jobTitle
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByPrincipalType principalType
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

        public sharingLinkTemplatesTemplatesElementLinkDetailsLastModifiedByUserId userId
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
        /// Qualified form binds the attribute only under the metadata namespace, so an unqualified
        /// type attribute on the element is not read here and this stays null.
        /// </summary>
        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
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
