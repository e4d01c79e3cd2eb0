/*
 * Action filter that holds back Web API requests until application startup has finished. It first
 * requires a configured database, then lets any AppController action through, and otherwise fails
 * at once if startup faulted. If startup is still running, the request thread blocks on the
 * initialization wait handle and checks the fault flag again before the action may run.
 */
namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  using MivaVex.SecurityManager.Business;
  using MivaVex.SecurityManager.Business.Exceptions;
  using System;
  using System.Web.Http;
  using System.Web.Http.Controllers;
  using System.Web.Http.Filters;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
  public class CheckApplicationInitializedAttribute : ActionFilterAttribute
  {
    /// <summary>
    /// Upper bound for blocking a request thread while startup runs; WaitOne returns false if 220
    /// seconds pass without a signal, so a startup taking 300 s fails the request at 220 s.
    /// </summary>
    public readonly TimeSpan _maxPossibleInitializationTime = TimeSpan.FromSeconds(220);

    public override void OnActionExecuting(HttpActionContext actionContext)
    {
      base.OnActionExecuting(actionContext);

      if (!AppProperties.IsDbConfigured())
      {
        throw new DatabaseSetupFaultedException(SecurityManagerApplication.InitializationState.FaultMessage);
      }

      // AppController actions skip the startup wait and the fault checks, but not the database
      // check above it.
      if (actionContext.ControllerContext.Controller is AppController)
      {
        return;
      }

      checkFaulted();

      if (!requestsAllowed())
      {
        if (!SecurityManagerApplication.InitializationState.InitializedWaitHandle.WaitOne(_maxPossibleInitializationTime))
        {
          throw new InvalidOperationException("Application not started, wait timeout expired. Request cannot be served.");
        }

        // The handle being signalled is not enough on its own; a faulted start must still be
        // refused here.
        checkFaulted();
      }
    }

    private static void checkFaulted()
    {
      if (SecurityManagerApplication.InitializationState.FaultedOnStart)
      {
        throw new InvalidOperationException("Application faulted and no requests can be served.");
      }
    }

    private static bool requestsAllowed()
    {
      return SecurityManagerApplication.InitializationState.Initialized && !SecurityManagerApplication.InitializationState.FaultedOnStart;
    }
  }
}
