namespace MivaVex.SecurityManager.Base.Exceptions
{
    /// <summary>
    /// Answers a request whose access token has expired.
    /// </summary>
    public class TokenExpiredException : ApiException
    {
        public TokenExpiredException() : base("The access token has expired.")
        {
        }
    }
}
