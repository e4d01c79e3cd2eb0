/*
 * Signals that an operation was called under a load profile it does not support, as a kind of
 * InvalidOperationException.
 */
namespace MivaVex.SecurityManager.SPO.Model
{
    public class InvalidLoadProfileException : System.InvalidOperationException
    {
        public InvalidLoadProfileException() : base("Invalid load profile for this operation") { }

        public InvalidLoadProfileException(string message) : base(message) { }

        public InvalidLoadProfileException(string message, System.Exception innerException) : base(message, innerException) { }
    }

}
