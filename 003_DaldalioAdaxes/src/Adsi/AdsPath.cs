using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// An ADS path: <c>Namespace://[Server/]ObjectName</c>, where the object name is a DN,
    /// <c>&lt;GUID=...&gt;</c>, <c>&lt;WKGUID=...&gt;</c>, <c>&lt;SID=...&gt;</c>, <c>RootDSE</c> or <c>schema</c>.
    /// A slash in a DN is escaped with a backslash in the path.
    /// </summary>
    public class AdsPath
    {
        /// <summary>
        /// The namespace of paths built without one.
        /// </summary>
        public const string DefaultNamespace = "Adaxes";

        private const string separator = "://";
        private const string rootDse = "RootDSE";
        private const string schema = "schema";
        private const string guidPrefix = "<GUID=";
        private const string wellKnownGuidPrefix = "<WKGUID=";
        private const string sidPrefix = "<SID=";

        /// <summary>
        /// Parses an ADS path.
        /// </summary>
        /// <exception cref="ArgumentException">The path is not an ADS path.</exception>
        public AdsPath(string path)
        {
            if (!TryParseCore(path, this))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid ADS path.", path), nameof(path));
            }
        }

        /// <summary>
        /// A path to the object with the given DN (or RootDSE) on the given server (null for none).
        /// </summary>
        public AdsPath(string server, string dn)
            : this(DefaultNamespace, server, dn)
        {
        }

        /// <summary>
        /// A path to the object with the given DN (or RootDSE) in the given namespace on the given server.
        /// </summary>
        public AdsPath(string ns, string server, string dn)
        {
            this.Namespace = TrimNamespace(ns);
            this.Server = string.IsNullOrEmpty(server) ? null : server;
            SetObjectName(dn ?? string.Empty, false);
        }

        /// <summary>
        /// A path to the object with the given GUID.
        /// </summary>
        public AdsPath(Guid objectGuid)
            : this(DefaultNamespace, null, objectGuid)
        {
        }

        /// <summary>
        /// A path to the object with the given GUID in the given namespace on the given server.
        /// </summary>
        public AdsPath(string ns, string server, Guid objectGuid)
        {
            this.Namespace = TrimNamespace(ns);
            this.Server = string.IsNullOrEmpty(server) ? null : server;
            this.PathType = AdsPathType.Guid;
            this.Guid = objectGuid;
        }

        /// <summary>
        /// A path to the object with the given SID in the given namespace on the given server.
        /// </summary>
        public AdsPath(string ns, string server = null, Sid objectSid = null)
        {
            if (objectSid == null)
            {
                throw new ArgumentNullException(nameof(objectSid));
            }

            this.Namespace = TrimNamespace(ns);
            this.Server = string.IsNullOrEmpty(server) ? null : server;
            this.PathType = AdsPathType.Sid;
            this.Sid = objectSid;
        }

        private AdsPath()
        {
        }

        /// <summary>
        /// Gets the namespace (provider) name, without the colon.
        /// </summary>
        public string Namespace { get; private set; }

        /// <summary>
        /// Gets the server, or null.
        /// </summary>
        public string Server { get; private set; }

        /// <summary>
        /// Gets the kind of the object name.
        /// </summary>
        public AdsPathType PathType { get; private set; }

        /// <summary>
        /// Gets the DN of a <see cref="AdsPathType.DN"/> path, or the DN part of a well-known GUID path.
        /// </summary>
        public string DN { get; private set; }

        /// <summary>
        /// Gets the GUID of a <see cref="AdsPathType.Guid"/> or <see cref="AdsPathType.WellKnownGuid"/> path.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Gets the SID of a <see cref="AdsPathType.Sid"/> path.
        /// </summary>
        public Sid Sid { get; private set; }

        /// <summary>
        /// Parses an ADS path; false when the string is not one.
        /// </summary>
        public static bool TryParse(string path, out AdsPath adsPath)
        {
            var result = new AdsPath();
            if (TryParseCore(path, result))
            {
                adsPath = result;
                return true;
            }

            adsPath = null;
            return false;
        }

        /// <summary>
        /// The object name of a GUID path: <c>&lt;GUID=xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx&gt;</c>.
        /// </summary>
        public static string FormatGuid(Guid guid)
        {
            return guidPrefix + guid.ToString("D") + ">";
        }

        /// <summary>
        /// The object name of a SID path: <c>&lt;SID=S-1-...&gt;</c>.
        /// </summary>
        public static string FormatSid(Sid sid)
        {
            if (sid == null)
            {
                throw new ArgumentNullException(nameof(sid));
            }

            return sidPrefix + sid + ">";
        }

        /// <summary>
        /// Removes the backslashes that escape slashes of a DN in an ADS path.
        /// </summary>
        public static string RemoveBackslashesInDN(string dn)
        {
            return dn == null ? null : dn.Replace("\\/", "/");
        }

        /// <summary>
        /// Returns the path as a string.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(this.Namespace).Append(':');
            if (this.PathType == AdsPathType.NamespaceRoot)
            {
                return sb.ToString();
            }

            sb.Append("//");
            if (this.Server != null)
            {
                sb.Append(this.Server);
                if (this.PathType == AdsPathType.ServerRoot)
                {
                    return sb.ToString();
                }
                sb.Append('/');
            }

            switch (this.PathType)
            {
                case AdsPathType.RootDse:
                    sb.Append(rootDse);
                    break;
                case AdsPathType.Schema:
                    sb.Append(this.DN);
                    break;
                case AdsPathType.Guid:
                    sb.Append(FormatGuid(this.Guid));
                    break;
                case AdsPathType.WellKnownGuid:
                    sb.Append(wellKnownGuidPrefix).Append(this.Guid.ToString("N")).Append(',').Append(this.DN).Append('>');
                    break;
                case AdsPathType.Sid:
                    sb.Append(FormatSid(this.Sid));
                    break;
                default:
                    sb.Append(this.DN.Replace("/", "\\/"));
                    break;
            }

            return sb.ToString();
        }

        private static string TrimNamespace(string ns)
        {
            if (string.IsNullOrEmpty(ns))
            {
                return DefaultNamespace;
            }

            return ns.EndsWith(":", StringComparison.Ordinal) ? ns.Substring(0, ns.Length - 1) : ns;
        }

        private static bool TryParseCore(string path, AdsPath result)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            int colon = path.IndexOf(':');
            if (colon <= 0)
            {
                return false;
            }

            result.Namespace = path.Substring(0, colon);
            if (colon == path.Length - 1)
            {
                result.PathType = AdsPathType.NamespaceRoot;
                return true;
            }

            if (string.CompareOrdinal(path, colon, separator, 0, separator.Length) != 0)
            {
                return false;
            }

            string rest = path.Substring(colon + separator.Length);
            if (rest.Length == 0)
            {
                return false;
            }

            // The server is the part before the first slash that is not escaped, unless that part
            // is itself an object name.
            int slash = FindUnescapedSlash(rest);
            string first = slash < 0 ? rest : rest.Substring(0, slash);
            bool firstIsObjectName = first.StartsWith("<", StringComparison.Ordinal)
                || first.IndexOf('=') >= 0
                || string.Equals(first, rootDse, StringComparison.OrdinalIgnoreCase);
            if (firstIsObjectName)
            {
                return result.SetObjectName(rest, true);
            }

            result.Server = first;
            if (slash < 0 || slash == rest.Length - 1)
            {
                result.PathType = AdsPathType.ServerRoot;
                return true;
            }

            return result.SetObjectName(rest.Substring(slash + 1), true);
        }

        private static int FindUnescapedSlash(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\')
                {
                    i++;
                }
                else if (s[i] == '/')
                {
                    return i;
                }
            }

            return -1;
        }

        private bool SetObjectName(string name, bool escaped)
        {
            if (string.Equals(name, rootDse, StringComparison.OrdinalIgnoreCase))
            {
                this.PathType = AdsPathType.RootDse;
                return true;
            }

            if (name.StartsWith(schema, StringComparison.OrdinalIgnoreCase)
                && (name.Length == schema.Length || name[schema.Length] == '/'))
            {
                this.PathType = AdsPathType.Schema;
                this.DN = name;
                return true;
            }

            if (name.StartsWith(guidPrefix, StringComparison.OrdinalIgnoreCase) && name.EndsWith(">", StringComparison.Ordinal))
            {
                string value = name.Substring(guidPrefix.Length, name.Length - guidPrefix.Length - 1);
                if (!Guid.TryParse(value, out Guid guid))
                {
                    return false;
                }

                this.PathType = AdsPathType.Guid;
                this.Guid = guid;
                return true;
            }

            if (name.StartsWith(wellKnownGuidPrefix, StringComparison.OrdinalIgnoreCase) && name.EndsWith(">", StringComparison.Ordinal))
            {
                string value = name.Substring(wellKnownGuidPrefix.Length, name.Length - wellKnownGuidPrefix.Length - 1);
                int comma = value.IndexOf(',');
                if (comma < 0 || !Guid.TryParse(value.Substring(0, comma), out Guid guid))
                {
                    return false;
                }

                this.PathType = AdsPathType.WellKnownGuid;
                this.Guid = guid;
                this.DN = value.Substring(comma + 1);
                return true;
            }

            if (name.StartsWith(sidPrefix, StringComparison.OrdinalIgnoreCase) && name.EndsWith(">", StringComparison.Ordinal))
            {
                string value = name.Substring(sidPrefix.Length, name.Length - sidPrefix.Length - 1);
                try
                {
                    this.Sid = new Sid(value);
                }
                catch (ArgumentException)
                {
                    return false;
                }

                this.PathType = AdsPathType.Sid;
                return true;
            }

            this.PathType = AdsPathType.DN;
            this.DN = escaped ? RemoveBackslashesInDN(name) : name;
            return true;
        }
    }
}
