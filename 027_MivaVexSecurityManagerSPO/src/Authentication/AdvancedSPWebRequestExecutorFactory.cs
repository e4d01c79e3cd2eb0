/*
 * Creates CSOM web request executors backed by HttpWebRequest, so a client context sends its
 * requests through this class instead of the default executor. The factory builds one executor per
 * request URL. It then calls the context's non-public OnExecutingWebRequest through reflection, so
 * the context's request hooks run on the executor before any body is written. The executor sets
 * credentials once, when the body stream is first asked for, and opens that stream only for POST
 * or PUT. Execute closes the body stream and fetches the response, which the response properties
 * and stream read afterwards and Dispose closes.
 */
using Microsoft.SharePoint.Client;
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    /// <summary>
    /// Holds the byte sizes of a request and of its response as event data.
    /// </summary>
    internal class RequestExecutedResultEventArgs : EventArgs
    {
        public long RequestBytes { get; set; }
        public long ResponseBytes { get; set; }
    }

    internal class AdvancedSPWebRequestExecutorFactory : WebRequestExecutorFactory
    {
        /// <summary>
        /// Cached reflection handle shared by every factory instance, so the lookup by name runs
        /// once per process rather than once per request.
        /// </summary>
        private static readonly MethodInfo _OnExecutingWebRequestMethod;

        static AdvancedSPWebRequestExecutorFactory()
        {
            _OnExecutingWebRequestMethod = typeof(ClientContext).GetMethod("OnExecutingWebRequest", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        public override WebRequestExecutor CreateWebRequestExecutor(ClientRuntimeContext context, string requestUrl)
        {
            // These checks match the executor constructor's, so bad input fails here before any
            // reflection runs.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (string.IsNullOrEmpty(requestUrl))
            {
                throw new ArgumentNullException("requestUrl");
            }

            AdvancedSPWebRequestExecutor executor = new AdvancedSPWebRequestExecutor(context, requestUrl);
            // Wraps the new executor in WebRequestEventArgs and passes it to the context's
            // non-public OnExecutingWebRequest, which in CSOM raises ExecutingWebRequest so
            // handlers can adjust the request before it is sent. Reflection wraps any exception
            // from that method in TargetInvocationException, and a context that is not a
            // ClientContext makes Invoke throw TargetException.
            _OnExecutingWebRequestMethod.Invoke(context, new object[] { new WebRequestEventArgs(executor) });
            return executor;
        }

        internal class AdvancedSPWebRequestExecutor : WebRequestExecutor
        {
            private HttpWebRequest m_webRequest;
            private HttpWebResponse m_webResponse;
            private ClientRuntimeContext m_context;
            /// <summary>
            /// Makes sure SetupRequestCredential runs at most once per executor, even when the body
            /// stream is asked for several times.
            /// </summary>
            private bool m_setupCredential;
            /// <summary>
            /// Cached body stream; it stays null for methods other than POST and PUT.
            /// </summary>
            private Stream _requestStream;

            public override HttpWebRequest WebRequest
            {
                get
                {
                    return m_webRequest;
                }
            }

            public override string RequestContentType
            {
                get
                {
                    return m_webRequest.ContentType;
                }
                set
                {
                    m_webRequest.ContentType = value;
                }
            }

            public override string RequestMethod
            {
                get
                {
                    return m_webRequest.Method;
                }
                set
                {
                    m_webRequest.Method = value;
                }
            }

            public override bool RequestKeepAlive
            {
                get
                {
                    return m_webRequest.KeepAlive;
                }
                set
                {
                    m_webRequest.KeepAlive = value;
                }
            }

            public override WebHeaderCollection RequestHeaders
            {
                get
                {
                    return m_webRequest.Headers;
                }
            }

            public override HttpStatusCode StatusCode
            {
                get
                {
                    // Response-side members throw InvalidOperationException until Execute has
                    // stored a response.
                    if (m_webResponse == null)
                    {
                        throw new InvalidOperationException();
                    }

                    return m_webResponse.StatusCode;
                }
            }

            public override string ResponseContentType
            {
                get
                {
                    if (m_webResponse == null)
                    {
                        throw new InvalidOperationException();
                    }

                    return m_webResponse.ContentType;
                }
            }

            public override WebHeaderCollection ResponseHeaders
            {
                get
                {
                    if (m_webResponse == null)
                    {
                        throw new InvalidOperationException();
                    }

                    return m_webResponse.Headers;
                }
            }

            public AdvancedSPWebRequestExecutor(ClientRuntimeContext context, string requestUrl)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                if (string.IsNullOrEmpty(requestUrl))
                {
                    throw new ArgumentNullException("requestUrl");
                }

                m_context = context;

                // WebRequest.Create returns an HttpWebRequest for http and https URLs; any other
                // scheme makes this cast throw InvalidCastException.
                m_webRequest = (HttpWebRequest)System.Net.WebRequest.Create(requestUrl);
                // Timeout is in milliseconds, as HttpWebRequest expects. POST is only the default
                // method, and callers can change it through RequestMethod before asking for the
                // body stream.
                m_webRequest.Timeout = context.RequestTimeout;
                m_webRequest.Method = "POST";
            }

            public override Stream GetRequestStream()
            {
                if (!m_setupCredential)
                {
                    ClientRuntimeContext.SetupRequestCredential(m_context, m_webRequest);
                    m_setupCredential = true;
                }

                if (_requestStream == null)
                {
                    // HttpWebRequest refuses a request stream for GET and HEAD, so any other
                    // method gets null here and sends no body.
                    if (m_webRequest.Method == "POST" || m_webRequest.Method == "PUT")
                    {
                        _requestStream = m_webRequest.GetRequestStream();
                    }
                }

                return _requestStream;
            }

            public override void Execute()
            {
                // Closing the body stream completes the upload before the response is requested.
                // The null-conditional covers methods without a body, and calling GetRequestStream
                // also sets credentials when no body was written.
                GetRequestStream()?.Close();

                // GetResponse throws WebException for error status codes, so a failed request
                // leaves m_webResponse null and the response members keep throwing.
                m_webResponse = (HttpWebResponse)m_webRequest.GetResponse();
            }

            public override System.IO.Stream GetResponseStream()
            {
                if (m_webResponse == null)
                {
                    throw new InvalidOperationException();
                }

                return m_webResponse.GetResponseStream();
            }

            public override void Dispose()
            {
                // Closes the response only when Execute produced one; before that, Dispose does
                // nothing.
                if (m_webResponse != null)
                {
                    m_webResponse.Close();
                }
            }
        }
    }
}
