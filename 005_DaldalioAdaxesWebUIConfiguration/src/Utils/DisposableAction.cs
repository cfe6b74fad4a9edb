using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Provides Dispose based execution of user supplied
    /// action.
    /// </summary>
    internal sealed class DisposableAction : IDisposable
    {
        /// <summary>
        /// Creates new instance of the disposable action with arguments
        /// </summary>
        /// <param name="initActionArg">initialization action</param>
        /// <param name="disposeActionArg">dispose action</param>
        internal DisposableAction(System.Action initActionArg, System.Action disposeActionArg)
        {
            // Checked before the init action runs, so a null dispose action means the init action
            // never runs.
            if (disposeActionArg == null)
                throw new ArgumentNullException("disposeActionArg");

            // The init action runs inside the constructor; if it throws, no instance is returned
            // and the dispose action never runs.
            if (initActionArg != null)
                initActionArg();

            disposeAction = disposeActionArg;
        }

        /// <summary>
        /// Creates new instance of the disposable action with arguments
        /// </summary>
        /// <param name="disposeActionArg">dispose action</param>
        internal DisposableAction(System.Action disposeActionArg)
            : this(null, disposeActionArg)
        { 
        }

        #region IDisposable Members

        /// <summary>
        /// Executes action supplied to constructor.
        /// </summary>
        public void Dispose()
        {
            // The action runs on every Dispose call, so disposing twice runs it twice.
            disposeAction();
        }

        #endregion

        #region Peivate Fields

        private System.Action disposeAction;

        #endregion
    }
}
