/*
 * Base per-entity progress record: id, display name and position index are required at
 * construction, while entity type and error message are optional and the status starts as Ok.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO
{
    [TypeScript]
    public class EntityDTO
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public int Index { get; set; }

        [TypeScriptIsNullable]
        public EntityTypeEnum? EntityType { get; set; }

        [TypeScriptIsNullable]
        public string ErrorMessage { get; set; }
        /// <summary>
        /// UpdateOnlyNotifier checks this value when it is built to forward only errors.
        /// </summary>
        public LoadingStepStatusEnum LoadingStepStatus { get; set; } = LoadingStepStatusEnum.Ok;

        public EntityDTO(int id, string displayName, int index)
        {
            Id = id;
            DisplayName = displayName;
            Index = index;
        }
    }
}
