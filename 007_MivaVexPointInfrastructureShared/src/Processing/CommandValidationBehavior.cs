/*
 * A MediatR pipeline step that runs every validator resolved for the request before the handler
 * and collects all their non-null errors. If any errors exist, it throws InvalidCommandException
 * with the request type's name and never calls next. With no validators or no errors, the request
 * passes straight on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using MivaVex.Point.Application.SeedWork.Exceptions;

namespace MivaVex.Point.Infrastructure.Shared.Processing
{
    public class CommandValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        private readonly IList<IValidator<TRequest>> _validators;

        public CommandValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            _validators = validators.ToList();
        }

        public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            var failures = _validators
                .Select(v => v.Validate(request))
                .SelectMany(result => result.Errors)
                .Where(error => error != null)
                .ToList();

            if (failures.Any())
            {
                throw new InvalidCommandException(request.GetType().Name, failures);
            }

            return next();
        }
    }
}
