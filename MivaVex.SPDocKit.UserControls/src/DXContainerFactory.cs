namespace MivaVex.SPDocKit.UserControls
{
    /// <summary>
    /// The factory of the user controls' containers; RegisterAsDefault makes it the one this app
    /// domain uses.
    /// </summary>
    public class DXContainerFactory
    {
        public static DXContainerFactory Default { get; private set; }

        public static void RegisterAsDefault()
        {
            Default = new DXContainerFactory();
        }
    }
}
