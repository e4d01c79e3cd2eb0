using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Policies.Flow;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies
{
    /// <summary>
    /// A policy violation with the resource it concerns and its timeline of events, which starts
    /// empty and is filled in order.
    /// </summary>
    [TypeScript]
    public class PolicyViolationInfoDTO
    {
        public PolicyTypeEnum Type { get; set; }
        public int ResourceId { get; set; }
        public PolicyResourceTypeEnum ResourceType { get; set; }
        public string ResourceName { get; set; }
        public TaskStatusEnum Status { get; set; }
        public short CurrentStep { get; set; }
        public PolicyOptions PolicyViolationOptions { get; set; }
        public List<PolicyViolationTimelineDTO> Timeline { get; set; } = new List<PolicyViolationTimelineDTO>();
    }
}
