using System;

namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Provides information about the current time.
    /// </summary>
    public interface ICurrentDateTime {

        /// <summary>
        /// Gets current date and time.
        /// </summary>
        /// <returns>the current date and time.</returns>
        DateTime GetNow();

        /// <summary>
        /// Gets current date and time in UTC.
        /// </summary>
        /// <returns>the current date and time in UTC.</returns>
        DateTime GetNowUtc();
    }//inteface
}//ns
