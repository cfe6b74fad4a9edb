using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The parent path and the well-known GUID of a path.
    /// </summary>
    public sealed partial class AdsPath
    {
        /// <summary>
        /// The path of the parent container on the same namespace and server, for a DN path;
        /// null for an empty DN and for the other kinds of paths.
        /// </summary>
        public AdsPath GetParent()
        {
            if (this.pathType != AdsPathType.DN || string.IsNullOrEmpty(this.path))
                return null;

            return new AdsPath(this.Namespace, this.Server, new DN(this.path).Parent.ToString());
        }

        /// <summary>
        /// The well-known GUID and container DN of a "&lt;WKGUID=guid,dn&gt;" path; null for the
        /// other kinds of paths.
        /// </summary>
        public WellKnownGuid WellKnownGuid
        {
            get { return this.pathType == AdsPathType.WellKnownGuid ? new WellKnownGuid(this.path) : null; }
        }
    }
}
