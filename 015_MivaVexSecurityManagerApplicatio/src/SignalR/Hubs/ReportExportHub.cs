using Microsoft.AspNet.SignalR;

namespace MivaVex.SecurityManager.Application.SignalR.Hubs
{
    using System.Threading.Tasks;

    public class ReportExportHub : Hub
    {
        public override Task OnConnected()
        {
            var userId = this.Context.QueryString["UserId"];
            this.Groups.Add(this.Context.ConnectionId, userId).Wait();
            return base.OnConnected();
        }
    }
}
