namespace MivaVex.SecurityManager.Base.Exceptions
{
    /// <summary>
    /// Answers a request whose user may not use the application.
    /// </summary>
    public class UnauthorizedApiException : ApiException
    {
        public UnauthorizedApiException() : base("The user is not authorized to use this application.")
        {
        }
    }
}
