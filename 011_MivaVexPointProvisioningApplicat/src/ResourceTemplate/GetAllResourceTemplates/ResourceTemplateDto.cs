using System;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates
{
    /// <summary>
    /// Flat summary row for listing templates. It holds identity, type, name and description, who
    /// created the template and when, and the AppliedToCount value.
    /// </summary>
    public class ResourceTemplateDto
    {
        public int Id { get; set; }
        public ResourceProvisionTypeEnum ResourceProvisionType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int CreatedByPrincipalId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public int AppliedToCount { get; set; }
    }
}
