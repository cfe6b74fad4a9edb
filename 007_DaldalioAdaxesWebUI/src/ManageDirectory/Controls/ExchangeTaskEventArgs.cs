/*
 * Carries the Exchange task a user picked from the rollup button to TaskSelected handlers.
 */
using System;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class ExchangeTaskEventArgs : EventArgs
    {
        public ExchangeTaskEventArgs(ExchangeTask task)
        {
            this.task = task;
        }

        public ExchangeTask Task
        {
            get { return task; }
        }

        private ExchangeTask task;
    }
}
