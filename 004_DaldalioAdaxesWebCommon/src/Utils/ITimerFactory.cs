using System;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    /// <summary>
    /// Interface for factory to create <see cref="System.Threading.Timer"/>
    /// </summary>
    public interface ITimerFactory
    {
        /// <summary>
        /// Returns IDisposable so callers can stop the timer by disposing it.
        /// </summary>
        IDisposable CreateTimer(Action callback, TimeSpan interval);
    }
}
