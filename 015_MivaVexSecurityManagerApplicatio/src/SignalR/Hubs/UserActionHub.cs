/*
 * Joins each connection to a group named by the raw UserId query value; UserProgressNotifier sends
 * to the group named by the lowercased user id, so clients receive updates only when they pass
 * that same text.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Atrributes;

namespace MivaVex.SecurityManager.Application.SignalR.Hubs
{
    using System.Threading.Tasks;

    [HubAuthorize]
    public class UserActionHub : Hub
    {
        public override Task OnConnected()
        {
            var userId = this.Context.QueryString["UserId"];
            this.Groups.Add(this.Context.ConnectionId, userId).Wait();
            return base.OnConnected();
        }
    }

}
