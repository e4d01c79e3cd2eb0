/*
 * A middleware unit with an Order value that attaches itself to an OWIN app builder.
 */
using Owin;

namespace MivaVex.SecurityManager.Application.Owin
{
    internal interface IOwinMiddleware
    {
        int Order { get; }

        void Attach(IAppBuilder appBuilder);
    }
}
