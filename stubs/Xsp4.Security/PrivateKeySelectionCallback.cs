// Stand-in for Mono.Security.Protocol.Tls.PrivateKeySelectionCallback, for xsp4 (the README names it, section "Stand-ins").
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string targetHost);
}
