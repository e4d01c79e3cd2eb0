namespace MivaVex.SPDocKit.Business.Installation
{
    public static class Install
    {
        /// <summary>
        /// What this build installs: its database schema has this build's version.
        /// </summary>
        public static InstallParameters DefaultParameters
        {
            get { return new InstallParameters { DatabaseVersion = typeof(Install).Assembly.GetName().Version.ToString() }; }
        }
    }
}
