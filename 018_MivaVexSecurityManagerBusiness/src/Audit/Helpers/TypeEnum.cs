using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The kind of a resource access, written as Graph names it: a delegated scope or an
    /// application role.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TypeEnum
    {
        Scope,
        Role
    }
}
