/*
 * Event data carrying the hash of a deleted account token's value.
 */
using System;

namespace Daldalio.Adaxes.AccessControl
{
    internal class AccountTokenDeletedArgs : EventArgs
    {
        public byte[] TokenValueHash { get; }

        public AccountTokenDeletedArgs(byte[] tokenValueHash)
        {
            this.TokenValueHash = tokenValueHash;
        }
    }
}
