namespace MivaVex.SPDocKit.Business
{
    /// <summary>
    /// The custom commands the service takes from the service control manager (128 to 255).
    /// </summary>
    public enum CommandCodes
    {
        CreateSnapshot = 128,
        SendSubscriptions = 129,
        CheckLicenseNotExpired = 130
    }
}
