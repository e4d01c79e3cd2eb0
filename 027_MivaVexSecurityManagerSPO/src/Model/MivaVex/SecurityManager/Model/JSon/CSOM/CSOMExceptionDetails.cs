/*
 * Shape of the ErrorInfo object in a CSOM ProcessQuery response, deserialized by the item loader
 * before it throws.
 */
namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class CSOMExceptionDetails
    {
        public string ErrorMessage { get; set; }
        public object ErrorValue { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorTypeName { get; set; }
    }
}
