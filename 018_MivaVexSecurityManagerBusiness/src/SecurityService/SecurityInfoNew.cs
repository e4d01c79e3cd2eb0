namespace MivaVex.SecurityManager.Business.SecurityService {
    
    /// <summary>
    ///   The licensing web service's answer in its newer form, which also names the licence's
    ///   order and contacts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://tempuri.org/")]
    public partial class SecurityInfoNew : SecurityInfo {
        
        public string DeliveryContactId { get; set; }
        
        public string BillingContactId { get; set; }
        
        public string OrderRefNumber { get; set; }
    }
}
