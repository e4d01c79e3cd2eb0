namespace MivaVex.SecurityManager.Business.SecurityService {
    
    /// <summary>
    ///   The SOAP header that the licensing web service client sends with its calls. Its fields
    ///   belong to the licensing server's protocol, which no file here gives, so it carries none.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="https://tempuri.org/", IsNullable=false)]
    public partial class AdditionalInfo : System.Web.Services.Protocols.SoapHeader {
    }
}
