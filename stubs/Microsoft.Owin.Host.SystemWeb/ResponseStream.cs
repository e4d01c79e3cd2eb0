// Stand-in for Microsoft.Owin.Host.SystemWeb's response body (the README names it, section "Stand-ins").
using System;
using System.IO;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// owin.ResponseBody: writes go to the HttpResponse's output after the headers have been sent.
    /// </summary>
    internal class ResponseStream : Stream
    {
        private readonly OwinEnvironment _environment;
        private readonly HttpResponse _response;

        public ResponseStream(OwinEnvironment environment, HttpResponse response)
        {
            _environment = environment;
            _response = response;
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _environment.SendHeaders();
            _response.OutputStream.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _environment.SendHeaders();
            _response.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
