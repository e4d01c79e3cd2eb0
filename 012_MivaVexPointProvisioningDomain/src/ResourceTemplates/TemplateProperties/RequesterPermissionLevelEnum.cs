/*
 * Requester permission levels with explicit values 0 to 2; Block, being 0, is the default value of
 * this enum.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

public enum RequesterPermissionLevelEnum
{
    Block = 0,
    Append = 1,
    Update = 2,
}
