namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The AdsPath constructor that takes a WellKnownGuid.
    /// </summary>
    public sealed partial class AdsPath
    {
        /// <summary>
        /// A path that binds to a well-known object of a container: "&lt;WKGUID=guid,dn&gt;".
        /// </summary>
        public AdsPath(string @namespace, string server, WellKnownGuid wellKnownGuid)
            : this(@namespace, server, wellKnownGuid?.ToString())
        {
        }
    }
}
