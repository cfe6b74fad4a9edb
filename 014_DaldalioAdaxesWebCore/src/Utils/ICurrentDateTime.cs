using System;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Provides access to the date and time of the current system.
    /// </summary>
    public interface ICurrentDateTime
    {
        /// <summary>
        /// Called through this interface so tests can supply a fixed time.
        /// </summary>
        DateTime GetNow();
    }
}
