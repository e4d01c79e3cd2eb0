/*
 * Contract for pipeline components: an Order number plus an Attach registration method.
 */
using Owin;

namespace MivaVex.SecurityManager.Application.Owin
{
    public interface IOwinMiddleware
    {
        int Order { get; }

        void Attach(IAppBuilder appBuilder);
    }
}
