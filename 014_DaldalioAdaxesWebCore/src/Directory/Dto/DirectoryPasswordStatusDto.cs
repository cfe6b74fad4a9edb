/*
 * Immutable value describing a password's last change time, expiration status and expiration date,
 * with equality over all three fields.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public sealed class DirectoryPasswordStatusDto
    {
        private DateTime? whenChanged;
        private readonly DirectoryPasswordExpirationStatus expirationStatus;

        private DateTime? expirationDate;

        public DirectoryPasswordStatusDto(
            DateTime? whenChanged,
            DirectoryPasswordExpirationStatus expirationStatus,
            DateTime? expirationDate)
        {
            this.whenChanged = whenChanged;
            this.expirationStatus = expirationStatus;
            this.expirationDate = expirationDate;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var status = obj as DirectoryPasswordStatusDto;
            if (status == null)
            {
                return false;
            }

            // The enum is compared with ==, while the nullable dates use Equals, so two null dates
            // count as equal.
            return this.whenChanged.Equals(status.whenChanged) &&
                this.expirationStatus == status.expirationStatus &&
                this.expirationDate.Equals(status.expirationDate);
        }

        public override int GetHashCode()
        {
            // The enum enters through its integer value. When both dates are null their hashes are
            // 0, so the result reduces to (0 * 397 ^ s) * 397 ^ 0 = s * 397.
            return
                ((this.whenChanged.GetHashCode() * 397) ^
                 (int)this.expirationStatus) * 397 ^
                 this.expirationDate.GetHashCode();
        }

        public DateTime? WhenChanged => this.whenChanged;

        public DirectoryPasswordExpirationStatus ExpirationStatus => this.expirationStatus;

        public DateTime? ExpirationDate => this.expirationDate;
    }
}
