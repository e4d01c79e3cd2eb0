/*
 * Empty abstract base that lets the task creation result classes be handled under one type.
 */
namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public abstract class BaseTaskCreationResult
    {
    }
}
