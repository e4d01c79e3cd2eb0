using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Application.SeedWork.Exceptions
{
    /// <summary>
    /// Thrown when a command fails validation; the message lists every failure.
    /// </summary>
    public class InvalidCommandException : DomainException
    {
        public InvalidCommandException(string commandName, IEnumerable<ValidationFailure> errors)
            : base($"Invalid command {commandName}: {string.Join("; ", errors.Select(x => x.ErrorMessage))}")
        {
        }
    }
}
