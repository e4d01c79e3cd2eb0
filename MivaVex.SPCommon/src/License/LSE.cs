namespace MivaVex.SPCommon.License
{
    /// <summary>
    /// A licence's status: NotValid where no licence is installed or it fails its check.
    /// </summary>
    public enum LSE
    {
        NotValid = 0,
        InTrial = 1,
        Valid = 2,
        Expired = 3,
        TrialExpired = 4
    }
}
