/*
 * Concrete refresh record keyed by an int Id, adding no members.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models
{
    public class RefreshStatusSimple : RefreshStatusBase<int>
    {
    }
}
