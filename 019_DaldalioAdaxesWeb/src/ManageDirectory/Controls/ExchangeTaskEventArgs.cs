/*
 * Carries an ExchangeTask value with an event; the task is set once at construction and read
 * through Task.
 */
using System;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    public class ExchangeTaskEventArgs : EventArgs
    {
        private ExchangeTask task;

        public ExchangeTaskEventArgs(ExchangeTask task)
        {
            this.task = task;
        }

        public ExchangeTask Task
        {
            get { return task; }
        }
    }
}
