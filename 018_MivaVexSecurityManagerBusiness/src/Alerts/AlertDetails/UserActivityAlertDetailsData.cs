/*
 * User-activity alert detail that adds no rows beyond the shared ones.
 */
using System.Text;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class UserActivityAlertDetailsData : AlertDetailsDataBase
    {
        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
        }
    }
}
