using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// An ADsPath of the provider, taken apart: "Adaxes:" (the namespace root),
    /// "Adaxes://server" (a server root), or "Adaxes://[server/]path", where the path is a DN,
    /// "RootDSE", a schema path ("user,schema"), "&lt;GUID=hex&gt;", "&lt;SID=hex&gt;" or
    /// "&lt;WKGUID=guid,dn&gt;". The server part may be left out. A '/' inside a DN is written
    /// as "\/" in the path string; the DN property holds it without the backslash.
    /// </summary>
    [Serializable]
    public sealed partial class AdsPath : IEquatable<AdsPath>
    {
        #region Constants

        /// <summary>
        /// The namespace (moniker) of the provider, used when none is given.
        /// </summary>
        public const string DefaultNamespace = "Adaxes";

        private const string rootDse = "RootDSE";
        private const string schemaSuffix = ",schema";
        private const string guidPrefix = "<GUID=";
        private const string sidPrefix = "<SID=";
        private const string wellKnownGuidPrefix = "<WKGUID=";

        #endregion

        #region Constructors

        /// <summary>
        /// Parses an ADsPath string.
        /// </summary>
        /// <exception cref="ArgumentNullException">adsPath is null.</exception>
        /// <exception cref="ArgumentException">adsPath is not an ADsPath.</exception>
        public AdsPath(string adsPath)
        {
            if (adsPath == null)
                throw new ArgumentNullException(nameof(adsPath));

            if (!TryParseCore(adsPath, out this.ns, out this.server, out this.path))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid ADsPath.", adsPath), nameof(adsPath));

            this.pathType = GetPathType(this.server, this.path);
        }

        /// <summary>
        /// A path of the default namespace on the given server (null for none).
        /// </summary>
        public AdsPath(string server, string path)
            : this(DefaultNamespace, server, path)
        {
        }

        public AdsPath(string @namespace, string server, string path)
        {
            this.ns = NormalizeNamespace(@namespace);
            this.server = string.IsNullOrEmpty(server) ? null : server;
            this.path = path ?? string.Empty;
            this.pathType = GetPathType(this.server, this.path);
        }

        /// <summary>
        /// A path that binds to an object by its GUID, with no server.
        /// </summary>
        public AdsPath(Guid guid)
            : this(DefaultNamespace, null, guid)
        {
        }

        public AdsPath(string server, Guid guid)
            : this(DefaultNamespace, server, guid)
        {
        }

        public AdsPath(string @namespace, string server, Guid guid)
            : this(@namespace, server, FormatGuid(guid))
        {
        }

        /// <summary>
        /// A path that binds to an object by its SID; the server may be left out.
        /// </summary>
        public AdsPath(string @namespace, string server = null, Sid objectSid = null)
            : this(@namespace, server, FormatSid(objectSid))
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The namespace without the colon, for example "Adaxes".
        /// </summary>
        public string Namespace
        {
            get { return this.ns; }
        }

        /// <summary>
        /// The server (host name, domain name, or host:port), or null when the path names none.
        /// </summary>
        public string Server
        {
            get { return this.server; }
        }

        /// <summary>
        /// The part after the server: a DN, "RootDSE", a schema path or a "&lt;...&gt;" form;
        /// empty for the namespace and server roots.
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }

        public AdsPathType PathType
        {
            get { return this.pathType; }
        }

        /// <summary>
        /// The distinguished name for a DN path, the container DN of a well-known GUID path; empty
        /// for the namespace and server roots; null for the other kinds of paths.
        /// </summary>
        public string DN
        {
            get
            {
                switch (this.pathType)
                {
                    case AdsPathType.DN:
                        return this.path;
                    case AdsPathType.WellKnownGuid:
                        return GetWellKnownGuidPart(1);
                    case AdsPathType.NamespaceRoot:
                    case AdsPathType.ServerRoot:
                        return string.Empty;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The GUID of a "&lt;GUID=...&gt;" or "&lt;WKGUID=guid,dn&gt;" path; Guid.Empty for
        /// the other kinds of paths.
        /// </summary>
        /// <exception cref="FormatException">The GUID in the path is not valid.</exception>
        public Guid Guid
        {
            get
            {
                switch (this.pathType)
                {
                    case AdsPathType.Guid:
                        return ParseGuid(this.path.Substring(guidPrefix.Length, this.path.Length - guidPrefix.Length - 1));
                    case AdsPathType.WellKnownGuid:
                        return ParseGuid(GetWellKnownGuidPart(0));
                    default:
                        return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// The SID of a "&lt;SID=...&gt;" path (hex digits of the binary SID, or the S-1-... form);
        /// null for the other kinds of paths.
        /// </summary>
        public Sid Sid
        {
            get
            {
                if (this.pathType != AdsPathType.Sid)
                    return null;

                string value = this.path.Substring(sidPrefix.Length, this.path.Length - sidPrefix.Length - 1);
                if (value.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                    return new Sid(value);

                return new Sid(FromHex(value), 0);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Parses an ADsPath string; false when it is not one.
        /// </summary>
        public static bool TryParse(string adsPath, out AdsPath result)
        {
            result = null;
            if (adsPath == null)
                return false;

            if (!TryParseCore(adsPath, out string ns, out string server, out string path))
                return false;

            result = new AdsPath(ns, server, path);
            return true;
        }

        /// <summary>
        /// The GUID form of a path: "&lt;GUID=hex&gt;", the hex digits of the GUID's bytes in
        /// the order Guid.ToByteArray gives them (the octet string form the directory uses).
        /// </summary>
        public static string FormatGuid(Guid guid)
        {
            return guidPrefix + ToHex(guid.ToByteArray()) + ">";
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

        /// <summary>
        /// Removes the backslashes that escape '/' in an ADsPath, giving the plain DN or RDN.
        /// </summary>
        public static string RemoveBackslashesInDN(string dn)
        {
            if (string.IsNullOrEmpty(dn))
                return dn;

            return dn.Replace(@"\/", "/");
        }

        public override string ToString()
        {
            var builder = new StringBuilder(this.ns.Length + 3 + (this.server?.Length ?? 0) + this.path.Length + 1);
            builder.Append(this.ns).Append(':');
            if (this.server == null && this.path.Length == 0)
                return builder.ToString();

            builder.Append("//");
            if (this.server != null)
            {
                builder.Append(this.server);
                if (this.path.Length != 0)
                    builder.Append('/');
            }

            builder.Append(this.pathType == AdsPathType.DN ? EscapeSlashes(this.path) : this.path);
            return builder.ToString();
        }

        /// <summary>
        /// Namespace, server and path are compared ignoring case, as the directory does.
        /// </summary>
        public bool Equals(AdsPath other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return StringComparer.OrdinalIgnoreCase.Equals(this.ns, other.ns)
                && StringComparer.OrdinalIgnoreCase.Equals(this.server ?? string.Empty, other.server ?? string.Empty)
                && StringComparer.OrdinalIgnoreCase.Equals(this.path, other.path);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AdsPath);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = StringComparer.OrdinalIgnoreCase.GetHashCode(this.ns);
                hash = hash * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(this.server ?? string.Empty);
                return hash * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(this.path);
            }
        }

        #endregion

        #region Private methods

        private static string NormalizeNamespace(string ns)
        {
            // Both "Adaxes" and the moniker form "Adaxes:" are accepted.
            if (string.IsNullOrEmpty(ns))
                return DefaultNamespace;

            return ns.EndsWith(":", StringComparison.Ordinal) ? ns.Substring(0, ns.Length - 1) : ns;
        }

        /// <summary>
        /// Splits "ns:", "ns://server", "ns://path" and "ns://server/path". After "//" the text up
        /// to the first '/' not escaped by a backslash is the server, unless it is itself a path
        /// (a DN, RootDSE, a schema path or a "&lt;...&gt;" form) and no '/' follows.
        /// </summary>
        private static bool TryParseCore(string adsPath, out string ns, out string server, out string path)
        {
            ns = null;
            server = null;
            path = string.Empty;

            int colon = adsPath.IndexOf(':');
            if (colon <= 0)
                return false;

            ns = adsPath.Substring(0, colon);
            if (ns.IndexOfAny(new[] { '/', '=', ',', '<' }) >= 0)
                return false;

            string rest = adsPath.Substring(colon + 1);
            if (rest.Length == 0)
                return true;

            if (!rest.StartsWith("//", StringComparison.Ordinal))
                return false;

            rest = rest.Substring(2);
            if (rest.Length == 0)
                return true;

            int slash = IndexOfUnescapedSlash(rest);
            if (slash < 0)
            {
                if (LooksLikePath(rest))
                    path = rest;
                else
                    server = rest;
            }
            else
            {
                server = rest.Substring(0, slash);
                path = rest.Substring(slash + 1);
                if (server.Length == 0)
                    return false;
            }

            // The '/' escapes belong to the ADsPath syntax only; the DN is kept without them.
            if (path.Length != 0 && GetPathType(server, path) == AdsPathType.DN)
                path = RemoveBackslashesInDN(path);

            return true;
        }

        private static int IndexOfUnescapedSlash(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\')
                {
                    i++;
                    continue;
                }
                if (s[i] == '/')
                    return i;
            }
            return -1;
        }

        private static bool LooksLikePath(string s)
        {
            return s.IndexOf('=') >= 0
                || s.StartsWith("<", StringComparison.Ordinal)
                || string.Equals(s, rootDse, StringComparison.OrdinalIgnoreCase)
                || IsSchemaPath(s);
        }

        private static bool IsSchemaPath(string path)
        {
            return string.Equals(path, "schema", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith(schemaSuffix, StringComparison.OrdinalIgnoreCase);
        }

        private static AdsPathType GetPathType(string server, string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.IsNullOrEmpty(server) ? AdsPathType.NamespaceRoot : AdsPathType.ServerRoot;
            if (string.Equals(path, rootDse, StringComparison.OrdinalIgnoreCase))
                return AdsPathType.RootDse;
            if (path.StartsWith(guidPrefix, StringComparison.OrdinalIgnoreCase) && path.EndsWith(">", StringComparison.Ordinal))
                return AdsPathType.Guid;
            if (path.StartsWith(sidPrefix, StringComparison.OrdinalIgnoreCase) && path.EndsWith(">", StringComparison.Ordinal))
                return AdsPathType.Sid;
            if (path.StartsWith(wellKnownGuidPrefix, StringComparison.OrdinalIgnoreCase) && path.EndsWith(">", StringComparison.Ordinal))
                return AdsPathType.WellKnownGuid;
            if (IsSchemaPath(path) || (server != null && string.Equals(server, "schema", StringComparison.OrdinalIgnoreCase)))
                return AdsPathType.Schema;
            return AdsPathType.DN;
        }

        private static string EscapeSlashes(string dn)
        {
            if (dn.IndexOf('/') < 0)
                return dn;

            var builder = new StringBuilder(dn.Length + 4);
            for (int i = 0; i < dn.Length; i++)
            {
                if (dn[i] == '\\' && i + 1 < dn.Length)
                {
                    // An existing escape is copied as it is.
                    builder.Append(dn[i]).Append(dn[i + 1]);
                    i++;
                    continue;
                }
                if (dn[i] == '/')
                    builder.Append('\\');
                builder.Append(dn[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Accepts the 32 hex digits of the GUID's bytes (the form FormatGuid writes) and the usual
        /// GUID string forms ("D", "B", ...).
        /// </summary>
        private static Guid ParseGuid(string s)
        {
            if (s.Length == 32 && IsHex(s))
                return new Guid(FromHex(s));

            return new Guid(s);
        }

        /// <summary>
        /// Part 0 (the GUID) or part 1 (the DN) of a "&lt;WKGUID=guid,dn&gt;" path.
        /// </summary>
        private string GetWellKnownGuidPart(int part)
        {
            string value = this.path.Substring(wellKnownGuidPrefix.Length, this.path.Length - wellKnownGuidPrefix.Length - 1);
            int comma = value.IndexOf(',');
            if (comma < 0)
                return part == 0 ? value : string.Empty;

            return part == 0 ? value.Substring(0, comma) : value.Substring(comma + 1);
        }

        private static bool IsHex(string s)
        {
            foreach (char c in s)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }
            return true;
        }

        private static string ToHex(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                builder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        private static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }

        #endregion

        #region Fields

        private readonly string ns;
        private readonly string server;
        private readonly string path;
        private readonly AdsPathType pathType;

        #endregion
    }
}
