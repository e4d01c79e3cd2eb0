/*
 * Name identifier and its issuer, read as the AadObjectId of a site user.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class DeserializedAadObjectId : IDeserializedAadObjectId
    {
        public string NameId { get; set; }
        public string NameIdIssuer { get; set; }
    }
}
