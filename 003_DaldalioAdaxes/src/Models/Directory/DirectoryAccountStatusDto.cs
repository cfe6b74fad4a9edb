using System;

namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// Account status: disabled, locked out and the expiration date.
    /// </summary>
    public sealed class DirectoryAccountStatusDto
    {
        public DirectoryAccountStatusDto(bool isDisabled, bool isLocked, DateTime? expirationDate)
        {
            this.IsDisabled = isDisabled;
            this.IsLocked = isLocked;
            this.ExpirationDate = expirationDate;
        }

        public bool IsDisabled { get; }

        public bool IsLocked { get; }

        public DateTime? ExpirationDate { get; }
    }
}
