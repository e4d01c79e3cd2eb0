// Stand-in for Microsoft.Owin.Security's IDataProtectionProvider (the README names it, section "Stand-ins").
namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}
