/*
 * A named template value, typed as object, paired with a requester permission level.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

public interface ITemplateProperty
{
    public string Name { get; }
    public object Value { get; }
    public RequesterPermissionLevelEnum RequesterPermissionLevel { get; }
}
