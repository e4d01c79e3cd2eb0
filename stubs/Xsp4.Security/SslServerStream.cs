// Stand-in for Mono.Security.Protocol.Tls.SslServerStream, for xsp4 (the README names it, section "Stand-ins").
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    /// <summary>
    /// The TLS server stream xsp4 opens for --https: TLS is not made here, so it is refused.
    /// </summary>
    public class SslServerStream : SslStreamBase
    {
        /// <summary>
        /// Always throws NotSupportedException, unlike Mono's SslServerStream, whose constructor
        /// wraps the stream for a TLS server handshake, so xsp4 --https fails as soon as it opens
        /// the stream.
        /// </summary>
        public SslServerStream(Stream stream, X509Certificate serverCertificate, bool clientCertificateRequired, bool ownsStream)
        {
            throw new NotSupportedException("xsp4 --https: this stand-in of Mono.Security.Protocol.Tls makes no TLS connection.");
        }

        public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }

        public CertificateValidationCallback ClientCertValidationDelegate { get; set; }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Flush() => throw new NotSupportedException();

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
