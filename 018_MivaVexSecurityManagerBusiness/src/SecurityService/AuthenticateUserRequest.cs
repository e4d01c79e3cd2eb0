namespace MivaVex.SecurityManager.Business.SecurityService {
    
    /// <summary>
    ///   The licensing web service's request to authenticate a user offline (AuthenticateUserOffline).
    ///   Its fields belong to the licensing server's protocol, which no file here gives, so it
    ///   carries none.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://tempuri.org/")]
    public partial class AuthenticateUserRequest : AuthenticationRequestBase {
    }
}
