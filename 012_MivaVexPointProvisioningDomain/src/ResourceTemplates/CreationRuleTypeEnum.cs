/*
 * Kinds of creation rule; NamingRule is the only member and gets value 0.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates;

public enum CreationRuleTypeEnum {
    NamingRule
}
