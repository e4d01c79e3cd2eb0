namespace MivaVex.SecurityManager.Business.SecurityService {
    
    /// <summary>
    ///   The licensing web service's answer to an authentication: its status and, when a licence
    ///   is issued, the licence text.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://tempuri.org/")]
    public partial class SecurityInfo {
        
        public string Description { get; set; }
        
        public string Guid { get; set; }
        
        public string Name { get; set; }
        
        public SecurityStatus SecurityStatus { get; set; }
        
        public string License { get; set; }
        
        public LicenseStatusEnum LicenseStatus { get; set; }
        
        public DeactivationStatusEnum DeactivationStatus { get; set; }
    }
}
