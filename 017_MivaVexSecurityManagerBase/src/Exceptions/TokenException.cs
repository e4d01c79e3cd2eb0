namespace MivaVex.SecurityManager.Base.Exceptions
{
    /// <summary>
    /// Answers a request whose access token is missing or cannot be validated.
    /// </summary>
    public class TokenException : ApiException
    {
        public TokenException() : base("The access token could not be validated.")
        {
        }
    }
}
