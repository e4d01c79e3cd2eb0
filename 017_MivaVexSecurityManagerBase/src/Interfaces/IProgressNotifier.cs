using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    /// <summary>
    /// Two OnJobFinished overloads; IsJobFinishedCalled records that one of them was called.
    /// </summary>
    public interface IProgressNotifier
    {
        int Id { get; }
        bool IsJobFinishedCalled { get; }
        /// <summary>
        /// Called with a percentage and a message as the job advances; null while nobody listens.
        /// </summary>
        System.Action<int, string> ProgressChanged { get; set; }
        void OnJobStarted(object startData = null);
        void OnJobUpdated(object updateData);
        void OnJobFinished(object finishData = null);
        void OnJobFinished(object finishData, ProgressActionStateEnum status);
    }
}
