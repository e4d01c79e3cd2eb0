namespace MivaVex.SecurityManager.Business.VersionService {
    using System;

    /// <summary>
    ///   The completion of an asynchronous GetVersions call of the version web service. No file
    ///   names what GetVersions returns, so its result is only held.
    /// </summary>
    public partial class GetVersionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetVersionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    /// <summary>
    ///   The completion of an asynchronous IsCurrent call of the version web service. No file
    ///   names what IsCurrent returns, so its result is only held.
    /// </summary>
    public partial class IsCurrentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IsCurrentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    /// <summary>
    ///   The result of an asynchronous UpToDate call of the version web service.
    /// </summary>
    public partial class UpToDateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpToDateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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

    /// <summary>
    ///   The completion of an asynchronous Validate call of the version web service. No file
    ///   names what Validate returns, so its result is only held.
    /// </summary>
    public partial class ValidateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ValidateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }
}
