namespace MivaVex.SecurityManager.Business {
    using MivaVex.Standard.Extensions;
    
    
    /// <summary>
    ///    A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {
        
        
        public static class Email {
            
            
            public static class Test {
                
                public static string EmailSentToRecipients(object arg0) {
                    return AppResources.GetString("Email.Test.EmailSentToRecipients").FormatWith(arg0);
                }
            }
        }
    }
}
