using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The members of AdsPath that take or give a Sid or a WellKnownGuid.
    /// </summary>
    public sealed partial class AdsPath
    {
        /// <summary>
        /// A path that binds to an object by its SID, with no server.
        /// </summary>
        public AdsPath(string @namespace, Sid objectSid)
            : this(@namespace, null, objectSid)
        {
        }

        public AdsPath(string @namespace, string server, Sid objectSid)
            : this(@namespace, server, FormatSid(objectSid))
        {
        }

        /// <summary>
        /// A path that binds to a well-known object of a container: "&lt;WKGUID=guid,dn&gt;".
        /// </summary>
        public AdsPath(string @namespace, string server, WellKnownGuid wellKnownGuid)
            : this(@namespace, server, wellKnownGuid?.ToString())
        {
        }

        /// <summary>
        /// The SID of a "&lt;SID=...&gt;" path (hex digits of the binary SID, or the S-1-... form).
        /// </summary>
        /// <exception cref="InvalidOperationException">The path does not bind by SID.</exception>
        public Sid Sid
        {
            get
            {
                if (this.pathType != AdsPathType.Sid)
                    throw new InvalidOperationException("The path does not bind by SID.");

                string value = this.path.Substring(sidPrefix.Length, this.path.Length - sidPrefix.Length - 1);
                if (value.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                    return new Sid(value);

                return new Sid(FromHex(value), 0);
            }
        }

        /// <summary>
        /// The SID form of a path: "&lt;SID=hex&gt;", the hex digits of the binary SID.
        /// </summary>
        public static string FormatSid(Sid sid)
        {
            if (sid == null)
                throw new ArgumentNullException(nameof(sid));

            return sidPrefix + ToHex(sid.GetBinaryForm()) + ">";
        }
    }
}
