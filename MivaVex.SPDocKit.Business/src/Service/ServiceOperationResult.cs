/*
 * Outcome of a service start: Success, and ErrorMessage when it failed.
 */
namespace MivaVex.SPDocKit.Business.Service
{
    public class ServiceOperationResult
    {
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }
    }
}
