using System;
using System.Text;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the interface of a provider path parser.
    /// </summary>
    internal abstract class ProviderPathParser
    {
        /// <summary>
        /// The Adaxes provider root.
        /// </summary>
        public const string AdaxesRoot = "Adaxes:";

        /// <summary>
        /// The Adaxes AD provider root.
        /// </summary>
        public const string ActiveDirectoryRoot = "Adaxes_AD:";

        /// <summary>
        /// The object path separator.
        /// </summary>
        public const char Separator = '/';

        /// <summary>
        /// The alternative object path separator.
        /// </summary>
        public const char AltSeparator = '\\';

        /// <summary>
        /// The parent object name.
        /// </summary>
        public const string ParentObjectName = "..";

        /// <summary>
        /// The current object name.
        /// </summary>
        public const string CurrentObjectName = ".";

        /// <summary>
        /// Contains object path separators.
        /// </summary>
        protected static readonly char[] Separators = new char[] { Separator, AltSeparator };

        /// <summary>
        /// This is taken from the settings once; the settings constructor rejects a null drive, so
        /// members that read DriveInfo can rely on it being set.
        /// </summary>
        private readonly IAdmDriveInfo driveInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderPathParser"/> class using the
        /// specified settings.
        /// </summary>
        /// <param name="settings">The provider path parser settings.</param>
        protected ProviderPathParser(ProviderPathParserSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.driveInfo = settings.DriveInfo;
        }

        /// <summary>
        /// Gets the drive information.
        /// </summary>
        /// <value>
        /// The drive information.
        /// </value>
        protected IAdmDriveInfo DriveInfo
        {
            get { return this.driveInfo; }
        }

        /// <summary>
        /// Creates the provider path parser using the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>A <see cref="ProviderPathParser"/> object.</returns>
        public static ProviderPathParser CreateParser(ProviderPathParserSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Any format other than X500 falls through to the canonical parser.
            if (settings.Format == PathFormat.X500)
            {
                return new DNProviderPathParser(settings);
            }
            return new CanonicalProviderPathParser(settings);
        }

        /// <summary>
        /// Gets the name of the Adaxes item at the specified provider path.
        /// </summary>
        /// <param name="path">The provider path.</param>
        /// <returns>
        /// The item name.
        /// </returns>
        public virtual string GetChildName(string path)
        {
            // An empty or root-less path can tokenize to nothing, which gives an empty name rather
            // than an exception.
            PathTokenCollection pathTokens = TokenizeString(path);
            if (pathTokens.Count == 0)
            {
                return string.Empty;
            }
            // Only the last token is asked for its name, because a single token such as a DN can
            // itself hold several levels.
            return pathTokens[pathTokens.Count - 1].GetChildPartName();
        }

        /// <summary>
        /// Gets the Adaxes item parent provider path.
        /// </summary>
        /// <param name="path">The item provider path.</param>
        /// <param name="root">The returned path must start with this path.</param>
        /// <returns>
        /// The parent item provider path or <see cref="String.Empty"/> if the item path is
        /// equal to the root path.
        /// </returns>
        public virtual string GetParentPath(string path, string root)
        {
            if (root == null)
            {
                // A null root means the drive root; an empty string is kept and so compares as a
                // different root.
                root = DriveInfo.Root;
            }

            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            bool isPathRelative = false;
            if (!IsAbsolutePath(path))
            {
                // A relative path is resolved against the root first so its parent can be found.
                // The result is then turned back into a path relative to that root.
                path = MakePath(root, path);
                isPathRelative = true;
            }

            PathTokenCollection pathTokens = TokenizeString(path);
            PathTokenCollection rootTokens = TokenizeString(root);
            // At the root itself there is no parent, and the empty string tells the caller so.
            if (pathTokens.Equals(rootTokens))
            {
                return string.Empty;
            }

            MakeParentPath(pathTokens);

            string parentPath;
            if (isPathRelative)
            {
                parentPath = NormalizeRelativePath(pathTokens, rootTokens);
            }
            else
            {
                parentPath = pathTokens.ToString();
            }
            return parentPath;
        }

        /// <summary>
        /// Combines an Adaxes item provider path and a child item provider path.
        /// </summary>
        /// <param name="parent">The Adaxes item provider path.</param>
        /// <param name="child">The child item provider path.</param>
        /// <returns>
        /// The combined provider path.
        /// </returns>
        public virtual string MakePath(string parent, string child)
        {
            if (string.IsNullOrEmpty(parent))
            {
                return child;
            }
            if (string.IsNullOrEmpty(child))
            {
                return parent;
            }

            // "." combined with "." yields an empty path, not ".".
            if (StringComparer.Ordinal.Equals(parent, CurrentObjectName) &&
                StringComparer.Ordinal.Equals(child, CurrentObjectName))
            {
                return string.Empty;
            }

            if (StringComparer.Ordinal.Equals(parent, CurrentObjectName))
            {
                return child;
            }

            if (StringComparer.Ordinal.Equals(child, CurrentObjectName))
            {
                return parent;
            }

            if (StringComparer.Ordinal.Equals(parent, ParentObjectName) &&
                StringComparer.Ordinal.Equals(child, ParentObjectName))
            {
                // ".." with ".." is kept literally as "../.." because there is no concrete path
                // yet to climb from.
                return parent + Separator + child;
            }

            if (StringComparer.Ordinal.Equals(parent, ParentObjectName))
            {
                // Here ".." is treated as the parent of the child, resolved against the drive
                // root, rather than as a prefix.
                return GetParentPath(child, DriveInfo.Root);
            }

            if (StringComparer.Ordinal.Equals(child, ParentObjectName))
            {
                return GetParentPath(parent, DriveInfo.Root);
            }

            PathTokenCollection tokens = TokenizeString(parent);
            // Child tokens are applied one by one: "." is skipped, ".." climbs one level of the
            // accumulated tokens, and anything else is joined to the last token if that token
            // accepts it.
            foreach (PathToken token in TokenizeString(child))
            {
                string tokenStr = token.ToString();
                if (StringComparer.Ordinal.Equals(CurrentObjectName, tokenStr))
                {
                    continue;
                }

                if (StringComparer.Ordinal.Equals(ParentObjectName, tokenStr))
                {
                    MakeParentPath(tokens);
                }
                else
                {
                    bool combined = false;
                    if (tokens.Count > 0)
                    {
                        // A root token never combines, so the first real segment after a root is
                        // always added as a new token.
                        combined = tokens[tokens.Count - 1].Combine(token);
                    }
                    if (!combined)
                    {
                        tokens.Add(token);
                    }
                }
            }

            return tokens.ToString();
        }

        /// <summary>
        /// Gets Adaxes item relative path string representation.
        /// </summary>
        /// <param name="path">The item path.</param>
        /// <param name="basePath">The base path.</param>
        /// <returns>
        /// The item relative path string representation.
        /// </returns>
        public virtual string NormalizeRelativePath(string path, string basePath)
        {
            PathTokenCollection pathTokens = TokenizeString(path);
            PathTokenCollection basePathTokens = TokenizeString(basePath);
            return NormalizeRelativePath(pathTokens, basePathTokens);
        }

        /// <summary>
        /// Returns a <see cref="ProviderPath"/> from the specified string.
        /// </summary>
        /// <param name="str">The string representation of a provider path.</param>
        /// <returns>
        /// The provider path.
        /// </returns>
        public virtual ProviderPath ParsePath(string str)
        {
            PathTokenCollection pathTokens = TokenizeString(str);
            ProviderPath providerPath = ConvertToPath(pathTokens);
            if (providerPath == null)
            {
                // A null result from the format-specific conversion means the tokens did not form
                // a valid path, and this is reported as a format error instead of returning null.
                throw new FormatException(Resources.Strings.ErrorProviderPathInvalid);
            }
            return providerPath;
        }

        /// <summary>
        /// Tokenizes the specified string and returns a collection of path tokens.
        /// </summary>
        /// <param name="str">The string to tokenize.</param>
        /// <returns>
        /// The collection of path tokens.
        /// </returns>
        protected PathTokenCollection TokenizeString(string str)
        {
            PathTokenCollection tokens = new PathTokenCollection();
            TokenizeString(str, tokens);
            return tokens;
        }

        /// <summary>
        /// Fills the specified collection of path tokens with the tokens retrieved from the
        /// specified string.
        /// </summary>
        /// <param name="str">The string to tokenize.</param>
        /// <param name="tokens">The collection of path tokens.</param>
        protected abstract void TokenizeString(string str, PathTokenCollection tokens);

        /// <summary>
        /// Converts the specified collection of tokens to an Adaxes provider path.
        /// </summary>
        /// <param name="tokens">The collection of path tokens.</param>
        /// <returns>
        /// The Adaxes provider path.
        /// </returns>
        protected abstract ProviderPath ConvertToPath(PathTokenCollection tokens);

        /// <summary>
        /// Makes the parent path for the specified collection of path tokens.
        /// </summary>
        /// <param name="tokens">The collection of path tokens.</param>
        private static void MakeParentPath(PathTokenCollection tokens)
        {
            // Climbing from an empty path leaves it empty, so extra ".." segments are ignored.
            if (tokens.Count == 0)
            {
                return;
            }

            // A token with levels of its own loses one level; a token with no parent part, such as
            // a root token, is removed whole.
            PathToken parentToken = tokens[tokens.Count - 1].GetParentPart();
            if (parentToken == null)
            {
                tokens.RemoveAt(tokens.Count - 1);
            }
            else
            {
                tokens[tokens.Count - 1] = parentToken;
            }
        }

        /// <summary>
        /// Checks whether the specified path is absolute.
        /// </summary>
        /// <param name="path">A string that contains the path to check.</param>
        /// <returns>
        /// <c>true</c> if the path is absolute; <c>false</c> otherwise.
        /// </returns>
        private static bool IsAbsolutePath(string path)
        {
            return path.StartsWith(AdaxesRoot, StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith(ActiveDirectoryRoot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Normalizes relative provider path.
        /// </summary>
        /// <param name="pathTokens">The path tokens.</param>
        /// <param name="basePathTokens">The base path tokens.</param>
        /// <returns>
        /// The normalized relative provider path.
        /// </returns>
        private static string NormalizeRelativePath(
            PathTokenCollection pathTokens, PathTokenCollection basePathTokens)
        {
            // pos is the first index where the path and the base path differ, or the shorter
            // length when one is a prefix of the other.
            int pos = -1;
            for (int i = 0; i < pathTokens.Count && i < basePathTokens.Count; i++)
            {
                if (!pathTokens[i].Equals(basePathTokens[i]))
                {
                    pos = i;
                    break;
                }
            }

            if (pos < 0)
            {
                pos = Math.Min(pathTokens.Count, basePathTokens.Count);
            }

            StringBuilder sb = new StringBuilder();
            // Each base token left over costs one "..", plus one more for every level nested
            // inside that token. For example, a leftover token with two levels adds "../../".
            for (int i = pos; i < basePathTokens.Count; i++)
            {
                sb.Append(ParentObjectName);
                sb.Append(Separator);

                PathToken token = basePathTokens[i];
                // The loop walks the token's own parent chain; a token with no parent contributes
                // only the "../" added above.
                while ((token = token.GetParentPart()) != null)
                {
                    sb.Append(ParentObjectName);
                    sb.Append(Separator);
                }
            }

            for (int i = pos; i < pathTokens.Count; i++)
            {
                PathToken token = pathTokens[i];
                sb.Append(token);
                sb.Append(Separator);
            }

            // When the path equals the base path, nothing is appended and the result is empty.
            if (sb.Length == 0)
            {
                return string.Empty;
            }

            // Every segment is followed by a separator, so the last one is cut off here.
            return sb.ToString(0, sb.Length - 1);
        }
    }
}
