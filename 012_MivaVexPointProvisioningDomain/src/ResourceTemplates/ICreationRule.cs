/*
 * Contract for a template creation rule, exposing only which rule kind it is.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates;

public interface ICreationRule
{
    public CreationRuleTypeEnum Type { get; }
}
