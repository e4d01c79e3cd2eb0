/*
 * Alert instance settings as edited by a client, with mailing flags, a list of specific users, and
 * optional additional and throttle configurations.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class ManageAlertInstanceDTO
    {
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public int? Id { get; set; }
        public AlertTypeEnum Type { get; set; }
        public virtual AlertScopeEnum Scope { get; set; }
        public bool IsEnabled { get; set; }
        public AlertMailingUserTypeEnum AlertMailingUserTypeFlag { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> SpecificUsersMailList { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public AlertAdditionalConfiguration AdditionalConfiguration { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public AlertMailThrottleConfiguration MailThrottleConfiguration { get; set; }
        [JsonIgnore]
        public bool HasSpecificMailingUsers
        {
            get
            {
                // True only when the SpecificPeople flag is set and the list is non-null with at
                // least one entry. A set flag with a null or empty list gives false, and so does a
                // filled list without the flag. JsonIgnore keeps this out of JSON.
                return AlertMailingUserTypeFlag.HasFlag(AlertMailingUserTypeEnum.SpecificPeople)
                    && SpecificUsersMailList?.Any() == true;
            }
        }
    }
}
