using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the Adaxes provider root path token.
    /// </summary>
    internal class RootPathToken : PathToken
    {
        /// <summary>
        /// A root token stands for only the drive root, either "Adaxes:" or "Adaxes_AD:", and
        /// carries no other data.
        /// </summary>
        private readonly ProviderRoot root;

        /// <summary>
        /// Initializes a new instance of the <see cref="RootPathToken"/> class.
        /// </summary>
        /// <param name="root">The provider root.</param>
        public RootPathToken(ProviderRoot root)
        {
            this.root = root;
        }

        /// <summary>
        /// Gets the string representation of the provider root path token.
        /// </summary>
        /// <returns>
        /// The string representation of the provider root path token.
        /// </returns>
        public override string ToString()
        {
            if (root == ProviderRoot.Adaxes)
            {
                return ProviderPathParser.AdaxesRoot;
            }
            return ProviderPathParser.ActiveDirectoryRoot;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this <see cref="RootPathToken"/>
        /// instance.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>
        /// <c>true</c> if objects are equal; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            RootPathToken other = obj as RootPathToken;
            if (other == null)
            {
                return false;
            }

            return Root == other.Root;
        }

        /// <summary>
        /// Returns a hash code of the <see cref="RootPathToken"/> instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // The seed keeps a root token's hash apart from the bare hash of its enum value.
            return 0x3438D4AF ^ Root.GetHashCode();
        }

        /// <summary>
        /// Combines two path tokens if possible.
        /// </summary>
        /// <param name="anotherToken">The path token to combine with this path token.</param>
        /// <returns>
        /// <c>true</c> if the tokens were combined successfully; <c>false</c> otherwise.
        /// </returns>
        public override bool Combine(PathToken anotherToken)
        {
            // A root can never take a following segment into itself, so MakePath always adds what
            // follows it as a separate token.
            return false;
        }

        /// <summary>
        /// Gets the name of the child object.
        /// </summary>
        /// <returns>
        /// The name of the child object.
        /// </returns>
        public override string GetChildPartName()
        {
            // The name of a root token is the root string itself, including the colon.
            return ToString();
        }

        /// <summary>
        /// Gets the parent path token.
        /// </summary>
        /// <returns>
        /// The parent path token.
        /// </returns>
        public override PathToken GetParentPart()
        {
            // The root has no parent, so MakeParentPath removes the root token whole.
            return null;
        }

        /// <summary>
        /// Gets the Adaxes provider root.
        /// </summary>
        /// <value>
        /// The Adaxes provider root.
        /// </value>
        public ProviderRoot Root
        {
            get { return this.root; }
        }
    }
}
