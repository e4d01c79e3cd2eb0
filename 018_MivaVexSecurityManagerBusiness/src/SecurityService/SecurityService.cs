namespace MivaVex.SecurityManager.Business.SecurityService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityServiceSoap", Namespace="https://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AuthenticationRequestBase))]
    public class SecurityService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AdditionalInfo additionalInfoValueField;
        
        private System.Threading.SendOrPostCallback AuthenticateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserNewOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserNew2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserNewV3OperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserNewV4OperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateWithKeyV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateWithKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeactivateKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetConsultantLicenseStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetConsultantLicenseStatusV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetConsultantLicenseStatusV3OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAuthenticationStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAuthenticationStatusV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback WarmUpOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUsingKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserOfflineOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeactivateConsultantactivationOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public SecurityService() {
            this.Url = MivaVex.SecurityManager.Business.Properties.Settings.Default.MivaVex_SecurityManager_Business_SecurityService_SecurityService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public AdditionalInfo AdditionalInfoValue {
            get {
                return this.additionalInfoValueField;
            }
            set {
                this.additionalInfoValueField = value;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event AuthenticateUserCompletedEventHandler AuthenticateUserCompleted;
        
        public event AuthenticateUserNewCompletedEventHandler AuthenticateUserNewCompleted;
        
        public event AuthenticateUserNew2CompletedEventHandler AuthenticateUserNew2Completed;
        
        public event AuthenticateUserNewV3CompletedEventHandler AuthenticateUserNewV3Completed;
        
        public event AuthenticateUserNewV4CompletedEventHandler AuthenticateUserNewV4Completed;
        
        public event AuthenticateWithKeyV2CompletedEventHandler AuthenticateWithKeyV2Completed;
        
        public event AuthenticateWithKeyCompletedEventHandler AuthenticateWithKeyCompleted;
        
        public event DeactivateKeyCompletedEventHandler DeactivateKeyCompleted;
        
        public event GetConsultantLicenseStatusCompletedEventHandler GetConsultantLicenseStatusCompleted;
        
        public event GetConsultantLicenseStatusV2CompletedEventHandler GetConsultantLicenseStatusV2Completed;
        
        public event GetConsultantLicenseStatusV3CompletedEventHandler GetConsultantLicenseStatusV3Completed;
        
        public event GetAuthenticationStatusCompletedEventHandler GetAuthenticationStatusCompleted;
        
        public event GetAuthenticationStatusV2CompletedEventHandler GetAuthenticationStatusV2Completed;
        
        public event WarmUpCompletedEventHandler WarmUpCompleted;
        
        public event AuthenticateUsingKeyCompletedEventHandler AuthenticateUsingKeyCompleted;
        
        public event AuthenticateUserOfflineCompletedEventHandler AuthenticateUserOfflineCompleted;
        
        public event DeactivateConsultantactivationCompletedEventHandler DeactivateConsultantactivationCompleted;
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUser", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfo AuthenticateUser(string Email, string PasswordHash, string Signature) {
            object[] results = this.Invoke("AuthenticateUser", new object[] {
                        Email,
                        PasswordHash,
                        Signature});
            return ((SecurityInfo)(results[0]));
        }
        
        public void AuthenticateUserAsync(string Email, string PasswordHash, string Signature) {
            this.AuthenticateUserAsync(Email, PasswordHash, Signature, null);
        }
        
        public void AuthenticateUserAsync(string Email, string PasswordHash, string Signature, object userState) {
            if ((this.AuthenticateUserOperationCompleted == null)) {
                this.AuthenticateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserOperationCompleted);
            }
            this.InvokeAsync("AuthenticateUser", new object[] {
                        Email,
                        PasswordHash,
                        Signature}, this.AuthenticateUserOperationCompleted, userState);
        }
        
        private void OnAuthenticateUserOperationCompleted(object arg) {
            if ((this.AuthenticateUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserCompleted(this, new AuthenticateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUserNew", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUserNew(string Email, string PasswordHash, string Signature, bool Lic) {
            object[] results = this.Invoke("AuthenticateUserNew", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUserNewAsync(string Email, string PasswordHash, string Signature, bool Lic) {
            this.AuthenticateUserNewAsync(Email, PasswordHash, Signature, Lic, null);
        }
        
        public void AuthenticateUserNewAsync(string Email, string PasswordHash, string Signature, bool Lic, object userState) {
            if ((this.AuthenticateUserNewOperationCompleted == null)) {
                this.AuthenticateUserNewOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserNewOperationCompleted);
            }
            this.InvokeAsync("AuthenticateUserNew", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic}, this.AuthenticateUserNewOperationCompleted, userState);
        }
        
        private void OnAuthenticateUserNewOperationCompleted(object arg) {
            if ((this.AuthenticateUserNewCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserNewCompleted(this, new AuthenticateUserNewCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUserNew2", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUserNew2(string Email, string PasswordHash, string Signature, bool Lic, string versionStr) {
            object[] results = this.Invoke("AuthenticateUserNew2", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUserNew2Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr) {
            this.AuthenticateUserNew2Async(Email, PasswordHash, Signature, Lic, versionStr, null);
        }
        
        public void AuthenticateUserNew2Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, object userState) {
            if ((this.AuthenticateUserNew2OperationCompleted == null)) {
                this.AuthenticateUserNew2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserNew2OperationCompleted);
            }
            this.InvokeAsync("AuthenticateUserNew2", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr}, this.AuthenticateUserNew2OperationCompleted, userState);
        }
        
        private void OnAuthenticateUserNew2OperationCompleted(object arg) {
            if ((this.AuthenticateUserNew2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserNew2Completed(this, new AuthenticateUserNew2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUserNewV3", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUserNewV3(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId) {
            object[] results = this.Invoke("AuthenticateUserNewV3", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr,
                        productFamilyId});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUserNewV3Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId) {
            this.AuthenticateUserNewV3Async(Email, PasswordHash, Signature, Lic, versionStr, productFamilyId, null);
        }
        
        public void AuthenticateUserNewV3Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId, object userState) {
            if ((this.AuthenticateUserNewV3OperationCompleted == null)) {
                this.AuthenticateUserNewV3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserNewV3OperationCompleted);
            }
            this.InvokeAsync("AuthenticateUserNewV3", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr,
                        productFamilyId}, this.AuthenticateUserNewV3OperationCompleted, userState);
        }
        
        private void OnAuthenticateUserNewV3OperationCompleted(object arg) {
            if ((this.AuthenticateUserNewV3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserNewV3Completed(this, new AuthenticateUserNewV3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUserNewV4", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUserNewV4(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId, string userIdHash, string FQDN, string computerId, bool isOffline, string IPAddress) {
            object[] results = this.Invoke("AuthenticateUserNewV4", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr,
                        productFamilyId,
                        userIdHash,
                        FQDN,
                        computerId,
                        isOffline,
                        IPAddress});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUserNewV4Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId, string userIdHash, string FQDN, string computerId, bool isOffline, string IPAddress) {
            this.AuthenticateUserNewV4Async(Email, PasswordHash, Signature, Lic, versionStr, productFamilyId, userIdHash, FQDN, computerId, isOffline, IPAddress, null);
        }
        
        public void AuthenticateUserNewV4Async(string Email, string PasswordHash, string Signature, bool Lic, string versionStr, int productFamilyId, string userIdHash, string FQDN, string computerId, bool isOffline, string IPAddress, object userState) {
            if ((this.AuthenticateUserNewV4OperationCompleted == null)) {
                this.AuthenticateUserNewV4OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserNewV4OperationCompleted);
            }
            this.InvokeAsync("AuthenticateUserNewV4", new object[] {
                        Email,
                        PasswordHash,
                        Signature,
                        Lic,
                        versionStr,
                        productFamilyId,
                        userIdHash,
                        FQDN,
                        computerId,
                        isOffline,
                        IPAddress}, this.AuthenticateUserNewV4OperationCompleted, userState);
        }
        
        private void OnAuthenticateUserNewV4OperationCompleted(object arg) {
            if ((this.AuthenticateUserNewV4Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserNewV4Completed(this, new AuthenticateUserNewV4CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateWithKeyV2", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateWithKeyV2(string computerId, string key, string company, string signature, int productFamilyId, string versionStr, string userIdHash, string FQDN, bool isOffline, string IPAddress) {
            object[] results = this.Invoke("AuthenticateWithKeyV2", new object[] {
                        computerId,
                        key,
                        company,
                        signature,
                        productFamilyId,
                        versionStr,
                        userIdHash,
                        FQDN,
                        isOffline,
                        IPAddress});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateWithKeyV2Async(string computerId, string key, string company, string signature, int productFamilyId, string versionStr, string userIdHash, string FQDN, bool isOffline, string IPAddress) {
            this.AuthenticateWithKeyV2Async(computerId, key, company, signature, productFamilyId, versionStr, userIdHash, FQDN, isOffline, IPAddress, null);
        }
        
        public void AuthenticateWithKeyV2Async(string computerId, string key, string company, string signature, int productFamilyId, string versionStr, string userIdHash, string FQDN, bool isOffline, string IPAddress, object userState) {
            if ((this.AuthenticateWithKeyV2OperationCompleted == null)) {
                this.AuthenticateWithKeyV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateWithKeyV2OperationCompleted);
            }
            this.InvokeAsync("AuthenticateWithKeyV2", new object[] {
                        computerId,
                        key,
                        company,
                        signature,
                        productFamilyId,
                        versionStr,
                        userIdHash,
                        FQDN,
                        isOffline,
                        IPAddress}, this.AuthenticateWithKeyV2OperationCompleted, userState);
        }
        
        private void OnAuthenticateWithKeyV2OperationCompleted(object arg) {
            if ((this.AuthenticateWithKeyV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateWithKeyV2Completed(this, new AuthenticateWithKeyV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateWithKey", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateWithKey(string id, string key, string company, string signature, int productId, string versionStr) {
            object[] results = this.Invoke("AuthenticateWithKey", new object[] {
                        id,
                        key,
                        company,
                        signature,
                        productId,
                        versionStr});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateWithKeyAsync(string id, string key, string company, string signature, int productId, string versionStr) {
            this.AuthenticateWithKeyAsync(id, key, company, signature, productId, versionStr, null);
        }
        
        public void AuthenticateWithKeyAsync(string id, string key, string company, string signature, int productId, string versionStr, object userState) {
            if ((this.AuthenticateWithKeyOperationCompleted == null)) {
                this.AuthenticateWithKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateWithKeyOperationCompleted);
            }
            this.InvokeAsync("AuthenticateWithKey", new object[] {
                        id,
                        key,
                        company,
                        signature,
                        productId,
                        versionStr}, this.AuthenticateWithKeyOperationCompleted, userState);
        }
        
        private void OnAuthenticateWithKeyOperationCompleted(object arg) {
            if ((this.AuthenticateWithKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateWithKeyCompleted(this, new AuthenticateWithKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/DeactivateKey", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew DeactivateKey(string environmentId, int serialNo, string signature, int productId) {
            object[] results = this.Invoke("DeactivateKey", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productId});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void DeactivateKeyAsync(string environmentId, int serialNo, string signature, int productId) {
            this.DeactivateKeyAsync(environmentId, serialNo, signature, productId, null);
        }
        
        public void DeactivateKeyAsync(string environmentId, int serialNo, string signature, int productId, object userState) {
            if ((this.DeactivateKeyOperationCompleted == null)) {
                this.DeactivateKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeactivateKeyOperationCompleted);
            }
            this.InvokeAsync("DeactivateKey", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productId}, this.DeactivateKeyOperationCompleted, userState);
        }
        
        private void OnDeactivateKeyOperationCompleted(object arg) {
            if ((this.DeactivateKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeactivateKeyCompleted(this, new DeactivateKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/GetConsultantLicenseStatus", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew GetConsultantLicenseStatus(string userId, string signature, System.DateTime currentLicenseValidUntil) {
            object[] results = this.Invoke("GetConsultantLicenseStatus", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void GetConsultantLicenseStatusAsync(string userId, string signature, System.DateTime currentLicenseValidUntil) {
            this.GetConsultantLicenseStatusAsync(userId, signature, currentLicenseValidUntil, null);
        }
        
        public void GetConsultantLicenseStatusAsync(string userId, string signature, System.DateTime currentLicenseValidUntil, object userState) {
            if ((this.GetConsultantLicenseStatusOperationCompleted == null)) {
                this.GetConsultantLicenseStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConsultantLicenseStatusOperationCompleted);
            }
            this.InvokeAsync("GetConsultantLicenseStatus", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil}, this.GetConsultantLicenseStatusOperationCompleted, userState);
        }
        
        private void OnGetConsultantLicenseStatusOperationCompleted(object arg) {
            if ((this.GetConsultantLicenseStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConsultantLicenseStatusCompleted(this, new GetConsultantLicenseStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/GetConsultantLicenseStatusV2", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew GetConsultantLicenseStatusV2(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId) {
            object[] results = this.Invoke("GetConsultantLicenseStatusV2", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil,
                        productFamilyId});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void GetConsultantLicenseStatusV2Async(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId) {
            this.GetConsultantLicenseStatusV2Async(userId, signature, currentLicenseValidUntil, productFamilyId, null);
        }
        
        public void GetConsultantLicenseStatusV2Async(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId, object userState) {
            if ((this.GetConsultantLicenseStatusV2OperationCompleted == null)) {
                this.GetConsultantLicenseStatusV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConsultantLicenseStatusV2OperationCompleted);
            }
            this.InvokeAsync("GetConsultantLicenseStatusV2", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil,
                        productFamilyId}, this.GetConsultantLicenseStatusV2OperationCompleted, userState);
        }
        
        private void OnGetConsultantLicenseStatusV2OperationCompleted(object arg) {
            if ((this.GetConsultantLicenseStatusV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConsultantLicenseStatusV2Completed(this, new GetConsultantLicenseStatusV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/GetConsultantLicenseStatusV3", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew GetConsultantLicenseStatusV3(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId, string UserIdHash, string FQDN, string ComputerId) {
            object[] results = this.Invoke("GetConsultantLicenseStatusV3", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil,
                        productFamilyId,
                        UserIdHash,
                        FQDN,
                        ComputerId});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void GetConsultantLicenseStatusV3Async(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId, string UserIdHash, string FQDN, string ComputerId) {
            this.GetConsultantLicenseStatusV3Async(userId, signature, currentLicenseValidUntil, productFamilyId, UserIdHash, FQDN, ComputerId, null);
        }
        
        public void GetConsultantLicenseStatusV3Async(string userId, string signature, System.DateTime currentLicenseValidUntil, int productFamilyId, string UserIdHash, string FQDN, string ComputerId, object userState) {
            if ((this.GetConsultantLicenseStatusV3OperationCompleted == null)) {
                this.GetConsultantLicenseStatusV3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConsultantLicenseStatusV3OperationCompleted);
            }
            this.InvokeAsync("GetConsultantLicenseStatusV3", new object[] {
                        userId,
                        signature,
                        currentLicenseValidUntil,
                        productFamilyId,
                        UserIdHash,
                        FQDN,
                        ComputerId}, this.GetConsultantLicenseStatusV3OperationCompleted, userState);
        }
        
        private void OnGetConsultantLicenseStatusV3OperationCompleted(object arg) {
            if ((this.GetConsultantLicenseStatusV3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConsultantLicenseStatusV3Completed(this, new GetConsultantLicenseStatusV3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/GetAuthenticationStatus", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew GetAuthenticationStatus(string environmentId, int serialNo, string signature, int productID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> currentLicenseValidUntil) {
            object[] results = this.Invoke("GetAuthenticationStatus", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productID,
                        currentLicenseValidUntil});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void GetAuthenticationStatusAsync(string environmentId, int serialNo, string signature, int productID, System.Nullable<System.DateTime> currentLicenseValidUntil) {
            this.GetAuthenticationStatusAsync(environmentId, serialNo, signature, productID, currentLicenseValidUntil, null);
        }
        
        public void GetAuthenticationStatusAsync(string environmentId, int serialNo, string signature, int productID, System.Nullable<System.DateTime> currentLicenseValidUntil, object userState) {
            if ((this.GetAuthenticationStatusOperationCompleted == null)) {
                this.GetAuthenticationStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAuthenticationStatusOperationCompleted);
            }
            this.InvokeAsync("GetAuthenticationStatus", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productID,
                        currentLicenseValidUntil}, this.GetAuthenticationStatusOperationCompleted, userState);
        }
        
        private void OnGetAuthenticationStatusOperationCompleted(object arg) {
            if ((this.GetAuthenticationStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAuthenticationStatusCompleted(this, new GetAuthenticationStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/GetAuthenticationStatusV2", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew GetAuthenticationStatusV2(string environmentId, int serialNo, string signature, int productID, string UserIdHash, string FQDN, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> currentLicenseValidUntil) {
            object[] results = this.Invoke("GetAuthenticationStatusV2", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productID,
                        UserIdHash,
                        FQDN,
                        currentLicenseValidUntil});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void GetAuthenticationStatusV2Async(string environmentId, int serialNo, string signature, int productID, string UserIdHash, string FQDN, System.Nullable<System.DateTime> currentLicenseValidUntil) {
            this.GetAuthenticationStatusV2Async(environmentId, serialNo, signature, productID, UserIdHash, FQDN, currentLicenseValidUntil, null);
        }
        
        public void GetAuthenticationStatusV2Async(string environmentId, int serialNo, string signature, int productID, string UserIdHash, string FQDN, System.Nullable<System.DateTime> currentLicenseValidUntil, object userState) {
            if ((this.GetAuthenticationStatusV2OperationCompleted == null)) {
                this.GetAuthenticationStatusV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAuthenticationStatusV2OperationCompleted);
            }
            this.InvokeAsync("GetAuthenticationStatusV2", new object[] {
                        environmentId,
                        serialNo,
                        signature,
                        productID,
                        UserIdHash,
                        FQDN,
                        currentLicenseValidUntil}, this.GetAuthenticationStatusV2OperationCompleted, userState);
        }
        
        private void OnGetAuthenticationStatusV2OperationCompleted(object arg) {
            if ((this.GetAuthenticationStatusV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAuthenticationStatusV2Completed(this, new GetAuthenticationStatusV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/WarmUp", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool WarmUp() {
            object[] results = this.Invoke("WarmUp", new object[0]);
            return ((bool)(results[0]));
        }
        
        public void WarmUpAsync() {
            this.WarmUpAsync(null);
        }
        
        public void WarmUpAsync(object userState) {
            if ((this.WarmUpOperationCompleted == null)) {
                this.WarmUpOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWarmUpOperationCompleted);
            }
            this.InvokeAsync("WarmUp", new object[0], this.WarmUpOperationCompleted, userState);
        }
        
        private void OnWarmUpOperationCompleted(object arg) {
            if ((this.WarmUpCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WarmUpCompleted(this, new WarmUpCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AdditionalInfoValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUsingKey", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUsingKey(AuthenticateWithKeyRequest authenticateWithKeyRequest) {
            object[] results = this.Invoke("AuthenticateUsingKey", new object[] {
                        authenticateWithKeyRequest});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUsingKeyAsync(AuthenticateWithKeyRequest authenticateWithKeyRequest) {
            this.AuthenticateUsingKeyAsync(authenticateWithKeyRequest, null);
        }
        
        public void AuthenticateUsingKeyAsync(AuthenticateWithKeyRequest authenticateWithKeyRequest, object userState) {
            if ((this.AuthenticateUsingKeyOperationCompleted == null)) {
                this.AuthenticateUsingKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUsingKeyOperationCompleted);
            }
            this.InvokeAsync("AuthenticateUsingKey", new object[] {
                        authenticateWithKeyRequest}, this.AuthenticateUsingKeyOperationCompleted, userState);
        }
        
        private void OnAuthenticateUsingKeyOperationCompleted(object arg) {
            if ((this.AuthenticateUsingKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUsingKeyCompleted(this, new AuthenticateUsingKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/AuthenticateUserOffline", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew AuthenticateUserOffline(AuthenticateUserRequest authenticateUserRequest) {
            object[] results = this.Invoke("AuthenticateUserOffline", new object[] {
                        authenticateUserRequest});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void AuthenticateUserOfflineAsync(AuthenticateUserRequest authenticateUserRequest) {
            this.AuthenticateUserOfflineAsync(authenticateUserRequest, null);
        }
        
        public void AuthenticateUserOfflineAsync(AuthenticateUserRequest authenticateUserRequest, object userState) {
            if ((this.AuthenticateUserOfflineOperationCompleted == null)) {
                this.AuthenticateUserOfflineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserOfflineOperationCompleted);
            }
            this.InvokeAsync("AuthenticateUserOffline", new object[] {
                        authenticateUserRequest}, this.AuthenticateUserOfflineOperationCompleted, userState);
        }
        
        private void OnAuthenticateUserOfflineOperationCompleted(object arg) {
            if ((this.AuthenticateUserOfflineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserOfflineCompleted(this, new AuthenticateUserOfflineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://tempuri.org/DeactivateConsultantactivation", RequestNamespace="https://tempuri.org/", ResponseNamespace="https://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SecurityInfoNew DeactivateConsultantactivation(int ProductFamily, string FQDN, System.Guid UserId, string Signature) {
            object[] results = this.Invoke("DeactivateConsultantactivation", new object[] {
                        ProductFamily,
                        FQDN,
                        UserId,
                        Signature});
            return ((SecurityInfoNew)(results[0]));
        }
        
        public void DeactivateConsultantactivationAsync(int ProductFamily, string FQDN, System.Guid UserId, string Signature) {
            this.DeactivateConsultantactivationAsync(ProductFamily, FQDN, UserId, Signature, null);
        }
        
        public void DeactivateConsultantactivationAsync(int ProductFamily, string FQDN, System.Guid UserId, string Signature, object userState) {
            if ((this.DeactivateConsultantactivationOperationCompleted == null)) {
                this.DeactivateConsultantactivationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeactivateConsultantactivationOperationCompleted);
            }
            this.InvokeAsync("DeactivateConsultantactivation", new object[] {
                        ProductFamily,
                        FQDN,
                        UserId,
                        Signature}, this.DeactivateConsultantactivationOperationCompleted, userState);
        }
        
        private void OnDeactivateConsultantactivationOperationCompleted(object arg) {
            if ((this.DeactivateConsultantactivationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeactivateConsultantactivationCompleted(this, new DeactivateConsultantactivationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
