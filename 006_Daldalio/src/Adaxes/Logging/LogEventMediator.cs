/*
 * Carries two events. LogDatabaseTypeChanged makes the persister re-read the log settings.
 * CommunicationStatusUpdated is raised by saving-thread contexts, and LogCommunicationInfoProvider
 * stores its status as the current one. The private constructor and static instance mean every
 * raiser and subscriber in the process shares the same handler lists. Raising is synchronous, so
 * each handler's work, such as the persister's settings check, runs on the raiser's thread.
 */
using System;

namespace Daldalio.Adaxes.Logging
{
    #region LogEventMediator class

    /// <summary>
    /// Single process-wide event hub linking settings changes, the persister and status readers.
    /// </summary>
    internal sealed class LogEventMediator : ILogEventMediator
    {
        /// <summary>
        /// Created during type initialization, so no lazy or locked setup is needed.
        /// </summary>
        private static readonly LogEventMediator instance = new LogEventMediator();

        private LogEventMediator() { }

        public event EventHandler LogDatabaseTypeChanged;
        public event EventHandler<CommunicationStatusUpdatedEventArgs> CommunicationStatusUpdated;

        #region notification methods

        public void RaiseLogDatabaseTypeChanged()
        {
            OnLogDatabaseTypeChanged(EventArgs.Empty);
        }

        public void RaiseCommunicationStatusUpdated(CommunicationStatusInfo statusInfo)
        {
            // A new args object is made on every call, even when the status did not change,
            // because UpdateCommunicationStatus raises on every call.
            var args = new CommunicationStatusUpdatedEventArgs(statusInfo);
            OnCommunicationStatusChanged(args);
        }
        #endregion


        public static LogEventMediator Instance
        {
            get { return instance; }
        }

        #region event raising methods

        private void OnLogDatabaseTypeChanged(EventArgs args)
        {
            // Copying the delegate to a local means a handler removed on another thread after the
            // null check cannot cause a NullReferenceException.
            var eh = LogDatabaseTypeChanged;
            if (eh != null)
            {
                // Handlers run on the calling thread; a throwing handler stops later ones and
                // reaches the caller.
                eh(this, args);
            }
        }

        private void OnCommunicationStatusChanged(CommunicationStatusUpdatedEventArgs args)
        {
            var eh = CommunicationStatusUpdated;
            if (eh != null)
            {
                // When a saving thread raises this, the stored current status is replaced on that
                // thread before it goes on copying.
                eh(this, args);
            }
        }
        #endregion
    }
    #endregion
}
