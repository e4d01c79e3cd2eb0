// Stand-in for Mono.Security.Protocol.Tls.CertificateValidationCallback, for xsp4 (the README names it, section "Stand-ins").
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] certificateErrors);
}
