/*
 * Mirrors an error body made of an error object with a code and a message, the property names
 * matching the JSON keys.
 */
namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class AuditErrorResponse
    {
        public AuditError error { get; set; }
    }

    public class AuditError
    {
        public string code { get; set; }
        public string message { get; set; }
    }

}
