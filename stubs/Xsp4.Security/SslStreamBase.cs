// Stand-in for Mono.Security.Protocol.Tls.SslStreamBase, for xsp4 (the README names it, section "Stand-ins").
using System;
using System.IO;

namespace Mono.Security.Protocol.Tls
{
    /// <summary>
    /// xsp4 reads these only on a TLS connection (--https), which this stand-in does not make.
    /// </summary>
    public abstract class SslStreamBase : Stream
    {
        public int CipherStrength => throw new NotSupportedException();

        public int KeyExchangeStrength => throw new NotSupportedException();
    }
}
