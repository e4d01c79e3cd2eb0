/*
 * Int-keyed refresh record that also carries a ScanOneDrive flag.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models.TableTypes
{
    public class AutoDiscoverRefreshStatus : RefreshStatusBase<int>
    {
        public bool ScanOneDrive { get; set; }
    }
}
