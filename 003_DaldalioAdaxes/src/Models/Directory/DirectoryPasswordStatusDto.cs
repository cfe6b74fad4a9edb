/*
 * Holds a read-only snapshot of a password's state: the constructor sets the change time,
 * expiration status and expiration date once, and the getter-only properties return them
 * unchanged.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// Password status: when it was changed, its expiration status and date.
    /// </summary>
    public sealed class DirectoryPasswordStatusDto
    {
        /// <summary>
        /// The constructor stores each argument as given, null dates included, and does not check
        /// the dates against the expiration status.
        /// </summary>
        public DirectoryPasswordStatusDto(DateTime? whenChanged, DirectoryPasswordExpirationStatus expirationStatus, DateTime? expirationDate)
        {
            this.WhenChanged = whenChanged;
            this.ExpirationStatus = expirationStatus;
            this.ExpirationDate = expirationDate;
        }

        public DateTime? WhenChanged { get; }

        public DirectoryPasswordExpirationStatus ExpirationStatus { get; }

        public DateTime? ExpirationDate { get; }
    }
}
