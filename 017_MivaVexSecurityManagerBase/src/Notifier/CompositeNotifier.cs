/*
 * Fans each job lifecycle call out to every attached notifier in the order they were attached, so
 * one job can report to several notifiers at once. Id and IsJobFinishedCalled are read only from
 * the first attached notifier; with none attached they fall back to -1 and false.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Base.Notifier
{
    public class CompositeNotifier : IProgressNotifier
    {
        /// <summary>
        /// Notifiers attached after a job has started miss the calls already made, and a notifier
        /// attached twice receives each call twice.
        /// </summary>
        private readonly List<IProgressNotifier> _progressNotifiers = new List<IProgressNotifier>();
        public void AttachNotifier(IProgressNotifier notifier) => _progressNotifiers.Add(notifier);

        public bool IsJobFinishedCalled => _progressNotifiers.FirstOrDefault()?.IsJobFinishedCalled ?? false;
        public System.Action<int, string> ProgressChanged { get; set; }
        public int Id => _progressNotifiers.FirstOrDefault()?.Id ?? -1;

        public void OnJobStarted(object startData)
        {
            _progressNotifiers.ForEach(notifier => notifier.OnJobStarted(startData));
        }

        public void OnJobUpdated(object updateData)
        {
            _progressNotifiers.ForEach(notifier => notifier.OnJobUpdated(updateData));
        }

        public void OnJobFinished(object finishData)
        {
            _progressNotifiers.ForEach(notifier => notifier.OnJobFinished(finishData));
        }

        public void OnJobFinished(object finishData, ProgressActionStateEnum status)
        {
            _progressNotifiers.ForEach(notifier => notifier.OnJobFinished(finishData, status));
        }
    }
}
