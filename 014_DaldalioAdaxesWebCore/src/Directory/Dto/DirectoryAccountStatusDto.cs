/*
 * Immutable value describing a directory account's disabled state, locked state and expiration
 * date. Equality covers all three fields, so two instances describing the same state compare
 * equal.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public sealed class DirectoryAccountStatusDto
    {
        private readonly bool isDisabled;
        private readonly bool isLocked;

        private DateTime? expirationDate;

        public DirectoryAccountStatusDto(
            bool isDisabled,
            bool isLocked,
            DateTime? expirationDate)
        {
            this.isDisabled = isDisabled;
            this.isLocked = isLocked;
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
            var status = obj as DirectoryAccountStatusDto;
            if (status == null)
            {
                return false;
            }

            // Nullable equality treats two missing expiration dates as equal, and a missing date
            // as unequal to any set date.
            return this.isDisabled.Equals(status.isDisabled) &&
                this.isLocked.Equals(status.isLocked) &&
                this.expirationDate.Equals(status.expirationDate);
        }

        public override int GetHashCode()
        {
            // Combines the three field hashes by multiplying by 397 and XORing; equal instances
            // always hash alike because Equals compares the same fields.
            return
                ((this.isDisabled.GetHashCode() * 397) ^
                 this.isLocked.GetHashCode()) * 397 ^
                 this.expirationDate.GetHashCode();
        }

        public bool IsDisabled => this.isDisabled;

        public bool IsLocked => this.isLocked;

        public DateTime? ExpirationDate => this.expirationDate;
    }
}
