// Stand-in for Mono.Security's Protocol.Tls part for xsp4 (the README names it, section "Stand-ins"):
// the other Mono.Security types xsp4 uses are Mono's own.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(Mono.Security.Authenticode.PrivateKey))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.ExtendedKeyUsageExtension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.KeyUsageExtension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.KeyUsages))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.NetscapeCertTypeExtension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.PKCS12))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509Certificate))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509CertificateCollection))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509Extension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509ExtensionCollection))]
