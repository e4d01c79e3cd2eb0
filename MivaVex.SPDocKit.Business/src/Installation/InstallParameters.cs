namespace MivaVex.SPDocKit.Business.Installation
{
    public class InstallParameters
    {
        /// <summary>
        /// The schema version of the database this build installs.
        /// </summary>
        public string DatabaseVersion { get; set; }
    }
}
