using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Returns server date and time on which the service is running, for computing periods without taking client time zone into account.
    /// </summary>
    public interface IServiceDateTime
    {
        /// <summary>
        /// Offers a reference to server date and time for computing time without taking client time zone into account.
        /// </summary>
        DateTime CurrentDateTime { get; }
    }
}
