namespace MivaVex.SecurityManager.DataLayer
{
    /// <summary>
    /// Named by the repositories' using aliases beside Principal; no member of it is used, so it
    /// is not part of the model.
    /// </summary>
    public class User
    {
    }
}
