/*
 * Carries the ID, scope ID and SharePoint Guid given back for an inserted object.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class InsertedSharePointObjectResult
    {
        public int ID { get; set; }
        public int ScopeID { get; set; }
        public Guid SPGuid { get; set; }
    }
}
