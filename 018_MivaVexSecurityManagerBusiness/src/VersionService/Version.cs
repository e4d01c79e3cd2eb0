namespace MivaVex.SecurityManager.Business.VersionService {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    
    /// <summary>
    ///   Client of the maker's version web service, which tells whether an application version is
    ///   the newest; its address is the VersionService setting of the host's config file.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="VersionSoap", Namespace="https://tempuri.org/")]
    public class Version : SoapHttpClientProtocol {
        
        public Version() {
            this.Url = MivaVex.SecurityManager.Business.Properties.Settings.Default.MivaVex_SecurityManager_Business_VersionService_Version;
        }
        
        [SoapDocumentMethodAttribute("https://tempuri.org/UpToDate", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public bool UpToDate(int productId, string version, int serialNo, string machineName) {
            object[] results = this.Invoke("UpToDate", new object[] {
                        productId,
                        version,
                        serialNo,
                        machineName});
            return ((bool)(results[0]));
        }
    }
}
