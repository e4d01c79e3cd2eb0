/*
 * Kinds of property bag error: a property that is absent, or one whose value is invalid.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;

public enum PropertyBagErrorTypeEnum
{
    MissingProperty = 0,
    InvalidValue = 1
}
