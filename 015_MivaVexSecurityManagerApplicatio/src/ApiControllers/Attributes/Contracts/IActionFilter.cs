/*
 * Contract for a filter that runs before an action, given the attribute instance that selected it
 * and the action context.
 */
using System;
using System.Web.Http.Controllers;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts
{
    public interface IActionFilter<TAttribute> where TAttribute : Attribute
    {
        void OnActionExecuting(TAttribute attribute, HttpActionContext context);
    }
}
