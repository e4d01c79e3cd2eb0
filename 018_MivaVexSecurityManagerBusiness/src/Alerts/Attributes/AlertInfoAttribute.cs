/*
 * Class-level attribute that tags an alert class with its type, scope and category, and with
 * whether its events can be configured.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AlertInfoAttribute : Attribute
    {
        public AlertTypeEnum AlertType { get; set; }
        /// <summary>
        /// Not stored: each read returns the description of AlertType.
        /// </summary>
        public string Name { get => AlertType.GetDescription(); }
        public AlertScopeEnum Scope { get; set; }
        public AlertCategoryEnum Category { get; set; }
        public bool AreEventsConfigurable { get; set; }

        /// <summary>
        /// Event configuration defaults to true unless the caller passes false.
        /// </summary>
        public AlertInfoAttribute(AlertTypeEnum alertType, AlertScopeEnum scope, AlertCategoryEnum category,
            bool areEventsConfigurable = true)
        {
            AlertType = alertType;
            Scope = scope;
            Category = category;
            AreEventsConfigurable = areEventsConfigurable;
        }
    }
}
