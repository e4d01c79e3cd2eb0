/*
 * Entity record that adds a new external sharing capability value; id, display name and index go
 * to EntityDTO and the fourth argument sets NewSharingSetting.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class ChangeSharingSettingsEntityDTO : EntityDTO
    {
        public ExternalSharingCapabilityEnum NewSharingSetting { get; set; }

        public ChangeSharingSettingsEntityDTO(int id, string displayName, int index, ExternalSharingCapabilityEnum newSharingSetting) : base(id, displayName, index)
        {
            NewSharingSetting = newSharingSetting;
        }
    }
}
