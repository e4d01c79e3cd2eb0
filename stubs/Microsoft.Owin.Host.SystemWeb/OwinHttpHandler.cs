// Stand-in for Microsoft.Owin.Host.SystemWeb's request handler (the README names it, section "Stand-ins").
using System;
using System.Threading.Tasks;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// Runs one request through the OWIN pipeline; ASP.NET waits for it as for any asynchronous
    /// handler.
    /// </summary>
    internal class OwinHttpHandler : IHttpAsyncHandler
    {
        public bool IsReusable => false;

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            var completion = new TaskCompletionSource<object>(extraData);
            OwinHttpModule.RunRequest(context).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    completion.TrySetException(task.Exception.InnerExceptions);
                }
                else
                {
                    completion.TrySetResult(null);
                }
                cb?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }

        public void ProcessRequest(HttpContext context)
        {
            OwinHttpModule.RunRequest(context).GetAwaiter().GetResult();
        }
    }
}
