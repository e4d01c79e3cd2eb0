/*
 * Action filter attribute that, before the action runs, awaits a SynchronizationContextRemover and
 * only then runs the base filter logic.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    public class SyncContextRemoverAttribute : ActionFilterAttribute
    {
        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            // Awaited ahead of the base call so that the base handling runs after this await
            // completes.
            await new SynchronizationContextRemover();
            await base.OnActionExecutingAsync(actionContext, cancellationToken);
        }
    }
}
