/*
 * Holds one tenant domain as an immutable value whose equality covers all four fields, so domains
 * can be compared, deduplicated or used as dictionary keys.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal class M365Domain
    {
        public M365Domain(string name, bool isDefault, M365DomainStatus status, bool isInitial)
        {
            this.name = name;
            this.isDefault = isDefault;
            this.status = status;
            this.isInitial = isInitial;
        }

        /// <summary>
        /// Null and objects of other types are unequal, and the same instance is equal without
        /// comparing any fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }

            var other = obj as M365Domain;
            if (other == null)
            {
                return false;
            }

            // Names compare case-insensitively, and GetHashCode hashes the name case-insensitively,
            // so two equal domains whose names differ only in case get the same hash code.
            return string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase) &&
                   isDefault == other.isDefault &&
                   status == other.status &&
                   isInitial == other.isInitial;
        }

        /// <summary>
        /// Combines the fields with the usual multiply-by-397-and-XOR pattern, and unchecked lets
        /// the multiplication wrap on overflow instead of throwing in a checked build. A null name
        /// contributes 0, and status adds its underlying enum value.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = name != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(name) : 0;
                hashCode = (hashCode * 397) ^ isDefault.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)status;
                hashCode = (hashCode * 397) ^ isInitial.GetHashCode();
                return hashCode;
            }
        }

        public string Name
        {
            get { return name; }
        }

        public bool IsDefault
        {
            get { return isDefault; }
        }

        public M365DomainStatus Status
        {
            get { return status; }
        }

        public bool IsInitial
        {
            get { return isInitial; }
        }

        /// <summary>
        /// These fields are set only by the constructor, which keeps the hash code stable while a
        /// domain sits in a hash set or dictionary.
        /// </summary>
        private readonly string name;
        private readonly bool isDefault;
        private readonly M365DomainStatus status;
        private readonly bool isInitial;
    }
}
