/*
 * Parameter binding that fills an action parameter with a delegated authentication context for the
 * signed-in user. The context is built from the request principal's tenant GUID and user name plus
 * the raw bearer token. The principal must already be set earlier in the pipeline, for example by
 * DynamicPolicyActionFilter. A missing user name or token makes binding throw ApiException instead
 * of producing a value.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    internal class FromAccessToken : System.Web.Http.ParameterBindingAttribute
    {
        /// <summary>
        /// Web API calls this for each parameter marked with the attribute, getting a binding tied
        /// to that parameter.
        /// </summary>
        public override HttpParameterBinding GetBinding(HttpParameterDescriptor parameter)
        {
            return new FromAccessTokenBinding(parameter);
        }

        public class FromAccessTokenBinding : HttpParameterBinding
        {
            public FromAccessTokenBinding(HttpParameterDescriptor parameter) : base(parameter)
            { }

            public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider,
                HttpActionContext actionContext, CancellationToken cancellationToken)
            {
                // The cast yields null for any principal that is not a PointClaimsPrincipal, which
                // the check below then rejects.
                var userInfo = actionContext.RequestContext.Principal as PointClaimsPrincipal;
                var accessToken = actionContext.Request.Headers.Authorization.Parameter;

                if (string.IsNullOrEmpty(userInfo?.UserName) || string.IsNullOrEmpty(accessToken))
                {
                    throw new ApiException("Missing user identification data required for management actions");
                }

                // Writing to ActionArguments under the parameter's name is how the bound value
                // reaches the action.
                actionContext.ActionArguments[Descriptor.ParameterName] =
                    PointAuthenticationManager.Instance.CreateLoggedInUserDelegatedAuthenticationContext(userInfo.TenantGuid, userInfo.UserName, accessToken);

                // Binding is done synchronously, so an already completed task is returned.
                var completionSource = new TaskCompletionSource<object>();
                completionSource.SetResult(null);
                return completionSource.Task;
            }
        }
    }
}
