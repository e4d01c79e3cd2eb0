/*
 * Wraps the value array of site users in a JSON response.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class SiteUsersResponse
    {
        public List<DeserializedSiteUser> value { get; set; }
    }
}
