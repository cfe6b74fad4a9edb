using System;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Options used when setting the username of an authenticator.
    /// </summary>
    [Flags]
    public enum SetUsernameOptions
    {
        /// <summary>
        /// Flags enum, so new members must be distinct powers of two and None must stay zero.
        /// </summary>
        None = 0,
        PreferAzureAD = 1,
    }
}
