/*
 * Declares a publisher interface that adds no members to IPublisher.
 */
namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface IGlobalAdminsPublisher : IPublisher
    {
    }
}
