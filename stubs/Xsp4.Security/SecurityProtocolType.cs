// Stand-in for Mono.Security.Protocol.Tls.SecurityProtocolType, for xsp4 (the README names it, section "Stand-ins").
namespace Mono.Security.Protocol.Tls
{
    public enum SecurityProtocolType
    {
        Default = unchecked((int)0xC0000000),
        Ssl2 = 12,
        Ssl3 = 48,
        Tls = 192
    }
}
