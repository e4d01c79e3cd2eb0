/*
 * Adapts a collection command into the site init data the load worker is built with, copying four
 * values. SiteId becomes ConnectedScDbId, and TenantGuid, not the numeric TenantId, becomes
 * TenantId.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.SharePointWorker.Bus;
using MivaVex.SecurityManager.SPO;

namespace MivaVex.SecurityManager.SharePointWorker.Model
{
    public class ClientSiteData : IClientSiteInitData
    {
        public ClientSiteData(CollectSharePointSiteCommand command)
        {
            ConnectedScDbId = command.SiteId;
            Url = command.SiteUrl;
            TenantId = command.TenantGuid;
            SiteType = command.SiteType;
        }

        public int ConnectedScDbId { get; }
        public string Url { get; }
        public Guid TenantId { get; }
        public SiteTypeEnum SiteType { get; }
    }
}
