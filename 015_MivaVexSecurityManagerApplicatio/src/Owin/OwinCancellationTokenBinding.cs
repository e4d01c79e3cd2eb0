/*
 * Web API parameter binding that fills its parameter with the OWIN request's CallCancelled token,
 * which signals when the request is aborted. It uses that token instead of the one handed to
 * ExecuteBindingAsync and finishes synchronously with a completed task.
 */
using Microsoft.Owin;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

namespace MivaVex.SecurityManager.Application.Owin
{
    public class OwinCancellationTokenBinding : HttpParameterBinding
    {
        public OwinCancellationTokenBinding(HttpParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            actionContext.ActionArguments[this.Descriptor.ParameterName] = actionContext.Request.GetOwinContext().Request.CallCancelled;
            return Task.FromResult<object>(null);
        }
    }
}
