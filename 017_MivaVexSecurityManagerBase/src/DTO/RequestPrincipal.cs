namespace MivaVex.SecurityManager.Base.DTO
{
    /// <summary>
    /// A principal asked for by its login name, to be ensured in the tenant before use.
    /// </summary>
    public class RequestPrincipal
    {
        public string LoginName { get; set; }
    }
}
