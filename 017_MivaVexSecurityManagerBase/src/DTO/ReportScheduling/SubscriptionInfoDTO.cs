using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// A subscription (a set of scheduled reports) as the scheduling dialogs show and edit it; a
    /// null ID is a new subscription.
    /// </summary>
    [TypeScript]
    public class SubscriptionInfoDTO
    {
        [TypeScriptIsNullable]
        public int? ID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }

        public ReportSetScheduleTypeEnum ScheduleType { get; set; }
        [TypeScriptIsNullable]
        public int? RecurringDay { get; set; }

        public bool SendToEmail { get; set; }
        [TypeScriptIsNullable]
        public IEnumerable<PeoplePickerPrincipalDTO> EmailReceiversList { get; set; }
        [TypeScriptIsNullable]
        public string EmailCustomMessage { get; set; }

        public bool SendToSharePoint { get; set; }
        [TypeScriptIsNullable]
        public string SharePointUploadUrl { get; set; }
    }
}
