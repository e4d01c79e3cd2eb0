// Stand-in for Microsoft.Owin.Security's AppBuilderExtensions (the README names it, section "Stand-ins").
using Owin;

namespace Microsoft.Owin.Security.DataProtection
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// The provider the host put into the builder's properties, or null, upon which SignalR
        /// takes a DpapiDataProtectionProvider.
        /// </summary>
        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            object value;
            if (app.Properties.TryGetValue("security.DataProtectionProvider", out value))
            {
                return value as IDataProtectionProvider;
            }
            return null;
        }
    }
}
