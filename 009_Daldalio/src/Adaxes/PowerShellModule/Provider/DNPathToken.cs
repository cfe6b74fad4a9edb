/*
 * Represents one path segment that holds a distinguished name and the naming context it sits
 * under. The parser uses it to merge consecutive DN segments and to walk upward through a path.
 * Equality and hashing go by the DN alone. The naming context decides where upward navigation
 * stops.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class DNPathToken : PathToken
    {
        private readonly DN dn;
        private readonly DN parentNamingContext;

        public DNPathToken(DN dn, DN parentNamingContext)
        {
            this.dn = dn;
            this.parentNamingContext = parentNamingContext;
        }

        public override string ToString()
        {
            return this.dn.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            DNPathToken token = obj as DNPathToken;
            if (token == null)
            {
                return false;
            }

            // The naming context is ignored, so two tokens with the same DN but different contexts
            // compare equal.
            return object.Equals(this.DN, token.DN);
        }

        public override int GetHashCode()
        {
            return 633980661 ^ (this.DN == null ? 0 : this.DN.GetHashCode());
        }

        public override bool Combine(PathToken anotherToken)
        {
            DNPathToken anotherDnToken = anotherToken as DNPathToken;

            if (anotherDnToken == null)
            {
                return false;
            }

            // Calls AddLeaf on this token's own DN rather than building a new token. A token of
            // any other kind is refused with false, so the caller keeps it as a separate segment.
            this.dn.AddLeaf(anotherDnToken.DN);
            return true;
        }

        public override string GetChildPartName()
        {
            // At the naming context itself the whole DN is the child name, so a context such as
            // DC=x,DC=y shows as that full string. Below the context, only the leaf RDN is used.
            return this.dn.Equals(this.parentNamingContext) ?
                this.dn.ToString() :
                this.dn.Leaf.ToString();
        }

        public override PathToken GetParentPart()
        {
            // Navigation stops at the naming context, so nothing above it is reachable as a
            // parent.
            if (this.dn.Equals(this.parentNamingContext))
            {
                return null;
            }

            DN parentDn = this.dn.Parent;

            // A parent with no RDNs left also ends upward navigation with null.
            return parentDn.Rdns.Count == 0 ? null : new DNPathToken(parentDn, this.parentNamingContext);
        }

        public DN DN
        {
            get { return this.dn; }
        }
    }
}
