using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    /// <summary>
    /// Thrown when a template's property bag fails its validator; it keeps a copy of the error
    /// records, one for each failing property.
    /// </summary>
    public class InvalidPropertyBagException : DomainException
    {
        public IReadOnlyList<PropertyBagErrorRecord> ErrorRecords { get; }

        public InvalidPropertyBagException(string message, IEnumerable<PropertyBagErrorRecord> errorRecords)
            : base(message)
        {
            ErrorRecords = errorRecords.ToList();
        }
    }
}
