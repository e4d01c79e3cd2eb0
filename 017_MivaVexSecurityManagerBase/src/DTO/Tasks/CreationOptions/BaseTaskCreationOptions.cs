/*
 * Abstract base that gives each task creation options class a settable TenantId.
 */
namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public abstract class BaseTaskCreationOptions
    {
        public int TenantId { get; set; }
    }
}
