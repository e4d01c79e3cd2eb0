using System.ServiceModel;

namespace MivaVex.SPDocKit.Business.ServiceServer
{
    /// <summary>
    /// What the service tells the application's other programs.
    /// </summary>
    [ServiceContract]
    public interface ISPDocKitService
    {
        bool SnapshotWorkInProgress { [OperationContract] get; }
    }
}
