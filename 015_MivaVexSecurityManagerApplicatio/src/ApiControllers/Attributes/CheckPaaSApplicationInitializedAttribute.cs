/*
 * Action filter that rejects requests with InitializationInProgressException while startup is
 * running. Only the action method's AllowWithoutInitializationAttribute is read to exempt it.
 */
namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  using MivaVex.SecurityManager.Base.Exceptions;
  using System;
  using System.Linq;
  using System.Web.Http;
  using System.Web.Http.Controllers;
  using System.Web.Http.Filters;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public class CheckPaaSApplicationInitializedAttribute : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext actionContext)
    {
      base.OnActionExecuting(actionContext);

      var allowWithoutInitialization = actionContext.ActionDescriptor.GetCustomAttributes<AllowWithoutInitializationAttribute>().Any();
      if (allowWithoutInitialization)
      {
        return;
      }

      // A null InitializationState counts as still initializing, so requests are refused until the
      // state object exists.
      if (SecurityManagerApplication.InitializationState?.Initializing ?? true)
      {
        throw new InitializationInProgressException();
      }
    }
  }
}
