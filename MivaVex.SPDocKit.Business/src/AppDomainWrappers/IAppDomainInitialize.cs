namespace MivaVex.SPDocKit.Business.AppDomainWrappers
{
    /// <summary>
    /// Prepares an app domain for the application's work.
    /// </summary>
    public interface IAppDomainInitialize
    {
        void Initialize();
    }
}
