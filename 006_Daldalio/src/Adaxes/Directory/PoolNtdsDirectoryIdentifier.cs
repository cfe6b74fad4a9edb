/*
 * Extends an NTDS directory identifier with ADSI authentication options. Equals treats two
 * identifiers for the same target but with different options as different. QueryForConnection
 * reads AuthOptions from a pooled connection's Directory through this type.
 */
using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory
{
    internal class PoolNtdsDirectoryIdentifier : NtdsDirectoryIdentifier
    {
        private readonly ADS_AUTHENTICATION_ENUM authOptions;

        public PoolNtdsDirectoryIdentifier(NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions) :
            base((LdapDirectoryIdentifier)directoryId)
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

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            // Base equality is checked first. A plain NtdsDirectoryIdentifier that matches on the
            // base still fails the type check below, so it never equals a pool identifier.
            if (!base.Equals(obj))
                return false;

            PoolNtdsDirectoryIdentifier other = obj as PoolNtdsDirectoryIdentifier;
            if (other == null)
            {
                return false;
            }

            if (authOptions != other.AuthOptions)
                return false;

            return true;
        }
    }
}
