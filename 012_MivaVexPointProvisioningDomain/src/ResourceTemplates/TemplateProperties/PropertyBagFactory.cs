/*
 * Builds a template property bag paired with the validator for the given resource type. Only
 * MicrosoftTeam has a validator, TeamsPropertyBagValidator; any other type throws
 * ArgumentOutOfRangeException before a bag is created.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties
{
    public class PropertyBagFactory: IPropertyBagFactory
    {
        public TemplatePropertyBag Create(IEnumerable<ITemplateProperty> properties, ResourceProvisionTypeEnum type) {

            IPropertyBagValidator validator;
            switch (type) {
                case ResourceProvisionTypeEnum.MicrosoftTeam:
                    validator = new TeamsPropertyBagValidator();
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"No validator type defined for resource type {type}");
            }

            // Each call creates a fresh validator, so bags never share one validator's error list.
            return new TemplatePropertyBag(properties, validator);
        }
    }
}
