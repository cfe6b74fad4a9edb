namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The path of a child object, built from the relative name of the child and the DN of this path.
    /// </summary>
    public sealed partial class AdsPath
    {
        /// <summary>
        /// A DN path on the same namespace and server: "rdn,DN", or the RDN alone under a root.
        /// </summary>
        public AdsPath CreateChildPath(string rdn)
        {
            string parentDN = this.DN;
            string childDN = string.IsNullOrEmpty(parentDN) ? rdn : rdn + "," + parentDN;
            return new AdsPath(this.Namespace, this.Server, childDN);
        }
    }
}
