/*
 * Builds property records only for names found in the management configuration cache, copying that
 * entry's Store flag. Unknown names yield null so callers can drop them.
 */
using MivaVex.SecurityManager.Base.Audit.Model;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// Model used for storing data about an Audit event's property
    /// </summary>
    public class AuditEventPropertyData
    {
        /// <summary>
        /// Private, so the factory below is the only way to create an instance.
        /// </summary>
        private AuditEventPropertyData()
        {
            
        }

        public string Name { get; private set; }
        public string Value { get; set; }
        public bool Store { get; private set; }

        public static AuditEventPropertyData CreateAuditEventPropertyData(string name, string value)
        {
            Dictionary<string, ManagementConfigurationPropSettings> propertyDictionary = ManagementConfigurationCache.Instance.PropertyConfigurationDictionary;

            // Ignore the event properties that are not in the management configuration
            if (!propertyDictionary.ContainsKey(name))
            {
                // Callers must handle null here; whether names match by case depends on the cached
                // dictionary's own key comparer.
                return null;
            }

            ManagementConfigurationPropSettings settings = propertyDictionary[name];

            // Name and Store are fixed from here on, while Value stays settable.
            return new AuditEventPropertyData
            {
                Name = name,
                Value = value,
                Store = settings.Store,
            };
        }

        public override string ToString()
        {
            return $"Name: {Name}, Value: {Value}";
        }
    }
}
