/*
 * Base for property bag validators. Subclasses implement Validate over a name-to-property map and
 * add problems to a shared error list, which callers read through ErrorRecords after validating.
 */
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation
{
    public abstract class PropertyBagValidatorBase: IPropertyBagValidator
    {
        public abstract void Validate(Dictionary<string, ITemplateProperty> properties);

        /// <summary>
        /// Exposes the live list rather than a snapshot, so its contents change when the next
        /// Validate call clears and refills it.
        /// </summary>
        public IEnumerable<PropertyBagErrorRecord> ErrorRecords => _errorRecords;

        protected readonly List<PropertyBagErrorRecord> _errorRecords = new List<PropertyBagErrorRecord>();

        protected void clearErrorRecords()
        {
            this._errorRecords.Clear();
        }

        protected void validatePropertyExists(string propertyName, Dictionary<string, ITemplateProperty> properties)
        {
            if (!properties.ContainsKey(propertyName))
            {
                this._errorRecords.Add(new PropertyBagErrorRecord(propertyName, PropertyBagErrorTypeEnum.MissingProperty, $"Property with name {propertyName} is required in this property bag"));
            }
        }
    }
}
