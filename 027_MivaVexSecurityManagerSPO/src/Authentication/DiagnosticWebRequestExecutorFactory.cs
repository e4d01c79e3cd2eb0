using System;
using System.IO;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    /// <summary>
    /// Factory that creates a diagnostic SP WebRequest executor capable of capturing
    /// request and response payload sizes.
    /// </summary>
    internal class DiagnosticWebRequestExecutorFactory : WebRequestExecutorFactory
    {
        /// <summary>
        /// Occurs when a request execution completes; provides request/response size metrics.
        /// </summary>
        public event EventHandler<RequestExecutedResultEventArgs> RequestExecuted = (sender, e) => {};

        /// <summary>
        /// Creates the diagnostic request executor.
        /// </summary>
        /// <param name="context">CSOM runtime context.</param>
        /// <param name="requestUrl">Request URL.</param>
        /// <returns>Diagnostic web request executor.</returns>
        public override WebRequestExecutor CreateWebRequestExecutor(ClientRuntimeContext context, string requestUrl)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (String.IsNullOrEmpty(requestUrl))
            {
                throw new ArgumentNullException("requestUrl");
            }
            // The executor forwards each completion to this factory's subscribers, so one handler
            // on the factory sees every request the context sends.
            DiagnosticSPWebRequestExecutor executor = new DiagnosticSPWebRequestExecutor(context, requestUrl);
            // The subscription is never removed; the executor holds the factory's delegate list as
            // it was at this moment, so handlers added later are not raised for this executor.
            executor.RequestExecuted += RequestExecuted;
            return executor;
        }

        /// <summary>
        /// Diagnostic executor that wraps the native one with metered streams and measures
        /// total bytes written/read.
        /// </summary>
        internal class DiagnosticSPWebRequestExecutor : AdvancedSPWebRequestExecutorFactory.AdvancedSPWebRequestExecutor
        {
            /// <summary>
            /// Occurs when the request execution completes.
            /// </summary>
            public event EventHandler<RequestExecutedResultEventArgs> RequestExecuted = (sender, e) => {};
            public MeteredStream _requestStream;
            public MeteredStream _responseStream;

            /// <summary>
            /// Initializes a new instance of the <see cref="DiagnosticSPWebRequestExecutor"/> class.
            /// </summary>
            /// <param name="context">CSOM runtime context.</param>
            /// <param name="requestUrl">Request URL.</param>
            public DiagnosticSPWebRequestExecutor(ClientRuntimeContext context, string requestUrl)
                : base(context, requestUrl)
            {
            }

            /// <summary>
            /// Gets the request body stream wrapped in a metering stream.
            /// </summary>
            /// <returns>Writable stream to be used to send request data.</returns>
            public override Stream GetRequestStream()
            {
                // The wrapper is created once and cached, so repeated calls return the same meter
                // and the byte count keeps adding up instead of restarting.
                if (_requestStream == null)
                {
                    Stream requestStream = base.GetRequestStream();
                    // When the base returns no request stream, nothing is cached and null is
                    // returned, and a later call asks the base again.
                    if (requestStream != null)
                    {
                        _requestStream = new MeteredStream(requestStream);
                    }
                }
                return _requestStream;
            }

            /// <summary>
            /// Gets the response stream wrapped in a metering stream.
            /// </summary>
            /// <returns>Readable stream with the response data.</returns>
            public override Stream GetResponseStream()
            {
                if (_responseStream == null)
                {
                    // Unlike the request side, the base result is wrapped without a null check, so
                    // a null response stream would give a meter whose calls fail.
                    _responseStream = new MeteredStream(base.GetResponseStream());
                }
                return _responseStream;
            }

            /// <summary>
            /// Disposes the executor and raises the <see cref="RequestExecuted"/> event with the collected metrics.
            /// </summary>
            public override void Dispose()
            {
                // Metrics are read after the base dispose, which relies on the counters staying
                // readable once the wrapped streams are closed.
                base.Dispose();
                RequestExecutedResultEventArgs result = new RequestExecutedResultEventArgs();
                if (_requestStream != null)
                {
                    result.RequestBytes = _requestStream.BytesWritten;
                }

                if (_responseStream != null)
                {
                    result.ResponseBytes = _responseStream.BytesRead;
                }

                // The event is raised only when at least one stream was opened, so a request that
                // never touched a body reports nothing.
                if (_requestStream != null || _responseStream != null)
                {
                    RequestExecuted(this, result);
                    // Clearing the fields means a second Dispose raises no second event and cannot
                    // report the same bytes twice.
                    _responseStream = null;
                    _requestStream = null;
                }
            }
        }

        /// <summary>
        /// Stream wrapper that measures how many bytes are read/written through it.
        /// </summary>
        public class MeteredStream : Stream
        {
            private readonly Stream _stream;

            /// <summary>
            /// Initializes a new instance of the <see cref="MeteredStream"/> class.
            /// </summary>
            /// <param name="stream">Underlying stream to wrap and meter.</param>
            public MeteredStream(Stream stream)
            {
                _stream = stream;
            }

            /// <summary>
            /// Clears buffers for this stream and causes any buffered data to be written to the underlying device.
            /// </summary>
            public override void Flush()
            {
                _stream.Flush();
            }

            /// <summary>
            /// Sets the position within the current stream.
            /// </summary>
            /// <param name="offset">Byte offset relative to origin.</param>
            /// <param name="origin">Reference point used to obtain the new position.</param>
            /// <returns>The new position within the current stream.</returns>
            public override long Seek(long offset, SeekOrigin origin)
            {
                return _stream.Seek(offset, origin);
            }

            /// <summary>
            /// Sets the length of the current stream.
            /// </summary>
            /// <param name="value">The desired length of the current stream in bytes.</param>
            public override void SetLength(long value)
            {
                _stream.SetLength(value);
            }

            /// <summary>
            /// Reads a sequence of bytes from the current stream and advances the position within the stream
            /// by the number of bytes read.
            /// </summary>
            /// <param name="buffer">An array of bytes to be filled with the read data.</param>
            /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
            /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
            /// <returns>The total number of bytes read into the buffer.</returns>
            public override int Read(byte[] buffer, int offset, int count)
            {
                int bytesRead = _stream.Read(buffer, offset, count);
                // Only the bytes actually returned are added; a read at end of stream returns 0
                // and leaves the total unchanged.
                BytesRead += bytesRead;
                return bytesRead;
            }

            /// <summary>
            /// Writes a sequence of bytes to the current stream and advances the position within stream
            /// by the number of bytes written.
            /// </summary>
            /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
            /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
            /// <param name="count">The number of bytes to be written to the current stream.</param>
            public override void Write(byte[] buffer, int offset, int count)
            {
                // The count is added before the inner write, so a write that throws is still
                // counted as sent.
                BytesWritten += count;
                _stream.Write(buffer, offset, count);
            }

            /// <summary>
            /// Gets the total number of bytes written while this stream was in use.
            /// </summary>
            public long BytesWritten
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the total number of bytes read while this stream was in use.
            /// </summary>
            public long BytesRead
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets a value indicating whether the current stream supports reading.
            /// </summary>
            public override bool CanRead
            {
                get { return _stream.CanRead; }
            }

            /// <summary>
            /// Gets a value indicating whether the current stream supports seeking.
            /// </summary>
            public override bool CanSeek
            {
                get { return _stream.CanSeek; }
            }

            /// <summary>
            /// Gets a value indicating whether the current stream supports writing.
            /// </summary>
            public override bool CanWrite
            {
                get { return _stream.CanWrite; }
            }

            /// <summary>
            /// Gets the length in bytes of the stream.
            /// </summary>
            public override long Length
            {
                get { return _stream.Length; }
            }

            /// <summary>
            /// Gets or sets the position within the current stream.
            /// </summary>
            public override long Position
            {
                get { return _stream.Position; }
                set { _stream.Position = value; }
            }

            /// <summary>
            /// Releases the unmanaged resources used by the Stream and optionally releases the managed resources.
            /// </summary>
            /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
            protected override void Dispose(bool disposing)
            {
                // Disposing the meter also disposes the wrapped stream, so the executor's streams
                // are not to be used after this.
                _stream.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
