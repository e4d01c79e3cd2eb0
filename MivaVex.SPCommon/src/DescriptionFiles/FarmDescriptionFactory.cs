namespace MivaVex.SPCommon.DescriptionFiles
{
    /// <summary>
    /// The application's factory of farm descriptions, registered once per app domain.
    /// </summary>
    public abstract class FarmDescriptionFactory
    {
        public static FarmDescriptionFactory Instance { get; private set; }

        public static void RegisterInstance(FarmDescriptionFactory factory)
        {
            Instance = factory;
        }
    }
}
