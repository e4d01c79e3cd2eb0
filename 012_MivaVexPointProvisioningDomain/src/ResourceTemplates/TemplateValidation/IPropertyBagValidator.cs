/*
 * Validator contract: Validate takes properties keyed by name and returns nothing, so its results
 * are read from ErrorRecords afterwards.
 */
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;

public interface IPropertyBagValidator
{
    IEnumerable<PropertyBagErrorRecord> ErrorRecords { get; }
    void Validate(Dictionary<string, ITemplateProperty> properties);
}
