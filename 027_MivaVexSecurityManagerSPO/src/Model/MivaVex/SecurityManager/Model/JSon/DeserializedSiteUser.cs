/*
 * Site user deserialized from JSON, with login name, display title, email, principal type, guest
 * flags and admin flag.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class DeserializedSiteUser : IDeserializedSiteUser
    { 
        public int Id { get; set; }
        public string LoginName { get; set; }
        public string Title { get; set; }
        public int PrincipalType { get; set; } 
        public DeserializedAadObjectId AadObjectId { get; set; }        
        public string Email { get; set; }       
        public bool IsEmailAuthenticationGuestUser { get; set; }       
        public bool IsShareByEmailGuestUser { get; set; }
        public bool IsSiteAdmin { get; set; }

        /// <summary>
        /// Returns the concrete AadObjectId through the interface type, or null if none was
        /// deserialized.
        /// </summary>
        IDeserializedAadObjectId IDeserializedSiteUser.AadObjectId => this.AadObjectId;

    }
}
