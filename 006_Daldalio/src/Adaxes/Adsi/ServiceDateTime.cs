using System;
using System.Security;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   See <see cref="IServiceDateTime"/>.
    /// </summary>
    public sealed class ServiceDateTime : MarshalByRefObject, IServiceDateTime
    {
        /// <summary>
        ///   Returns an object that controls the lifetime policy for this instance.
        /// </summary>
        /// <returns>Always <see langword="null"/>.</returns>
        [SecurityCritical]
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive for as long as the process runs,
            // instead of expiring after the default lease time.
            return null;
        }

        #region IServiceDateTime Members
        /// <summary>
        ///   See <see cref="IServiceDateTime.CurrentDateTime"/>.
        /// </summary>
        public DateTime CurrentDateTime
        {
            get
            {
                // Local time, not UTC; callers comparing against stored UTC values must convert.
                return DateTime.Now;
            }
        }

        #endregion
    }
}
