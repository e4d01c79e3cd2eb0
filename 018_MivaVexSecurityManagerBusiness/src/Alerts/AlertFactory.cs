/*
 * Finds the alert classes in its own assembly by reflection and creates them by alert type. At
 * construction each type carrying AlertInfoAttribute and implementing IAlert is registered twice:
 * its CLR type for CreateAlert, and an AlertDescriptor built from the attribute plus the default
 * audit events for GetAllAlertTypes. Both maps are filled once and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Business.Alerts.Attributes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit;

namespace MivaVex.SecurityManager.Business.Alerts
{
    public class AlertFactory : IAlertFactory
    {
        /// <summary>
        /// Keyed by the attribute's AlertType; if two classes declare the same type, the one met
        /// later in the scan replaces the earlier one.
        /// </summary>
        private readonly Dictionary<AlertTypeEnum, Type> _alertTypes = new Dictionary<AlertTypeEnum, Type>();
        private readonly Dictionary<AlertTypeEnum, AlertDescriptor> _alertDescriptors = new Dictionary<AlertTypeEnum, AlertDescriptor>();
        
        public AlertFactory()
        {
            initializeAlerts();
        }

        private void initializeAlerts()
        {
            var alertTypes = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var alertType in alertTypes)
            {
                var alertInfo = alertType.GetCustomAttributes(typeof(AlertInfoAttribute)).FirstOrDefault() as AlertInfoAttribute;
                // Types lacking the attribute or the interface are skipped, so an attribute on a
                // class that does not implement IAlert registers nothing.
                if (alertInfo == null || !typeof(IAlert).IsAssignableFrom(alertType))
                {
                    continue;
                }

                _alertTypes[alertInfo.AlertType] = alertType;
                var alertDescriptor = new AlertDescriptor()
                {
                    Name = alertInfo.Name,
                    AlertType = alertInfo.AlertType,
                    ScopeFlag = alertInfo.Scope,
                    Category = alertInfo.Category,
                    DefaultAuditEvents = AlertAuditDefinitions.GetAuditEvents(alertInfo.AlertType),
                    AreEventsConfigurable = alertInfo.AreEventsConfigurable
                };

                _alertDescriptors[alertInfo.AlertType] = alertDescriptor;
            }
        }

        /// <summary>
        /// Throws for a type never registered; otherwise builds the class through a constructor
        /// that takes the alert instance as its single argument.
        /// </summary>
        public IAlert CreateAlert(AlertTypeEnum alertType, AlertInstanceDTO alertInstance)
        {
            if (!_alertTypes.ContainsKey(alertType))
            {
                throw new ArgumentOutOfRangeException("Unknown alert. You must implement IAlert and assign AlertInfoAttribute atribute");
            }
            return Activator.CreateInstance(_alertTypes[alertType], new object[] {alertInstance }) as IAlert;
        }

        public RegisteredAlertsDTO GetAllAlertTypes()
        {
            // Display names are keyed by operation name in lower case.
            return new RegisteredAlertsDTO{
                Alerts = _alertDescriptors.Values, 
                AuditEventDisplayNameDictionary = ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ToDictionary(o => o.Key.ToLower(),
                                                                                                                                      o => o.Value.DisplayName)
            };
        }

    }
}
