/*
 * Action filter that turns an invalid model state into a 400 Bad Request error response. Before
 * the action, setting Response short-circuits the pipeline, so the action never runs, and the
 * error body uses camel-cased keys. After the action, if the model state is invalid, the action's
 * response is replaced with a 400 that carries the model state with its keys unchanged.
 */
namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  using System;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Web.Http;
  using System.Web.Http.Controllers;
  using System.Web.Http.Filters;
  using System.Web.Http.ModelBinding;
  using System.Web.Http.Results;
  using Point.Application.SeedWork.Exceptions;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public class CheckModelStateFilterAttribute : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext actionContext)
    {
      base.OnActionExecuting(actionContext);
      if (!actionContext.ModelState.IsValid)
      {
        actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, camelCaseModelState(actionContext.ModelState));
      }
    }

    public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
    {
      base.OnActionExecuted(actionExecutedContext);
      if (!actionExecutedContext.ActionContext.ModelState.IsValid)
      {
        actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, actionExecutedContext.ActionContext.ModelState);
      }
    }

    private ModelStateDictionary camelCaseModelState(ModelStateDictionary modelState)
    {
      var withCamelCasedKeys = new ModelStateDictionary();
      foreach (var kvp in modelState)
      {
        var keyParts = kvp.Key.Split('.');
        // The first character of each dot-separated segment is lowered, so "Model.FirstName"
        // becomes "model.firstName".
        keyParts = keyParts.Select(x => Char.ToLower(x[0]) + x.Substring(1)).ToArray();
        var camelCasedKey = String.Join(".", keyParts);
        // Indexer assignment: two keys that camel-case to the same string keep the value of the
        // later one.
        withCamelCasedKeys[camelCasedKey] = kvp.Value;
      }
      return withCamelCasedKeys;
    }
  }
}
