/*
 * Deserialized AadObjectId: a name ID and its issuer.
 */
namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public interface IDeserializedAadObjectId
    {
        string NameId { get; }

        string NameIdIssuer { get; }
    }
}
