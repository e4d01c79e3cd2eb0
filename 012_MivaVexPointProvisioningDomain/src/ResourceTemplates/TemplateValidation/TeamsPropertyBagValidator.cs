/*
 * Checks that a team property bag contains each of the nine keys a team template needs. Only
 * presence is checked, not the values' types or content.
 */
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateValidation
{
    public class TeamsPropertyBagValidator: PropertyBagValidatorBase
    {
        public override void Validate(Dictionary<string, ITemplateProperty> properties)
        {
            // Clearing first keeps records from an earlier run out of this result. Each missing
            // key then adds its own record, so a bag that lacks all nine keys yields nine errors.
            clearErrorRecords();
            this.validatePropertyExists("includeManagerOfRequesterAsMember", properties);
            this.validatePropertyExists("includeManagerOfRequesterAsOwner", properties);
            this.validatePropertyExists("includeRequesterAsMember", properties);
            this.validatePropertyExists("includeRequesterAsOwner", properties);
            this.validatePropertyExists("members", properties);
            this.validatePropertyExists("owners", properties);
            this.validatePropertyExists("privacy", properties);
            this.validatePropertyExists("showWorkspaceInOutlook", properties);
            this.validatePropertyExists("msTemplateId", properties);
        }


    }
}
