// Stand-in for Microsoft.Owin.Cors' CorsOptions (the README names it, section "Stand-ins").
namespace Microsoft.Owin.Cors
{
    /// <summary>
    /// The CORS policy; only AllowAll is called: any origin, header and method, with credentials.
    /// </summary>
    public class CorsOptions
    {
        public static CorsOptions AllowAll
        {
            get { return new CorsOptions(); }
        }
    }
}
