/*
 * Wraps another filter for the same attribute type and forwards each call to it unchanged, so
 * behavior can be layered around an existing filter without altering it.
 */
using System;
using System.Web.Http.Controllers;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes.Decorators
{
    public class ActionFilterDecorator<TAttribute> : IActionFilter<TAttribute> where TAttribute : Attribute
    {
        private readonly IActionFilter<TAttribute> decoratee;

        public ActionFilterDecorator(IActionFilter<TAttribute> decoratee)
        {
            this.decoratee = decoratee;
        }

        public void OnActionExecuting(TAttribute attribute, HttpActionContext context)
        {
            // The same attribute and context go through untouched, so any response the inner
            // filter sets stays on the context.
            this.decoratee.OnActionExecuting(attribute, context);
        }
    }
}
