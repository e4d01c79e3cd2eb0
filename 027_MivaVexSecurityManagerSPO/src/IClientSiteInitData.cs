/*
 * Describes what identifies a connected site: an integer id, its URL, tenant id and site type.
 */
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.SPO
{
    public interface IClientSiteInitData
    {
        int ConnectedScDbId { get; }
        string Url { get; }
        Guid TenantId { get; }
        SiteTypeEnum SiteType { get; }
    }
}
