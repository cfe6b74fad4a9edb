/*
 * Holds a parsed provider path as ordered tokens and reads its parts back by position. The text
 * form joins the tokens with '/', equality compares tokens pairwise in order, and the hash
 * combines the tokens' hashes. DeterminePathParts reads the positions after the root token
 * differently for the two roots. Join rebuilds the object path from the remaining tokens.
 */
using System.Collections.ObjectModel;
using System.Text;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Ordered path segments. The first segment decides whether the path is a Lorverio path or a
    /// plain directory path.
    /// </summary>
    internal class PathTokenCollection : Collection<PathToken>
    {
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (PathToken token in this)
            {
                sb.Append(token);
                sb.Append('/');
            }

            // Drops the trailing '/'; an empty collection gives an empty string.
            return sb.Length == 0 ? string.Empty : sb.ToString(0, sb.Length - 1);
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

            PathTokenCollection tokens = obj as PathTokenCollection;
            if (tokens == null)
            {
                return false;
            }

            if (this.Count != tokens.Count)
            {
                return false;
            }

            // Order matters: [a, b] and [b, a] are unequal.
            for (int i = 0; i < this.Count; i++)
            {
                if (!object.Equals(this[i], tokens[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so [a, b] and [b, a] share a hash while comparing unequal. Null
            // tokens are skipped.
            int hash = -1002947897;

            foreach (PathToken token in this)
            {
                if (token != null)
                {
                    hash = hash ^ token.GetHashCode();
                }
            }

            return hash;
        }

        /// <summary>
        /// Returns false unless the first token is a root token. Example for a Lorverio path:
        /// [root, svc, srv, a, b] gives service "svc", server "srv" and object path "a/b".
        /// </summary>
        public bool DeterminePathParts(out ProviderRoot root, out string adaxesService, out string server,
            out string objectPath)
        {
            // The out values are set first, so they are defined on every return path. The root
            // reads ActiveDirectory even when the result is false.
            root = ProviderRoot.ActiveDirectory;
            adaxesService = null;
            server = null;
            objectPath = null;

            if (this.Count == 0)
            {
                return false;
            }

            RootPathToken rootToken = this[0] as RootPathToken;
            if (rootToken == null)
            {
               return false;
            }

            // Under the service root, index 1 is the service, index 2 the server, and index 3
            // onward the object path. Missing positions stay null, so [root, svc] gives a service
            // only.
            if (rootToken.Root == ProviderRoot.Adaxes)
            {
                root = ProviderRoot.Adaxes;
                if (this.Count > 1)
                {
                    adaxesService = this[1].ToString();

                    if (this.Count > 2)
                    {
                        server = this[2].ToString();
                    }

                    if (this.Count > 3)
                    {
                        objectPath = this.Join(3, this.Count);
                    }
                }

                return true;
            }

            // Under the directory root there is no service: [root, srv, a, b] gives server "srv"
            // and object path "a/b".
            root = ProviderRoot.ActiveDirectory;
            {
                if (this.Count > 1)
                {
                    server = this[1].ToString();

                    if (this.Count > 2)
                    {
                        objectPath = this.Join(2, this.Count);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Joins the tokens from startIndex up to, but not including, lastIndex with '/'. Each
        /// token's ToString supplies its text, so a DN token contributes its full DN.
        /// </summary>
        private string Join(int startIndex, int lastIndex)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = startIndex; i < lastIndex; i++)
            {
                sb.Append(this[i]);
                sb.Append('/');
            }

            return sb.Length == 0 ? string.Empty : sb.ToString(0, sb.Length - 1);
        }
    }
}
