// Stand-in for the runtime part of the SharePoint client object model (Microsoft.SharePoint.Client:
// ClientRuntimeContext, ClientContext, ClientObject, collections, requests and their executors),
// which no registry here serves. The README names it. SharePoint Online is a server these machines
// lack: objects hold the values set on them, collections hold their items, and ExecuteQuery has no
// server to ask, so it only completes what was queued.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("OfficeDevPnP.Core")]

namespace Microsoft.SharePoint.Client
{
    public enum ClientAuthenticationMode { Default, FormsAuthentication, Anonymous }

    public class ClientRuntimeContext : IDisposable
    {
        private readonly List<object> _queued = new List<object>();

        public ClientRuntimeContext(string webFullUrl)
        {
            if (string.IsNullOrEmpty(webFullUrl)) throw new ArgumentNullException(nameof(webFullUrl));
            Url = webFullUrl;
        }

        public string Url { get; }
        public int RequestTimeout { get; set; } = 180000;
        public ICredentials Credentials { get; set; }
        public ClientAuthenticationMode AuthenticationMode { get; set; }
        public bool FormDigestHandlingEnabled { get; set; } = true;
        public WebRequestExecutorFactory WebRequestExecutorFactory { get; set; } = new DefaultWebRequestExecutorFactory();
        public ClientRequest PendingRequest { get; private set; }
        public bool HasPendingRequest => _queued.Count > 0;
        public object Tag { get; set; }

        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;

        /// <summary>
        /// The retrievals are ignored and nothing is fetched; the object is only queued and marked
        /// loaded by ExecuteQuery, where the library asks the server for the named properties.
        /// </summary>
        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
            if (clientObject == null) throw new ArgumentNullException(nameof(clientObject));
            Queue(clientObject);
        }

        public IEnumerable<T> LoadQuery<T>(IQueryable<T> clientObjects) where T : ClientObject
        {
            if (clientObjects == null) throw new ArgumentNullException(nameof(clientObjects));
            var result = new List<T>();
            _queued.Add(new Action(() => result.AddRange(clientObjects)));
            return result;
        }

        public IEnumerable<T> LoadQuery<T>(ClientObjectCollection<T> clientObjects) where T : ClientObject
            => LoadQuery(clientObjects.AsQueryable());

        internal void Queue(object item)
        {
            if (PendingRequest == null) PendingRequest = new ClientRequest(this);
            _queued.Add(item);
        }

        /// <summary>Completes what was queued. There is no server to ask: loaded objects keep the
        /// values set on them and queried collections give the items they hold.</summary>
        public virtual void ExecuteQuery()
        {
            var request = PendingRequest ?? new ClientRequest(this);
            PendingRequest = null;
            foreach (var item in _queued.ToArray())
            {
                if (item is Action action) action();
                else if (item is ClientObject co) co.Loaded = true;
            }
            _queued.Clear();
            request.Executed = true;
        }

        /// <summary>
        /// Runs ExecuteQuery synchronously and gives an already completed task, where the library
        /// sends the request asynchronously.
        /// </summary>
        public virtual Task ExecuteQueryAsync()
        {
            ExecuteQuery();
            return Task.FromResult(0);
        }

        /// <summary>
        /// The request argument is ignored: both retry methods run whatever is queued now, where
        /// the library resends the given request.
        /// </summary>
        public Task RetryQueryAsync(ClientRequest request) => ExecuteQueryAsync();

        public void RetryQuery(ClientRequest request) => ExecuteQuery();

        /// <summary>Raises ExecutingWebRequest for an executor, as a request would before it is sent.</summary>
        protected internal virtual void OnExecutingWebRequest(WebRequestEventArgs args) => ExecutingWebRequest?.Invoke(this, args);

        public T CastTo<T>(ClientObject obj) where T : ClientObject
            => obj as T ?? (T)Activator.CreateInstance(typeof(T), this, obj.Path);

        /// <summary>Arrays come back as object[], objects as Dictionary&lt;string, object&gt;.</summary>
        public object ParseObjectFromJsonString(string json) => new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(json);

        public static void SetupRequestCredential(ClientRuntimeContext context, HttpWebRequest request)
        {
            if (context?.Credentials != null) request.Credentials = context.Credentials;
        }

