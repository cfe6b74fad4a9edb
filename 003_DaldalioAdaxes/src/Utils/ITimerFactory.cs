using System;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Creates timers.
    /// </summary>
    public interface ITimerFactory
    {
        /// <summary>
        /// Creates new timer.
        /// </summary>
        /// <param name="callback">The method that will be invoked after timeout.</param>
        /// <param name="interval">The time interval between method invoking.</param>
        /// <param name="single">True if you want to stop after the first execution. As a default false.</param>
        IDisposable Create(Action callback, TimeSpan interval, bool single = false);
    }
}
