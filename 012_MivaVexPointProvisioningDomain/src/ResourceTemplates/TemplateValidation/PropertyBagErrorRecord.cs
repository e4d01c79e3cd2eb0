/*
 * Immutable record of one property bag validation problem: the property it concerns, the kind of
 * error and a readable message.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation
{
    public class PropertyBagErrorRecord
    {
        public string PropertyName { get; }

        public PropertyBagErrorTypeEnum ErrorType { get; }

        public string Error { get; }

        public PropertyBagErrorRecord(string propertyName, PropertyBagErrorTypeEnum errorType, string error)
        {
            PropertyName = propertyName;
            ErrorType = errorType;
            Error = error;
        }
    }
}
