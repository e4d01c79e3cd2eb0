using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties
{
    /// <summary>
    /// A template's properties, keyed by name, with the validator of its resource type. It
    /// serializes as the list of its properties, which is how templates store it.
    /// </summary>
    public class TemplatePropertyBag : IEnumerable<ITemplateProperty>
    {
        private readonly Dictionary<string, ITemplateProperty> _properties;
        private readonly IPropertyBagValidator _validator;

        /// <summary>
        /// Null properties give an empty bag; two properties with the same name throw.
        /// </summary>
        public TemplatePropertyBag(IEnumerable<ITemplateProperty> properties, IPropertyBagValidator validator)
        {
            _properties = (properties ?? Enumerable.Empty<ITemplateProperty>()).ToDictionary(x => x.Name);
            _validator = validator;
        }

        /// <summary>
        /// Errors found by the last IsValid call.
        /// </summary>
        public IEnumerable<PropertyBagErrorRecord> PropertyBagErrorRecords => _validator.ErrorRecords;

        public bool IsValid()
        {
            _validator.Validate(_properties);
            return !_validator.ErrorRecords.Any();
        }

        /// <summary>
        /// Returns the named property with its value as T, or null when the bag has no such
        /// property. A stored value that cannot be converted to T throws.
        /// </summary>
        public TemplateProperty<T> GetProperty<T>(string name)
        {
            if (!_properties.TryGetValue(name, out var property))
                return null;

            return property as TemplateProperty<T> ??
                   new TemplateProperty<T>(property.Name, property.Value, (int) property.RequesterPermissionLevel);
        }

        public IEnumerator<ITemplateProperty> GetEnumerator()
        {
            return _properties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
