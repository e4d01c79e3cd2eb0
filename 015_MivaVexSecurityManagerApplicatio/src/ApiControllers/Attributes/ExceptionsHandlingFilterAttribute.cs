/*
 * Exception filter that turns exceptions thrown by API actions into HTTP responses. It first
 * unwraps single-inner AggregateExceptions, then maps the exception type to a status code. It
 * writes either a ProblemDetails body, when the client sends the Include-Problem-Details header,
 * or the standard Web API error body. Business-rule exceptions get ProblemDetails built from the
 * broken rule; all other exceptions get ProblemDetails built from the exception type and message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Exceptions;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    /// <summary>
    /// Deals with errors from api controllers - exceptions on backend and can handle returning specific http status codes
    /// </summary>
    public class ExceptionsHandlingFilterAttribute : ExceptionFilterAttribute
    {
        /// <summary>
        /// Held for the filter's lifetime; not read by any code in this class.
        /// </summary>
        private readonly IExceptionHandlerConfiguration _exceptionHandlerConfiguration;
        /// <summary>
        /// Only the header's presence matters; any value, even an empty one, switches to
        /// ProblemDetails.
        /// </summary>
        private const string ProblemDetailsIncludeHeaderName = "Include-Problem-Details";

        public ExceptionsHandlingFilterAttribute(
            IExceptionHandlerConfiguration exceptionHandlerConfiguration)
        {
            _exceptionHandlerConfiguration = exceptionHandlerConfiguration;
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var thrownException = actionExecutedContext.Exception;
            // unwrap exception and get inner message
            while (thrownException is AggregateException aggregateException
                   && aggregateException.InnerException != null
                   && aggregateException.InnerExceptions.Count == 1)
            {
                // Peeled repeatedly, so Aggregate(Aggregate(X)) becomes X; an AggregateException
                // with several inner exceptions stays whole and is reported as 500.
                thrownException = aggregateException.InnerException;
            }

            try
            {
                HttpStatusCode statusCode;

                // The first matching case wins: ApiException carries its own status,
                // DomainException maps to 400, ResourceMissingException to 404, anything else to
                // 500.
                switch (thrownException)
                {
                    case ApiException apiEx:
                        statusCode = apiEx.StatusCode; 
                        break;
                    case DomainException _:
                        statusCode = HttpStatusCode.BadRequest;
                        break;
                    case ResourceMissingException _:
                        statusCode = HttpStatusCode.NotFound;
                        break;
                    default:
                        statusCode = HttpStatusCode.InternalServerError;
                        break;
                }

                if (shouldIncludeProblemDetailsInResponse(actionExecutedContext))
                {
                    var problemDetails = createProblemDetailsResponseObject(thrownException);

                    actionExecutedContext.Response =
                        actionExecutedContext.Request.CreateResponse(statusCode, problemDetails);
                }
                else
                {
                    // CreateErrorResponse serializes the exception as an HttpError at the chosen
                    // status code.
                    actionExecutedContext.Response =
                        actionExecutedContext.Request.CreateErrorResponse(statusCode, thrownException);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, "");
                LogManager.WriteException(thrownException, "");
            }
        }

        private bool shouldIncludeProblemDetailsInResponse(HttpActionExecutedContext context)
        {
            return context.Request.Headers.Contains(ProblemDetailsIncludeHeaderName);
        }

        private ProblemDetails createProblemDetailsResponseObject(Exception exception)
        {
            const string exceptionUrlFormat = "https://mivavex.com/_app-links/point/errors/{0}";
            const string businessRuleUrlFormat = "https://mivavex.com/_app-links/point/business-rules/{0}";

            // Business-rule failures use the rule's type, title and details instead of the
            // exception's own message.
            if (exception is BrokenBusinessRuleException brokenBusinessRuleEx)
            {
                return new ProblemDetails()
                {
                    Type = string.Format(businessRuleUrlFormat, brokenBusinessRuleEx.BrokenRule.BusinessRule.Type),
                    Detail = brokenBusinessRuleEx.BrokenRule.Details,
                    Title = brokenBusinessRuleEx.BrokenRule.BusinessRule.Title
                };
            }

            // The type's full name, such as System.InvalidOperationException, fills the URL
            // placeholder; Title and Detail both carry the message, or an empty string if it is
            // null.
            return new ProblemDetails()
            {
                Type = string.Format(exceptionUrlFormat, exception.GetType()),
                Detail = exception.Message ?? "",
                Title = exception.Message ?? ""
            };
        }

        /// <summary>
        /// Serialized response body with a URL-style Type, a short Title and a longer Detail.
        /// </summary>
        public class ProblemDetails
        {
            public string Type { get; set; }
            public string Title { get; set; }
            public string Detail { get; set; }
        }
    }
}
