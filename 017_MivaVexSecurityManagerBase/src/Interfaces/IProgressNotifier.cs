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
        void OnJobStarted(object startData);
        void OnJobUpdated(object updateData);
        void OnJobFinished(object finishData);
        void OnJobFinished(object finishData, ProgressActionStateEnum status);
    }
}
