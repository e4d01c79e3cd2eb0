// Stand-in for Microsoft.Owin.Security's IDataProtector (the README names it, section "Stand-ins").
namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }
}
