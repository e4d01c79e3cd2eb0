namespace MivaVex.SecurityManager.Business.SecurityService {
    using System;

    /// <summary>
    ///   The result of an asynchronous AuthenticateUser call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfo)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUserNew2 call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserNew2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserNew2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUserNew call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserNewCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserNewCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUserNewV3 call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserNewV3CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserNewV3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUserNewV4 call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserNewV4CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserNewV4CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUserOffline call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUserOfflineCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUserOfflineCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateUsingKey call of the licensing web service.
    /// </summary>
    public partial class AuthenticateUsingKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateUsingKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateWithKey call of the licensing web service.
    /// </summary>
    public partial class AuthenticateWithKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateWithKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous AuthenticateWithKeyV2 call of the licensing web service.
    /// </summary>
    public partial class AuthenticateWithKeyV2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateWithKeyV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous DeactivateConsultantactivation call of the licensing web service.
    /// </summary>
    public partial class DeactivateConsultantactivationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeactivateConsultantactivationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous DeactivateKey call of the licensing web service.
    /// </summary>
    public partial class DeactivateKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeactivateKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous GetAuthenticationStatus call of the licensing web service.
    /// </summary>
    public partial class GetAuthenticationStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetAuthenticationStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous GetAuthenticationStatusV2 call of the licensing web service.
    /// </summary>
    public partial class GetAuthenticationStatusV2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetAuthenticationStatusV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous GetConsultantLicenseStatus call of the licensing web service.
    /// </summary>
    public partial class GetConsultantLicenseStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetConsultantLicenseStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous GetConsultantLicenseStatusV2 call of the licensing web service.
    /// </summary>
    public partial class GetConsultantLicenseStatusV2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetConsultantLicenseStatusV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous GetConsultantLicenseStatusV3 call of the licensing web service.
    /// </summary>
    public partial class GetConsultantLicenseStatusV3CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetConsultantLicenseStatusV3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SecurityInfoNew Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SecurityInfoNew)(this.results[0]));
            }
        }
    }

    /// <summary>
    ///   The result of an asynchronous WarmUp call of the licensing web service.
    /// </summary>
    public partial class WarmUpCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal WarmUpCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

}