        public void Dispose() { }
    }

    public class ClientContext : ClientRuntimeContext
    {
        private FormDigestInfo m_formDigestInfo;
        private Web _web;
        private Site _site;

        public ClientContext(string webFullUrl) : base(webFullUrl) { }
        public ClientContext(Uri webFullUrl) : this(webFullUrl?.AbsoluteUri) { }

        public Web Web => _web ?? (_web = new Web(this, null) { Url = Url });
        public Site Site => _site ?? (_site = new Site(this, null) { Url = Url });

        /// <summary>Digest handling needs the server's contextinfo; without one the digest is
        /// taken from the held digest info or made anew with its usual lifetime.</summary>
        private void EnsureFormDigest()
        {
            if (m_formDigestInfo == null || m_formDigestInfo.Expiration < DateTime.UtcNow)
            {
                m_formDigestInfo = new FormDigestInfo
                {
                    DigestValue = "0x" + Guid.NewGuid().ToString("N").ToUpperInvariant() + "," + DateTime.UtcNow.ToString("dd MMM yyyy HH:mm:ss -0000"),
                    Expiration = DateTime.UtcNow.AddSeconds(1800)
                };
            }
        }

        public Task<string> GetRequestDigest()
        {
            EnsureFormDigest();
            return Task.FromResult(m_formDigestInfo.DigestValue);
        }

        public ClientContext Clone(string siteUrl, Dictionary<string, string> accessTokens = null)
        {
            var clone = new ClientContext(siteUrl)
            {
                AuthenticationMode = AuthenticationMode,
                Credentials = Credentials,
                RequestTimeout = RequestTimeout,
                FormDigestHandlingEnabled = FormDigestHandlingEnabled,
                WebRequestExecutorFactory = WebRequestExecutorFactory
            };
            if (accessTokens != null && accessTokens.Count > 0)
            {
                clone.ExecutingWebRequest += (sender, e) =>
                {
                    var host = new Uri(siteUrl).Authority;
                    if (accessTokens.TryGetValue(host, out var token))
                        e.WebRequestExecutor.RequestHeaders["Authorization"] = "Bearer " + token;
                };
            }
            return clone;
        }
    }

    public class FormDigestInfo
    {
        public string DigestValue { get; set; }
        public DateTime Expiration { get; set; }
    }

    public class ClientRequest
    {
        internal ClientRequest(ClientRuntimeContext context) { Context = context; }
        public ClientRuntimeContext Context { get; }
        public WebRequestExecutor RequestExecutor { get; set; }
        internal bool Executed { get; set; }
    }

    public class ClientRequestWrapper
    {
        public ClientRequestWrapper(ClientRequest value) { Value = value; }
        public ClientRequest Value { get; }
    }

    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestExecutor executor) { WebRequestExecutor = executor; }
        public WebRequestExecutor WebRequestExecutor { get; }
    }

    public abstract class WebRequestExecutorFactory
    {
        public abstract WebRequestExecutor CreateWebRequestExecutor(ClientRuntimeContext context, string requestUrl);
    }

    public class DefaultWebRequestExecutorFactory : WebRequestExecutorFactory
    {
        /// <summary>
        /// Throws for every call, where the library's default factory gives an executor that sends
        /// the request over HTTP.
        /// </summary>
        public override WebRequestExecutor CreateWebRequestExecutor(ClientRuntimeContext context, string requestUrl)
            => throw new NotSupportedException("SharePoint Online is not reachable from here: no request executor.");
    }

    public abstract class WebRequestExecutor : IDisposable
    {
        public abstract HttpWebRequest WebRequest { get; }
        public abstract string RequestContentType { get; set; }
        public abstract string RequestMethod { get; set; }
        public abstract bool RequestKeepAlive { get; set; }
        public abstract WebHeaderCollection RequestHeaders { get; }
        public abstract HttpStatusCode StatusCode { get; }
        public abstract string ResponseContentType { get; }
        public abstract WebHeaderCollection ResponseHeaders { get; }
        public abstract Stream GetRequestStream();
        public abstract void Execute();
        public abstract Stream GetResponseStream();
        public virtual void Dispose() { }
    }

    public class ObjectPath
    {
    }

    /// <summary>Base of client objects: holds the values set on it.</summary>
    public class ClientObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ClientObject(ClientRuntimeContext context, ObjectPath objectPath)
        {
            Context = context;
            Path = objectPath;
        }

        public ClientRuntimeContext Context { get; }
        public ObjectPath Path { get; }
        public object Tag { get; set; }
        public bool? ServerObjectIsNull { get; set; }
        internal bool Loaded { get; set; }

        /// <summary>Values held under a property name: the indexer of list items and fields set
        /// by name.</summary>
        protected T GetValue<T>(string name) => _values.TryGetValue(name, out var v) ? (T)v : default(T);
        protected void SetValue(string name, object value) => _values[name] = value;

        /// <summary>
        /// True for any public property the type declares, loaded or not, and for any name set
        /// through SetValue; the library gives true only for properties a query has retrieved.
        /// </summary>
        public bool IsPropertyAvailable(string propertyName) => _values.ContainsKey(propertyName) || GetType().GetProperty(propertyName) != null;
        /// <summary>
        /// Reading the property by reflection runs its getter, so a lazily made collection such as
        /// Web.Lists counts as instantiated once this is asked.
        /// </summary>
        public bool IsObjectPropertyInstantiated(string propertyName) => GetType().GetProperty(propertyName)?.GetValue(this) != null;
        /// <summary>
        /// RefreshLoad and FromJson do nothing here.
        /// </summary>
        public void RefreshLoad() { }
        public virtual void FromJson(object json) { }
    }

    public abstract class ClientObjectCollection : ClientObject, IEnumerable
    {
        protected ClientObjectCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public abstract int Count { get; }
        /// <summary>
        /// Always true, where the library gives true only after the collection has been loaded.
        /// </summary>
        public bool AreItemsAvailable => true;
        IEnumerator IEnumerable.GetEnumerator() => GetItems().GetEnumerator();
        protected abstract IEnumerable GetItems();
    }

    /// <summary>A collection that holds its items.</summary>
    public class ClientObjectCollection<T> : ClientObjectCollection, IEnumerable<T>, IQueryable<T> where T : ClientObject
    {
        private readonly List<T> _items = new List<T>();

        public ClientObjectCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public override int Count => _items.Count;
        public T this[int index] => _items[index];
        public void AddItem(T item) => _items.Add(item);
        protected internal bool RemoveItem(T item) => _items.Remove(item);
        protected internal void Clear() => _items.Clear();
        protected internal bool Contains(T item) => _items.Contains(item);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        protected override IEnumerable GetItems() => _items;
        public T[] ToArray() => _items.ToArray();

        Type IQueryable.ElementType => typeof(T);
        /// <summary>
        /// Queries run as LINQ to Objects over the held items, so Where or OrderBy work in memory
        /// instead of being turned into a server query.
        /// </summary>
        Expression IQueryable.Expression => Expression.Constant(_items.AsQueryable());
        IQueryProvider IQueryable.Provider => _items.AsQueryable().Provider;
    }

    public static class ClientObjectQueryableExtension
    {
        /// <summary>
        /// Both return the query unchanged and ignore the retrievals, which the library adds to
        /// what the server loads.
        /// </summary>
        public static IQueryable<T> Include<T>(this IQueryable<T> clientObjects, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
            => clientObjects;

        public static IQueryable<T> IncludeWithDefaultProperties<T>(this IQueryable<T> clientObjects, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
            => clientObjects;
    }

    public class ClientResult<T>
    {
        public ClientResult() { }
        public ClientResult(T value) { Value = value; }
        public T Value { get; set; }
    }

    public class ClientValueObject
    {
    }

    public class ClientRequestException : Exception
    {
        public ClientRequestException() { }
        public ClientRequestException(string message) : base(message) { }
        public ClientRequestException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ServerException : Exception
    {
        public ServerException() { }
        public ServerException(string message, string serverErrorTypeName = null, int serverErrorCode = -1) : base(message)
        {
            ServerErrorTypeName = serverErrorTypeName;
            ServerErrorCode = serverErrorCode;
        }
        public int ServerErrorCode { get; }
        public string ServerErrorTypeName { get; }
        public string ServerErrorValue { get; set; }
        public string ServerStackTrace { get; set; }
        public Guid ServerErrorTraceCorrelationId { get; set; }
    }

    public class ServerUnauthorizedAccessException : ServerException
    {
        public ServerUnauthorizedAccessException(string message) : base(message, "System.UnauthorizedAccessException", -2147024891) { }
    }

    public class IdcrlException : Exception
    {
        public IdcrlException(string message) : base(message) { }
    }
}
