/*
 * Extends an NTDS directory identifier with authentication options, so that the same directory
 * reached with different options gives identifiers that differ in ToString, Equals and
 * GetHashCode. Equality requires base equality, the same subtype and equal options.
 */
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Ldap
{
    internal class PoolNtdsDirectoryIdentifier : NtdsDirectoryIdentifier
    {
        private readonly ADS_AUTHENTICATION_ENUM authOptions;

        public PoolNtdsDirectoryIdentifier(NtdsDirectoryIdentifier directoryId, ADS_AUTHENTICATION_ENUM authOptions)
            : base(directoryId)
        {
            this.authOptions = authOptions;
        }

        public ADS_AUTHENTICATION_ENUM AuthOptions
        {
            get { return authOptions; }
        }

        public override string ToString()
        {
            return base.ToString() + "|" + AuthOptions;
        }

        public override bool Equals(object? obj)
        {
            if (obj == this)
            {
                return true;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            if (obj is not PoolNtdsDirectoryIdentifier target)
            {
                return false;
            }

            if (authOptions != target.AuthOptions)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Multiplies the base hash by 397 and XORs it with the options hash, so identifiers
            // that are equal also have equal hash codes.
            return base.GetHashCode() * 397 ^ authOptions.GetHashCode();
        }
    }
}
