/*
 * Represents a well-known GUID reference as a DN-with-binary value whose 16-byte payload is the
 * GUID. It reads and writes the "<WKGUID=guid,dn>" text form. Equality, hashing and ordering all
 * defer to the base class.
 */
using System;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
    [Serializable]
    public class WellKnownGuid : DNWithBinary, IComparable<WellKnownGuid>
    {
        /// <summary>
        /// Starts with an empty DN and 16 zero bytes, which Parse then replaces.
        /// </summary>
        public WellKnownGuid(string wkguid)
            : base(string.Empty, new byte[16])
        {
            Parse(wkguid);
        }

        public WellKnownGuid(string guid, string dn)
            : base(dn, new Guid(guid).ToByteArray())
        {
        }
        public WellKnownGuid(Guid guid, string dn)
            : base(dn, guid.ToByteArray())
        {
        }

        public WellKnownGuid(WellKnownGuid other)
            : base(other)
        {
        }

        /// <summary>
        /// Builds a new Guid from the stored bytes on each call.
        /// </summary>
        public Guid Guid => new Guid(Data);

        public override string ToString()
        {
            // Format "N" writes the GUID as 32 hex digits without hyphens.
            return "<WKGUID=" + Guid.ToString("N") + "," + DN + ">";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is WellKnownGuid other && base.Equals(other);
        }

        private void Parse(string wkguid)
        {
            if (wkguid == null)
                throw new ArgumentNullException(nameof(wkguid));

            // An empty string fails the prefix check first, so the last-character index is never
            // read on it.
            if (!wkguid.StartsWith("<WKGUID=", StringComparison.Ordinal) || wkguid[wkguid.Length - 1] != '>')
                throw new FormatException(Strings.ErrorWkguidStringIsInvalid);

            Guid guid;
            string dn;
            try
            {
                // The GUID text runs up to the first comma after the prefix, and the DN is
                // everything after that comma except the final '>', so a DN containing commas such
                // as "DC=a,DC=b" stays whole. A missing comma gives -1 and makes Substring throw,
                // which is reported as FormatException.
                int end1 = wkguid.IndexOf(',', "<WKGUID=".Length + 1);
                var strGuid = wkguid.Substring("<WKGUID=".Length, end1 - "<WKGUID=".Length);
                dn = wkguid.Substring(end1 + 1, wkguid.Length - end1 - 2);
                guid = new Guid(strGuid);
            }
            catch (ArgumentException e) { throw new FormatException(Strings.ErrorWkguidStringIsInvalid, e); }
            catch (FormatException e) { throw new FormatException(Strings.ErrorWkguidStringIsInvalid, e); }
            catch (OverflowException e) { throw new FormatException(Strings.ErrorWkguidStringIsInvalid, e); }

            DN = dn;
            Data = guid.ToByteArray();
        }

        public int CompareTo(WellKnownGuid other)
        {
            return base.CompareTo(other);
        }
    }
}
