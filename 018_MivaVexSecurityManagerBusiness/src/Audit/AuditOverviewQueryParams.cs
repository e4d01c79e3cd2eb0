/*
 * Holds the inputs of an audit overview query: tenant, user and event lists, a From–To time
 * window, a file search text and a SharePoint object type. All properties are plain settable
 * values without validation.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class AuditOverviewQueryParams
    {
        public Guid TenantGuid { get; set; }
        public List<string> Users { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public List<string> Events { get; set; }
        public string FileSearch { get; set; }
        public SharePointObjectTypeEnum ObjectType { get; set; }
    }
}
