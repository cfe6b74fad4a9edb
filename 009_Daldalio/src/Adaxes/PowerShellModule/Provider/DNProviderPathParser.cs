/*
 * Splits a provider path string into tokens and turns a token list into a ProviderPath. A string
 * equal to one of the two root names becomes a root token. Otherwise the whole string is tried as
 * a DN; only when that fails is it split once on the separators, and each half is tokenized
 * recursively. A single part that cannot be split further is kept as a plain token. DN tokens get
 * their naming context from the server named by the tokens collected so far, so tokens have to be
 * added left to right.
 */
using System;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class DNProviderPathParser : ProviderPathParser
    {
        public DNProviderPathParser(ProviderPathParserSettings settings)
            : base(settings)
        {
        }

        protected override void TokenizeString(string str, PathTokenCollection tokens)
        {
            // Empty input adds nothing, which also ends the recursion when a split leaves an empty
            // half.
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            // Root names are compared without regard to case.
            if (StringComparer.OrdinalIgnoreCase.Equals(AdaxesRoot, str))
            {
                RootPathToken token = new RootPathToken(ProviderRoot.Adaxes);
                tokens.Add(token);
                return;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(ActiveDirectoryRoot, str))
            {
                RootPathToken token = new RootPathToken(ProviderRoot.ActiveDirectory);
                tokens.Add(token);
                return;
            }

            try
            {
                // The whole remaining string is tried as one DN first, so separators inside a
                // valid DN do not split it apart.
                DN dn = new DN(str);
                DN parentNamingContext = this.DetermineParentNamingContext(dn, tokens);
                DNPathToken token = new DNPathToken(dn, parentNamingContext);
                tokens.Add(token);
            }
            catch (InvalidDNException)
            {
                // Splits at the first separator only, so the tail gets another chance to parse as
                // a whole DN before it is split further.
                string[] parts = str.Split(Separators, 2);
                if (parts.Length == 1)
                {
                    tokens.Add(new PlainPathToken(parts[0]));
                    return;
                }

                this.TokenizeString(parts[0], tokens);
                this.TokenizeString(parts[1], tokens);
            }
        }

        protected override ProviderPath ConvertToPath(PathTokenCollection tokens)
        {
            ProviderRoot root;
            string adaxesService;
            string server;
            string objectPath;
            // Without a leading root token no path can be built, and the result is null.
            if (!tokens.DeterminePathParts(
                out root, out adaxesService, out server, out objectPath))
            {
                return null;
            }

            try
            {
                // Only the service root passes a service name. The other root builds its path from
                // the server and object path alone.
                if (root == ProviderRoot.Adaxes)
                {
                    return new ProviderPath(adaxesService, server, objectPath);
                }
                return new ProviderPath(server, objectPath);
            }
            catch (InvalidDNException)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the naming context of the path's server that equals the DN, or else the deepest
        /// one that contains it.
        /// </summary>
        private DN DetermineParentNamingContext(DN dn, PathTokenCollection tokens)
        {
            string server;
            ProviderRoot root;
            string adaxesService;
            string objectPath;
            // The server comes from the tokens already collected. When those tokens do not start
            // with a root, the server is derived from the DN itself through
            // ExtractDomainNameFromDN.
            if (!tokens.DeterminePathParts(out root, out adaxesService, out server, out objectPath))
            {
                server = Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(dn);
            }

            // A path holding only a root, or a root and a service, has no server yet, so no naming
            // context is assigned.
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }

            ServerInfo serverInfo = this.DriveInfo.GetServerInfo(server);
            if (serverInfo == null)
            {
                return null;
            }

            DN parentNamingContext = null;

            // An exact match wins at once. Otherwise the containing context with the most RDNs is
            // kept: for OU=a,DC=x,DC=y with contexts DC=y and DC=x,DC=y, DC=x,DC=y (two RDNs)
            // beats DC=y (one).
            foreach (DN nc in serverInfo.NamingContexts)
            {
                if (dn.Equals(nc))
                {
                    return nc;
                }
                if (dn.IsDescendantOf(nc) &&
                    (parentNamingContext == null || parentNamingContext.Rdns.Count < nc.Rdns.Count))
                {
                    parentNamingContext = nc;
                }
            }

            // Null when no context of the server contains the DN.
            return parentNamingContext;
        }
    }
}
