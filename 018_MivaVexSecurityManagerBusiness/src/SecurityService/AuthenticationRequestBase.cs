namespace MivaVex.SecurityManager.Business.SecurityService {
    
    /// <summary>
    ///   The common base of the licensing web service's authentication requests. Its fields
    ///   belong to the licensing server's protocol, which no file here gives, so it carries none.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://tempuri.org/")]
    public partial class AuthenticationRequestBase {
    }
}
