/*
 * Puts a new connection into a group named after the UserId query value, but only when the caller
 * is authenticated and that value equals the identity's object-identifier claim, ignoring case;
 * otherwise the connection joins no group.
 */
using Microsoft.AspNet.SignalR;

namespace MivaVex.SecurityManager.Application.SignalR.Hubs
{
    using System;
    using System.Security.Claims;
    using System.Threading.Tasks;

    public class ReportExportHub : Hub
    {
        public override Task OnConnected()
        {
            var userId = this.Context.QueryString["UserId"];
            var identity = this.Context.User == null ? null : this.Context.User.Identity as ClaimsIdentity;
            // The short "oid" claim is tried first, then the full object identifier claim type.
            var claim = identity == null || !identity.IsAuthenticated ? null : identity.FindFirst("oid") ?? identity.FindFirst("http://schemas.microsoft.com/identity/claims/objectidentifier");
            if (claim != null && userId != null && string.Equals(claim.Value, userId, StringComparison.OrdinalIgnoreCase))
            {
                // Wait blocks so the group join completes before OnConnected returns.
                this.Groups.Add(this.Context.ConnectionId, userId).Wait();
            }
            return base.OnConnected();
        }
    }
}
